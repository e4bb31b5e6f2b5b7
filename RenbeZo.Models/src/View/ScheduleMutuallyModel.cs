#region


#endregion

namespace RenbeZo.Models.View
{
    /// <summary>
    /// Rule linking two objects of the same kind (teacher, class or course type) within a term.
    /// </summary>
    public class ScheduleMutuallyModel
    {
        /// <summary>
        /// 关联课程设置的主键
        /// </summary>
        public string KeyId { get; set; }
        /// <summary>
        /// 关联规则的类型
        /// </summary>
        public int limitType { get; set; }
        /// <summary>
        /// 教师的类型，班级的类型，课程类型的数据ID
        /// </summary>
        public string limitTypeAId { get; set; }
        /// <summary>
        /// 教师的类型，班级的类型，课程类型的数据ID
        /// </summary>
        public string limitTypeBId { get; set; }
        /// <summary>
        /// 学期ID
        /// </summary>
        public string termId { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
    }
}
