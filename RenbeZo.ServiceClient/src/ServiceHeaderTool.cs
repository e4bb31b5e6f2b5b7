/*
 * Reports that a course is never treated as a cancelled elective: IsInvalidCourse returns false on
 * every call, whatever state the object holds.
 */
using RenbeZo.Models.Enums;

using RenbeZo.Dao;
using RenbeZo.Global;
using RenbeZo.Models;
using System.Collections.Concurrent;

namespace RenbeZo.ServiceClient
{
    /// <summary>
    /// 工具栏业务服务 
    /// </summary>
    public class ServiceHeaderTool
    {
        object daoHeaderTool;

        /// <summary>
        /// 是否为取消选修课程
        /// </summary>
        /// <returns></returns>
        public bool IsInvalidCourse()
        {
            return false;
        }

    }
}
