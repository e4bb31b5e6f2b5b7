using System;
using CommonHelper;
using GalaSoft.MvvmLight;
namespace RenbeZo.Models
{
    /// <summary>
    /// Teacher group entry. Only DisplayName raises change notifications.
    /// </summary>
    public class TeacherDimensionInfo : ViewModelBase
    {
        /// <summary>
        /// 编号
        /// </summary>
        public string Id { get; set; }

        private string displayName;
        /// <summary>
        /// 教师组名称
        /// </summary>
        public string DisplayName
        {
            get { return displayName; }
            set
            {
                if (displayName == value) return;
                displayName = value;
                RaisePropertyChanged("DisplayName");
            }
        }
    }

    /// <summary>
    /// Plain teacher record. The flags are plain ints, and the meanings given in the comments are
    /// not enforced.
    /// </summary>
    public class TeacherInfo
    {
        /// <summary>
        /// 教师编号
        /// </summary>
        public string KeyId { get; set; }
        /// <summary>
        /// 教师姓名
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 教师禁排状态  状态：1启用，0禁用
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// 是否被删除  0至删除  1已删除
        /// </summary>
        public int IsDel { get; set; }
        /// <summary>
        ///  教师类型区分  0未区分     1外聘      2内聘
        /// </summary>
        public int Type { get; set; }

        public string Dimension { get; set; }
    }
}
