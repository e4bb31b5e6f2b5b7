using GalaSoft.MvvmLight.Ioc;
using RenbeZo.Dao;
using RenbeZo.IServices;
using RenbeZo.Models;

namespace RenbeZo.Services
{
    /// <summary>
    /// 课表处理服务
    /// </summary>
    public class ScheduleResultService
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public ScheduleResultService()
        {
        }    
    }
}
