/*
 * Supplies the fixed list of teacher dimension choices offered for selection.
 */
using System.Collections.Generic;
using RenbeZo.Models;


namespace RenbeZo.Dao
{
    /// <summary>
    /// 老师维度selet数据
    /// </summary>
    public sealed class TeacherDimensionDao
    {
        /// <summary>
        /// 获取老师维度列表
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<TeacherDimensionInfo> GetDimension()
        {
            // A new list is built on every call with ids "1" and "2", so callers may change it
            // freely.
            return new List<TeacherDimensionInfo>
            {
                new TeacherDimensionInfo{Id="1",DisplayName="行政线维度"},
                new TeacherDimensionInfo{Id="2",DisplayName="教学线维度"}
            };
        }
    }
}
