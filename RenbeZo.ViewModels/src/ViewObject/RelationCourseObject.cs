/*
 * Holds the bindable state of a view object with a top part and a bottom part. That state covers
 * schedule time slots; teacher, classroom and class resources; cell objects; the list-box source
 * and selected item of each part; and flags that decide what is visible. The class has no logic of
 * its own: another component fills the properties and reads the selections back. Most properties
 * raise PropertyChanged only when the new value differs from the stored one, while ScheduleBans,
 * the three resource lists, ObjectIds and Week are plain stores that notify nothing.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Models.View;

namespace RenbeZo.ViewModels.ViewObject
{
    public class RelationCourseObject : ViewModelBase
    {

        #region 变量
        /// <summary>
        /// 课表时段
        /// </summary>
        private IEnumerable<SysScheduleBan> mScheduleBans;
        /// <summary>
        /// 老师资源
        /// </summary>
        private ObservableCollection<KeyValueEntity> mTeachers;
        /// <summary>
        /// 教室资源
        /// </summary>
        private ObservableCollection<KeyValueEntity> mClassRooms;
        /// <summary>
        /// 班级资源
        /// </summary>
        private ObservableCollection<KeyValueEntity> mClasss;
        /// <summary>
        /// 资源Object
        /// </summary>
        private List<string> mObjectIds;
        /// <summary>
        /// Replacing this collection raises CellObjects. Adding or removing items relies on the
        /// collection's own change events instead.
        /// </summary>
        private ObservableCollection<CellObject> mCellObjects;
        /// <summary>
        /// Each part has its own cell object, list source and selected item in separate fields, so
        /// setting one part never changes the other.
        /// </summary>
        private CellObject mTopCellObject;
        private CellObject mBottomCellObject;
        private ObservableCollection<KeyValueEntity> mCellListBoxTopSource;
        private ObservableCollection<KeyValueEntity> mCellListBoxBottomSource;
        private KeyValueEntity mTopSelectedItem;
        private KeyValueEntity mBottomSelectedItem;

        /// <summary>
        /// A new object starts with both list boxes visible, both cells and the result hidden, and
        /// the level shown. None of these flags is derived from another, so each must be switched
        /// on its own.
        /// </summary>
        private bool mTopListBoxVisible = true;
        private bool mTopCellVisible = false;
        private bool mBottomListBoxVisible = true;
        private bool mBottomCellVisible = false;
        private bool mCellResultVisible = false;
        private bool mLevelVisible = true;


        /// <summary>
        /// 头部是不是显示
        /// </summary>
        private bool mTopShow = true;
        /// <summary>
        /// 底部是不是显示
        /// </summary>
        private bool mBottomShow = true;

        /// <summary>
        /// Starts as an empty list rather than null, so Displays can be read at once without a null
        /// check.
        /// </summary>
        private List<DisplayEnum> mDisplays = new List<DisplayEnum>();

        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        private string mToKen = string.Empty;
        /// <summary>
        /// Null until assigned, so "no level chosen" stays distinct from every enum value,
        /// including zero.
        /// </summary>
        private ViewLevelEnum? mViewLevel;

        #endregion
        #region 属性
        /// <summary>
        /// Plain store with no change notice. A binding on it sees a new value only if something
        /// else makes it read the property again.
        /// </summary>
        public IEnumerable<SysScheduleBan> ScheduleBans
        {
            get
            {
                return mScheduleBans;
            }
            set
            {
                mScheduleBans = value;
            }
        }
        /// <summary>
        /// Teachers, ClassRooms and Classs work the same way: reassigning them raises nothing,
        /// though changes inside the collections still raise collection events.
        /// </summary>
        public ObservableCollection<KeyValueEntity> Teachers
        {
            get
            {
                return mTeachers;
            }
            set
            {
                mTeachers = value;
            }
        }
        public ObservableCollection<KeyValueEntity> ClassRooms
        {
            get
            {
                return mClassRooms;
            }
            set
            {
                mClassRooms = value;
            }
        }
        public ObservableCollection<KeyValueEntity> Classs
        {
            get
            {
                return mClasss;
            }
            set
            {
                mClasss = value;
            }
        }
        /// <summary>
        /// The equality check is by reference, so assigning the same collection again does nothing
        /// even if its contents changed.
        /// </summary>
        public ObservableCollection<CellObject> CellObjects
        {
            get
            {
                return mCellObjects;
            }
            set
            {
                if (mCellObjects == value)
                {
                    return;
                }
                mCellObjects = value;
                RaisePropertyChanged("CellObjects");
            }
        }
        public CellObject TopCellObject
        {
            get
            {
                return mTopCellObject;
            }
            set
            {
                if (mTopCellObject == value)
                {
                    return;
                }
                mTopCellObject = value;
                RaisePropertyChanged("TopCellObject");
            }
        }
        public CellObject BottomCellObject
        {
            get
            {
                return mBottomCellObject;
            }
            set
            {
                if (mBottomCellObject == value)
                {
                    return;
                }
                mBottomCellObject = value;
                RaisePropertyChanged("BottomCellObject");
            }
        }
        public ObservableCollection<KeyValueEntity> CellListBoxTopSource
        {
            get
            {
                return mCellListBoxTopSource;
            }
            set
            {
                if (mCellListBoxTopSource == value)
                {
                    return;
                }
                mCellListBoxTopSource = value;
                RaisePropertyChanged("CellListBoxTopSource");
            }
        }
        public ObservableCollection<KeyValueEntity> CellListBoxBottomSource
        {
            get
            {
                return mCellListBoxBottomSource;
            }
            set
            {
                if (mCellListBoxBottomSource == value)
                {
                    return;
                }
                mCellListBoxBottomSource = value;
                RaisePropertyChanged("CellListBoxBottomSource");
            }
        }
        /// <summary>
        /// Updated by selection binding. The TopSelectChanged and BottomSelectChanged commands are
        /// separate and are not invoked from these setters.
        /// </summary>
        public KeyValueEntity TopSelectedItem
        {
            get
            {
                return mTopSelectedItem;
            }
            set
            {
                if (mTopSelectedItem == value)
                {
                    return;
                }
                mTopSelectedItem = value;
                RaisePropertyChanged("TopSelectedItem");
            }
        }
        public KeyValueEntity BottomSelectedItem
        {
            get
            {
                return mBottomSelectedItem;
            }
            set
            {
                if (mBottomSelectedItem == value)
                {
                    return;
                }
                mBottomSelectedItem = value;
                RaisePropertyChanged("BottomSelectedItem");
            }
        }
        /// <summary>
        /// TopShow and BottomShow both default to true. They are kept apart from the ListBox and
        /// Cell visibility flags, and no setter here changes another flag.
        /// </summary>
        public bool TopShow
        {
            get
            {
                return mTopShow;
            }
            set
            {
                if (mTopShow == value)
                {
                    return;
                }
                mTopShow = value;
                RaisePropertyChanged("TopShow");
            }
        }
        public bool BottomShow
        {
            get
            {
                return mBottomShow;
            }
            set
            {
                if (mBottomShow == value)
                {
                    return;
                }
                mBottomShow = value;
                RaisePropertyChanged("BottomShow");
            }
        }
        public bool TopListBoxVisible
        {
            get
            {
                return mTopListBoxVisible;
            }
            set
            {
                if (mTopListBoxVisible == value)
                {
                    return;
                }
                mTopListBoxVisible = value;
                RaisePropertyChanged("TopListBoxVisible");
            }
        }
        public bool TopCellVisible
        {
            get
            {
                return mTopCellVisible;
            }
            set
            {
                if (mTopCellVisible == value)
                {
                    return;
                }
                mTopCellVisible = value;
                RaisePropertyChanged("TopCellVisible");
            }
        }
        public bool BottomListBoxVisible
        {
            get
            {
                return mBottomListBoxVisible;
            }
            set
            {
                if (mBottomListBoxVisible == value)
                {
                    return;
                }
                mBottomListBoxVisible = value;
                RaisePropertyChanged("BottomListBoxVisible");
            }
        }
        public bool BottomCellVisible
        {
            get
            {
                return mBottomCellVisible;
            }
            set
            {
                if (mBottomCellVisible == value)
                {
                    return;
                }
                mBottomCellVisible = value;
                RaisePropertyChanged("BottomCellVisible");
            }
        }
        public bool CellResultVisible
        {
            get
            {
                return mCellResultVisible;
            }
            set
            {
                if (mCellResultVisible == value)
                {
                    return;
                }
                mCellResultVisible = value;
                RaisePropertyChanged("CellResultVisible");
            }
        }
        public bool LevelVisible
        {
            get
            {
                return mLevelVisible;
            }
            set
            {
                if (mLevelVisible == value)
                {
                    return;
                }
                mLevelVisible = value;
                RaisePropertyChanged("LevelVisible");
            }
        }

        /// <summary>
        /// Replacing the list raises Displays. Adding to or removing from the same list raises
        /// nothing, since List has no change events.
        /// </summary>
        public List<DisplayEnum> Displays
        {
            get
            {
                return mDisplays;
            }
            set
            {
                if (mDisplays == value)
                {
                    return;
                }
                mDisplays = value;
                RaisePropertyChanged("Displays");
            }
        }
        /// <summary>
        /// Plain store like the resource lists, and null until assigned.
        /// </summary>
        public List<string> ObjectIds
        {
            get
            {
                return mObjectIds;
            }
            set
            {
                mObjectIds = value;
            }
        }

        /// <summary>
        /// The nullable comparison treats null against null as equal and skips it. Moving from null
        /// to a level, or back to null, raises ViewLevel.
        /// </summary>
        public ViewLevelEnum? ViewLevel
        {
            get
            {
                return mViewLevel;
            }
            set
            {

                if (mViewLevel == value)
                {
                    return;
                }
                mViewLevel = value;
                RaisePropertyChanged("ViewLevel");
            }
        }
        /// <summary>
        /// Strings compare by value here, so assigning an equal string raises nothing.
        /// </summary>
        public string ToKen
        {
            get
            {
                return mToKen;
            }
            set
            {
                if (mToKen == value)
                {
                    return;
                }
                mToKen = value;
                RaisePropertyChanged("ToKen");
            }
        }

        /// <summary>
        /// Plain auto-property with no change notice; it defaults to 0 until assigned.
        /// </summary>
        public int Week { get; set; }

        #region 按钮
        /// <summary>
        /// Neither command is created in this class; both stay null until the owner assigns them.
        /// </summary>
        public RelayCommand TopSelectChanged { get; set; }
        public RelayCommand BottomSelectChanged { get; set; }

        #endregion
        #endregion
    }
}
