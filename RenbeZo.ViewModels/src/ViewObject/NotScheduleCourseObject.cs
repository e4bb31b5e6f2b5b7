/*
 * Holds the bindable state of a panel that lists courses not yet scheduled for one object. It
 * keeps the course items, teacher and classroom lists, term, week and object identifiers, display
 * modes, view level, token and selection state. Most setters skip equal values before raising
 * PropertyChanged. SelectItem, SelectedIndex and Grid notify on every assignment, while Teachers,
 * ClassRooms and IsAutoCopy never notify. UpdateItemSource lets callers make bindings re-read the
 * course list without replacing it.
 */
using GalaSoft.MvvmLight;
using System.Windows.Input;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Models.View;
using RenbeZo.Services;
using System.Collections.ObjectModel;

namespace RenbeZo.ViewModels.ViewObject
{
    public class NotScheduleCourseObject : ViewModelBase
    {
        /// <summary>
        /// 科目列表
        /// </summary>
        private ObservableCollection<CourseItemEntity> mItemSource;
        /// <summary>
        /// Null until assigned; ItemSource, Displays, Teachers and ClassRooms have no initial
        /// collection.
        /// </summary>
        public ObservableCollection<CourseItemEntity> ItemSource
        {
            get { return mItemSource; }
            set
            {
                if (mItemSource == value) return;
                mItemSource = value;
                RaisePropertyChanged("ItemSource");
            }
        }

        /// <summary>
        /// Assignments here raise no notification, so a view bound to Teachers or ClassRooms sees a
        /// new list only when it reads the property again.
        /// </summary>
        ObservableCollection<KeyValueEntity> mTeachers;
        /// <summary>
        /// 教师列表
        /// </summary>
        public ObservableCollection<KeyValueEntity> Teachers
        {
            get { return mTeachers; }
            set { mTeachers = value; }
        }

        ObservableCollection<KeyValueEntity> mClassRooms;
        /// <summary>
        /// 教室列表
        /// </summary>
        public ObservableCollection<KeyValueEntity> ClassRooms
        {
            get { return mClassRooms; }
            set { mClassRooms = value; }
        }

        private string mToKen = string.Empty;

        /// <summary>
        /// Unlike the manual view's token, this is a plain settable string that starts empty;
        /// nothing in this class generates it.
        /// </summary>
        public string ToKen
        {
            get { return mToKen; }
            set
            {
                if (mToKen == value) return;
                mToKen = value;
                RaisePropertyChanged("ToKen");
            }
        }
        /// <summary>
        /// Non-nullable, so it holds the enum's default value until assigned.
        /// </summary>
        private ViewLevelEnum mViewLevel;
        /// <summary>
        /// 视图级别
        /// </summary>
        public ViewLevelEnum ViewLevel
        {
            get { return mViewLevel; }
            set
            {
                if (mViewLevel == value) return;
                mViewLevel = value;
                RaisePropertyChanged("ViewLevel");
            }
        }

        private bool mAllowDrop;
        /// <summary>
        /// 是否容许添加
        /// </summary>
        public bool AllowDrop
        {
            get { return mAllowDrop; }
            set
            {
                if (mAllowDrop == value) return;
                mAllowDrop = value;
                RaisePropertyChanged("AllowDrop");
            }
        }

        private string mTermId = string.Empty;

        public string TermId
        {
            get { return mTermId; }
            set
            {
                if (mTermId == value) return;
                mTermId = value;
                RaisePropertyChanged("TermId");
            }
        }

        private string mWeeklyId = string.Empty;

        public string WeeklyId
        {
            get { return mWeeklyId; }
            set
            {
                if (mWeeklyId == value) return;
                mWeeklyId = value;
                RaisePropertyChanged("WeeklyId");
            }
        }

        private string mObjectId = string.Empty;
        /// <summary>
        /// 对象ID
        /// </summary>
        public string ObjectId
        {
            get { return mObjectId; }
            set
            {
                if (mObjectId == value) return;
                mObjectId = value;
                RaisePropertyChanged("ObjectId");
            }
        }
        private ObservableCollection<DisplayEnum> mDisplays;
        /// <summary>
        /// 显示模式
        /// </summary>
        public ObservableCollection<DisplayEnum> Displays
        {
            get { return mDisplays; }
            set
            {
                if (mDisplays == value) return;
                mDisplays = value;
                RaisePropertyChanged("Displays");
            }
        }

        /// <summary>
        /// Starts true, unlike the other flags in this class, which default to false.
        /// </summary>
        private bool mIsSchedule = true;
        /// <summary>
        /// 是否排过
        /// </summary>
        public bool IsSchedule
        {
            get { return mIsSchedule; }
            set
            {
                if (mIsSchedule == value) return;
                mIsSchedule = value;
                RaisePropertyChanged("IsSchedule");
            }
        }
        /// <summary>
        /// Auto-property without notification; bindings see only the value present when they last
        /// read it.
        /// </summary>
        public bool IsAutoCopy { get; set; }

        CourseItemEntity selectItem;

        public CourseItemEntity SelectItem
        {
            get { return selectItem; }
            // There is no equality check, so reassigning the same item still raises SelectItem.
            set
            {
                selectItem = value;
                RaisePropertyChanged("SelectItem");
            }
        }
        /// <summary>
        /// -1 is the WPF selector value for no selection, so the panel starts with nothing
        /// selected.
        /// </summary>
        int selectedIndex = -1;

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                selectedIndex = value;
                RaisePropertyChanged("SelectedIndex");
            }

        }

        /// <summary>
        /// Holds a WPF Grid control directly in the view model; its setter notifies on every
        /// assignment, as the selection setters do.
        /// </summary>
        System.Windows.Controls.Grid _grid;
        public System.Windows.Controls.Grid Grid
        {
            get { return _grid; }
            set
            {
                _grid = value;
                RaisePropertyChanged("Grid");
            }

        }
        /// <summary>
        /// 强制更新数据源
        /// </summary>
        public void UpdateItemSource()
        {
            // Raises the ItemSource notification without assigning anything. Callers can use it to
            // make bindings re-read the property, which the setter's equality check would skip for
            // a same-reference assignment.
            RaisePropertyChanged("ItemSource");
        }
        /// <summary>
        /// 选中的命令
        /// </summary>
        public ICommand SelectedCommand { get; set; }
    }
}
