/*
 * Shows the lock details of one item as a list of locked weeks, each holding one course per
 * timetable slot. The item arrives through the messenger under SetLockResult and is stored, so
 * InitCommand can rebuild the list from the last item received; Cleanup removes the registration.
 * SetLockWeekItem empties LockWeeks and refills it only with weeks that are locked and have
 * courses, merging courses that share a slot.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using RenbeZo.Models.Enums;
using RenbeZo.Models.Lock;

namespace RenbeZo.ViewModels
{
    /// <summary>
    /// 滑动显示锁定详细信息
    /// </summary>
    public class LockResultViewModel : ViewModelBase
    {
        #region 变量
        /// <summary>
        /// 详细信息
        /// </summary>
        private LockWeekItem lockItem;
        /// <summary>
        /// The single instance created in the constructor is cleared and refilled, so bound views
        /// see item changes rather than a new collection.
        /// </summary>
        private ObservableCollection<LockWeek> lockWeeks;
        private string courseName = "锁定情况";
        #endregion

        #region 属性
        /// <summary>
        /// 课程名
        /// </summary>
        public string CourseName
        {
            get { return courseName; }
            set
            {
                if (courseName == value)
                {
                    return;
                }
                courseName = value;
                RaisePropertyChanged(() => CourseName);
            }
        }
        /// <summary>
        /// 周禁用列表
        /// </summary>
        public ObservableCollection<LockWeek> LockWeeks
        {
            get { return lockWeeks; }
            set
            {
                if (lockWeeks == value)
                {
                    return;
                }
                lockWeeks = value;
                RaisePropertyChanged(() => LockWeeks);
            }
        }
        #endregion

        #region ICommand
        /// <summary>
        /// 初始化
        /// </summary>
        public ICommand InitCommand { get; private set; }
        #endregion

        /// <summary>
        /// The messenger registration is made here, so an item sent before InitCommand runs is
        /// still kept and then shown by Init.
        /// </summary>
        public LockResultViewModel()
        {
            lockWeeks = new ObservableCollection<LockWeek>();
            RegistMessenger();
            RegistCommand();
        }

        private void RegistCommand()
        {
            InitCommand = new RelayCommand(new Action(Init));
        }

        private void Init()
        {
            SetLockWeekItem(lockItem);
        }

        /// <summary>
        /// 注册
        /// </summary>
        private void RegistMessenger()
        {
            //接收课表详细信息
            Messenger.Default.Register<LockWeekItem>(this, MessengerTokenEnum.SetLockResult, SetLockWeekItem);
        }
        /// <summary>
        /// 传入的课表详细信息
        /// </summary>
        private void SetLockWeekItem(LockWeekItem item)
        {
            // When item is null the list is emptied and CourseName keeps its previous text.
            lockItem = item;
            lockWeeks.Clear();
            if (item != null)
            {
                CourseName = string.Format("锁定情况：{0}", item.ItemName);
            }
            if (lockItem == null)
            {
                return;
            }
            if (lockItem.LockWeeks == null)
            {
                return;
            }
            // Weeks with LockStatus None, or with null or empty CourseInfos, are left out.
            foreach (var week in lockItem.LockWeeks)
            {
                if (week.LockStatus == LockStatus.None)
                {
                    continue;
                }
                if (week.CourseInfos == null)
                {
                    continue;
                }
                if (!week.CourseInfos.Any())
                {
                    continue;
                }
                // Courses are merged on WeekDay, TimeType and Section. The first course in a slot
                // is kept, and a later Manual course in the same slot upgrades it to Manual; for
                // example, two Monday section 3 courses where only the second is Manual yield one
                // entry marked Manual. This changes the kept course object itself, and the
                // incoming week through CourseShows.
                var listTemp = new List<Models.CourseInfo>();
                foreach (var course in week.CourseInfos)
                {
                    var item1 = listTemp.FirstOrDefault(m => m.WeekDay == course.WeekDay && m.TimeType == course.TimeType && m.Section == course.Section);
                    if (item1 != null)
                    {
                        if (course.LockType == (int)LockTypeEnum.Manual)
                        {
                            item1.LockType = (int)LockTypeEnum.Manual;
                        }
                    }
                    else
                    {
                        listTemp.Add(course);
                    }
                }
                week.CourseShows = listTemp;
                lockWeeks.Add(week);
            }
        }

        private void TestData()
        {
            // Builds ten weeks of seven days by eight sections. LockType cycles through enum
            // values 1 to 3 as (day index + section index) mod 3 plus 1, so day 1 section 1 gets 1
            // and day 2 section 2 gets 3. TimeType is left at its default.
            for (int i = 0; i < 10; i++)
            {
                var courseList = new List<Models.CourseInfo>();
                var week = new LockWeek()
                {
                    Week = i + 1,
                };
                for (int j = 0; j < 7; j++)
                {
                    for (int k = 0; k < 8; k++)
                    {
                        var course = new Models.CourseInfo();
                        course.Section = k + 1;
                        course.LockType = (int)(LockTypeEnum)Enum.ToObject(typeof(LockTypeEnum), ((j + k) % 3) + 1);
                        course.WeekDay = j + 1;
                        courseList.Add(course);
                    }
                }
                week.CourseInfos = courseList;
                lockWeeks.Add(week);
            }
        }

        /// <summary>
        /// 注销
        /// </summary>
        public override void Cleanup()
        {
            // Unregistering removes this instance's SetLockResult handler.
            base.Cleanup();
            Messenger.Default.Unregister(this);
        }
    }
}
