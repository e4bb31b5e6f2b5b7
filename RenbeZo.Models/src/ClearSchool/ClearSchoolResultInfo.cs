/*
 * Counts how many objects of one type there were, how many were cleared and how many failed, with
 * the failure reasons.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using RenbeZo.Models.Enums;

namespace RenbeZo.Models.ClearSchool
{
    /// <summary>
    /// 一类对象（班级、教室、教师、课程）的清除结果
    /// </summary>
    public class ClearSchoolResultInfo : ViewModelBase
    {
        public TreeItemType ItemType { get; set; }

        public int TotalCount { get; set; }

        public int TotalClearCount { get; set; }

        public int ErrorCount { get; set; }

        /// <summary>
        /// 未清除的原因
        /// </summary>
        public List<string> ErrorHints { get; set; } = new List<string>();

        /// <summary>
        /// ErrorHints 改过后通知界面
        /// </summary>
        public void UpdateHints()
        {
            // Adding to the list never calls the property setter, so nothing is raised by itself;
            // this makes bound views reread it.
            RaisePropertyChanged("ErrorHints");
        }
    }
}
