/*
 * Groups the two copy views of the batch copy screen, one for classes and one for courses, each a
 * BatchCopySchoolItemViewModel built from the same key.
 */
using RenbeZo.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using RenbeZo.Models.Enums;

namespace RenbeZo.ViewModels
{
    /// <summary>
    /// 批量复制课表
    /// </summary>
    public class BatchCopySchoolViewModel : ViewModelBase
    {
        private BatchCopySchoolItemViewModel classViewLevel;
        private BatchCopySchoolItemViewModel courseViewLevel;
        /// <summary>
        /// The key is passed unchanged to both item view models; the setters raise change
        /// notifications only when a different instance is assigned.
        /// </summary>
        public BatchCopySchoolViewModel(string key)
        {
            ClassViewLevel = new BatchCopySchoolItemViewModel(key, TreeItemType.班级);
            CourseViewLevel = new BatchCopySchoolItemViewModel(key, TreeItemType.课程);
        }
        public BatchCopySchoolItemViewModel ClassViewLevel
        {
            get { return classViewLevel; }
            set
            {
                if (classViewLevel == value) { return; }
                classViewLevel = value;
                base.RaisePropertyChanged("ClassViewLevel");
            }
        }
        public BatchCopySchoolItemViewModel CourseViewLevel
        {
            get { return courseViewLevel; }
            set
            {
                if (courseViewLevel == value) { return; }
                courseViewLevel = value;
                base.RaisePropertyChanged("CourseViewLevel");
            }
        }

    }
}
