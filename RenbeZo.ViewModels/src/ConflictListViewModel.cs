using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.Generic;
using RenbeZo.Models.Enums;
using RenbeZo.ViewModels.ViewObject;
using RenbeZo.Models.Conflict;
using System.Windows.Input;
using GalaSoft.MvvmLight.Threading;

namespace RenbeZo.ViewModels
{
    /// <summary>
    /// Shared base for conflict lists, covering classes, teachers and rooms. Derived classes
    /// override IsUpload, ItemHoved, UpdateSource and SetIsHaveConflict.
    /// </summary>
    public class ConflictListViewModel : ViewModelBase
    {
        #region 属性
        /// <summary>
        /// Gets or sets a value indicating whether this instance is dection.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is dection; otherwise, <c>false</c>.
        /// </value>
        public bool IsDection
        {
            get { return isDection; }
            set 
            {
                if (isDection == value) return;
                isDection = value;
                RaisePropertyChanged("IsDection");
            }
        }
        private bool isDection;

        /// <summary>
        /// 是否从课表同步过来的冲突,如果为true则关闭" 检测冲突" 
        /// </summary>
        public bool IsSyncConflictType
        {
            get { return isSyncConflictType; }
            set
            {
                if (isSyncConflictType == value) return;
                isSyncConflictType = value;
                RaisePropertyChanged("IsSyncConflictType");
            }
        }
        /// <summary>
        /// The is synchronize conflict type
        /// </summary>
        protected bool isSyncConflictType;

        /// <summary>
        /// 是否属于上传课表前的冲突类型,如果是false则不显示" 上传至大学课表" 
        /// </summary>
        public bool IsUploadConflictType
        {
            get { return isUploadConflictType; }
            set
            {
                if (isUploadConflictType == value) return;
                isUploadConflictType = value;
                RaisePropertyChanged("IsUploadConflictType");
            }
        }
        /// <summary>
        /// The is upload conflict type
        /// </summary>
        protected bool isUploadConflictType;

        /// <summary>
        /// 班级数据源类
        /// </summary>
        public ConflictItemObject ClassObject
        {
            get
            {
                return classObject;
            }
            set
            {
                if (classObject == value) return;
                classObject = value;
                RaisePropertyChanged("ClassObject");
            }
        }
        /// <summary>
        /// The class object
        /// </summary>
        protected ConflictItemObject classObject;

        /// <summary>
        /// 老师数据源类
        /// </summary>
        public ConflictItemObject TeacherObject
        {
            get
            {
                return teacherObject;
            }
            set
            {
                if (teacherObject == value) return;
                teacherObject = value;
                RaisePropertyChanged("TeacherObject");
            }
        }

        /// <summary>
        /// 老师
        /// </summary>
        protected ConflictItemObject teacherObject;

        /// <summary>
        /// 教室冲突数据
        /// </summary>
        public ConflictItemObject ClassRoomObject
        {
            get
            {
                return classRoomObject;
            }
            set
            {
                if (classRoomObject == value) return;
                classRoomObject = value;
                RaisePropertyChanged("ClassRoomObject");
            }
        }

        /// <summary>
        /// 教室冲突数据
        /// </summary>
        protected ConflictItemObject classRoomObject;

        /// <summary>
        /// 班级是否有冲突
        /// </summary>
        private bool isClassConflict;

        /// <summary>
        /// 教室是否有冲突
        /// </summary>
        private bool isClassRoomConflict;

        /// <summary>
        /// 老师是否有冲突
        /// </summary>
        private bool isTeacherConflict;
        #endregion

        #region 命令委托
        /// <summary>
        /// Gets the close command.
        /// </summary>
        /// <value>
        /// The close command.
        /// </value>
        public ICommand CloseCommand { get; set; }
        #endregion

        /// <summary>
        /// 是否只是浏览,区分冲突是否需要检测
        /// </summary>
        private bool mIsLoad = true;

        /// <summary>
        ///  冲突班级视图模型
        /// </summary>
        public ConflictListViewModel()
        {
            // The class source goes through its property and raises a change, while the teacher
            // and room sources set the fields directly without notifying. Each source receives
            // this view model as its owner.
            ClassObject = new ConflictItemObject(this, TreeItemType.Class);
            teacherObject = new ConflictItemObject(this, TreeItemType.Teacher);
            classRoomObject = new ConflictItemObject(this, TreeItemType.ClassRoom);

            #region 命令委托
            CloseCommand = new RelayCommand(Close);
            #endregion
        }




        /// <summary>
        /// 设置是否有冲突
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="isHaveConflict">if set to <c>true</c> [is have conflict].</param>
        /// <returns></returns>
        internal virtual bool SetIsHaveConflict(TreeItemType type, bool isHaveConflict)
        {
            switch (type)
            {
                case TreeItemType.Class:
                    isClassConflict = isHaveConflict;
                    break;

                case TreeItemType.ClassRoom:
                    isClassRoomConflict = isHaveConflict;
                    break;

                case TreeItemType.Teacher:
                    isTeacherConflict = isHaveConflict;
                    break;
            }

            // The combined result covers all three flags, not only the type just updated.
            return (isClassConflict || isTeacherConflict || isClassRoomConflict) ? true : false;
        }

        /// <summary>
        /// 加载冲突对应的冲突课程数据
        /// </summary>
        /// <param name="itemObject">班级、老师、教室数据源类</param>
        /// <param name="courseItems">冲突课程集合</param>
        /// <param name="isadjust">是否调课</param>
        protected virtual void UpdateSource(ConflictItemObject itemObject, IEnumerable<ConflictCourseInfo> courseItems,
            bool isadjust = false)
        {
            itemObject.UpdateSource(courseItems, isadjust);
        }

        /// <summary>
        /// 打开冲突课程
        /// </summary>
        private void OpenConflict()
        {
        }

        /// <summary>
        /// 创建关闭事件，并判断是否需要上传
        /// </summary>
        private void Close()
        {
            // The close message carries the upload decision. Receivers listen on the
            // MessengerTokenEnum.ConflictClose token.
            bool isup = IsUpload();
            Messenger.Default.Send<bool>(isup, MessengerTokenEnum.ConflictClose);
        }

        /// <summary>
        /// 判断是否需要上传
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is upload; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool IsUpload()
        {
            return true;
        }

        /// <summary>
        /// Items the hoved.
        /// </summary>
        /// <param name="info">The information.</param>
        public virtual void ItemHoved(ConflictCourseInfo info)
        {
        }
    }
}
