/*
 * Gathers the four favourite groups (class, teacher, classroom, course) under one view model.
 * Loading goes from OnLoadCommand or a CollectionChanged message through Search, which asks each
 * group to load its own list from the collection service. DeleteAllCommand empties the stored
 * favourites through the service first, and only then empties each group and broadcasts the
 * change. Each group keeps its own list, count title and status, so this class only coordinates
 * them.
 */
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Windows.Input;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using GalaSoft.MvvmLight.Messaging;
using RenbeZo.Services;

namespace RenbeZo.ViewModels
{
    /// <summary>
    /// 收藏内容整体ViewModel
    /// </summary>
    public class CollectionViewModel : ViewModelBase
    {
        /// <summary>
        /// The setter skips the change notification when the same instance is assigned again; the
        /// constructor assigns all four groups once.
        /// </summary>
        private CollectionItemViewModel mClassItemViewModel;
        /// <summary>
        /// 行政班
        /// </summary>
        public CollectionItemViewModel ClassItemViewModel
        {
            get
            {
                return mClassItemViewModel;
            }
            set
            {
                if (mClassItemViewModel == value)
                {
                    return;
                }
                mClassItemViewModel = value;
                RaisePropertyChanged("ClassItemViewModel");
            }
        }

        private CollectionItemViewModel mTeacherItemViewModel;
        /// <summary>
        /// 老师
        /// </summary>
        public CollectionItemViewModel TeacherItemViewModel
        {
            get
            {
                return mTeacherItemViewModel;
            }
            set
            {
                if (mTeacherItemViewModel == value)
                {
                    return;
                }
                mTeacherItemViewModel = value;
                RaisePropertyChanged("TeacherItemViewModel");
            }
        }

        private CollectionItemViewModel mClassRoomItemViewModel;
        /// <summary>
        /// 教室
        /// </summary>
        public CollectionItemViewModel ClassRoomViewModel
        {
            get
            {
                return mClassRoomItemViewModel;
            }
            set
            {
                if (mClassRoomItemViewModel == value)
                {
                    return;
                }
                mClassRoomItemViewModel = value;
                RaisePropertyChanged("ClassRoomViewModel");
            }
        }

        private CollectionItemViewModel mCourseViewModel;
        /// <summary>
        /// 课程
        /// </summary>
        public CollectionItemViewModel CourseViewModel
        {
            get
            {
                return mCourseViewModel;
            }
            set
            {
                if (mCourseViewModel == value)
                {
                    return;
                }
                mCourseViewModel = value;
                RaisePropertyChanged("CourseViewModel");
            }
        }

        /// <summary>
        /// 加载收藏夹
        /// </summary>
        public ICommand OnLoadCommand { get; set; }

        /// <summary>
        /// 清空收藏
        /// </summary>
        public ICommand DeleteAllCommand { get; set; }

        public CollectionViewModel()
        {
            // Each title becomes both Title and FullTitle; the group's Search and Clear later
            // rebuild FullTitle by appending a count, as in "(3)".
            ClassItemViewModel = new CollectionItemViewModel(ViewLevelEnum.Class, "收藏的行政班课表");
            TeacherItemViewModel = new CollectionItemViewModel(ViewLevelEnum.Teacher, "收藏的老师课表");
            ClassRoomViewModel = new CollectionItemViewModel(ViewLevelEnum.Classroom, "收藏的教室课表");
            CourseViewModel = new CollectionItemViewModel(ViewLevelEnum.Course, "收藏的课程课表");
            // The command properties raise no change notification, so they are assigned here in
            // the constructor, before any binding reads them. The registration below ignores the
            // message payload, so any CollectionChanged message reloads all four groups, including
            // the ones this class and its groups send.
            RegisterEvent();
            // 课表里加／删了收藏，重新加载收藏夹
            Messenger.Default.Register<string>(this, MessengerTokenEnum.CollectionChanged, o => Search());
        }

        private void RegisterEvent()
        {
            OnLoadCommand = new RelayCommand(Search);
            DeleteAllCommand = new RelayCommand(DeleteAll);
        }

        /// <summary>
        /// Each group's Search starts its own task, so the four groups load in parallel and finish
        /// in any order.
        /// </summary>
        private void Search()
        {
            // The outer task only starts the group loads. Each group's Search sets its Status to 0
            // and starts its own task, so this method returns before any data has arrived.
            Task.Factory.StartNew(() =>
            {
                // The group properties have public setters, so a group may be null; a null group
                // is skipped and the others still load.
                if (ClassItemViewModel != null)
                {
                    ClassItemViewModel.Search();
                }
                if (TeacherItemViewModel != null)
                {
                    TeacherItemViewModel.Search();
                }
                if (ClassRoomViewModel != null)
                {
                    ClassRoomViewModel.Search();
                }
                if (CourseViewModel != null)
                {
                    CourseViewModel.Search();
                }

            });
        }

        /// <summary>
        /// Groups are cleared only after the service confirms everything was deleted; on failure
        /// the lists stay as they are.
        /// </summary>
        private void DeleteAll()
        {
            // If the service reports failure, nothing is cleared and no message is sent. Because
            // this instance listens for CollectionChanged, the message sent after the clears also
            // starts Search, which reloads every group from the service.
            if (CollectionService.DeleteAll())
            {
                if (ClassItemViewModel != null)
                {
                    // Clear empties the group's list, resets its title count to (0) and sets its
                    // Status to 1.
                    ClassItemViewModel.Clear();
                }
                if (TeacherItemViewModel != null)
                {
                    TeacherItemViewModel.Clear();
                }
                if (ClassRoomViewModel != null)
                {
                    ClassRoomViewModel.Clear();
                }
                if (CourseViewModel != null)
                {
                    CourseViewModel.Clear();
                }
                // An empty id, unlike the single id sent for one delete, tells listeners that
                // every favourite changed.
                Messenger.Default.Send<string>(string.Empty, MessengerTokenEnum.CollectionChanged);
            }
        }
    }
}
