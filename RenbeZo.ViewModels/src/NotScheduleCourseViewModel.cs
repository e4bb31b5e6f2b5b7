/*
 * Holds the list of courses not yet placed for one object and week, and hands the chosen course to
 * whoever subscribes to SelectedChangedEvent. Search fills ItemSource from the schedule service
 * and clears the row selection. Two messenger handlers are keyed by the token given to the
 * constructor. One clears every item's IsSelected; the other takes a timetable cell's course as
 * SelectItem and raises the event. Instances built with the same token react to the same messages.
 */
using System;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.ViewModels.Helper;
using RenbeZo.ViewModels.ViewObject;
using Schedule.EventArgs;

namespace RenbeZo.ViewModels
{
    /// <summary>
    /// 未排课程列表：所选对象、所选周还没排完的课；选中的课经 SelectedChangedEvent 交给课表去排
    /// </summary>
    public class NotScheduleCourseViewModel : ViewModelBase
    {
        private readonly IManualScheduleService mScheduleService;

        private NotScheduleCourseObject mViewObject = new NotScheduleCourseObject();

        public NotScheduleCourseObject ViewObject
        {
            get { return mViewObject; }
            set
            {
                // Reference comparison, so assigning the same object again raises no change
                // notice.
                if (mViewObject == value) return;
                mViewObject = value;
                RaisePropertyChanged("ViewObject");
            }
        }

        /// <summary>
        /// 选中的未排课程改变
        /// </summary>
        public event Action<CourseItemEntity> SelectedChangedEvent;

        /// <param name="toKen">列表格子的 MesTokenString</param>
        public NotScheduleCourseViewModel(IManualScheduleService scheduleService, ViewLevelEnum viewLevel, string toKen)
        {
            mScheduleService = scheduleService;
            ViewObject.ViewLevel = viewLevel;
            ViewObject.ToKen = toKen;
            ViewObject.SelectedCommand = new RelayCommand(Selected);

            // Message keys are the token plus a suffix, so only senders using this token reach
            // this list; this instance is the registered recipient.
            Messenger.Default.Register<object>(this, toKen + "CleanAllSelected", o =>
            {
                // Before the first Search there is no list, so there is nothing to clear.
                if (ViewObject.ItemSource == null) return;
                foreach (var item in ViewObject.ItemSource)
                    item.IsSelected = false;
            });
            Messenger.Default.Register<SellSelectedChangedEventArgs>(this, toKen + "SelectedChanged", o =>
            {
                // The cell's course becomes the selection, and Selected raises the event exactly
                // as the command does.
                ViewObject.SelectItem = o.CourseItem.ItemsSource;
                Selected();
            });
        }

        private void Selected()
        {
            // Nothing is raised when no course is selected or no handler is attached.
            if (ViewObject.SelectItem != null && SelectedChangedEvent != null)
                SelectedChangedEvent(ViewObject.SelectItem);
        }

        /// <summary>
        /// 查询对象某周的未排课程
        /// </summary>
        public void Search(string objectId, int week)
        {
            ViewObject.TermId = CommonConst.TermId;
            ViewObject.ObjectId = objectId;
            // The week is kept as text, e.g. week 3 becomes "3", and is passed to the service in
            // that form.
            ViewObject.WeeklyId = week.ToString();
            var courses = mScheduleService.SearchNotScheduleCourse(ViewObject.TermId, ViewObject.WeeklyId, objectId, ViewObject.ViewLevel);
            ViewObject.ItemSource = new ObservableCollection<CourseItemEntity>(ScheduleHelper.ToCourseItemEntity(courses));
            // -1 leaves no row selected in the freshly built list.
            ViewObject.SelectedIndex = -1;
        }
    }
}
