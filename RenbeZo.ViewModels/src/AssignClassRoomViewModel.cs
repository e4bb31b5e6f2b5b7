/*
 * Drives a dialog that picks classrooms for the course or courses of one scheduled lesson. The
 * constructor turns the incoming AssignCourse into CourseShow rows and seeds checkRooms with room
 * ids that are already taken. It also picks a starting campus from the organisation table.
 * ViewLoad then loads the mutual-exclusion pairs and each course's candidate rooms through
 * IClassRoomService. The check commands keep three things in step by KeyId: checkRooms, the
 * selected course's RoomItems, and the cloned rows on screen; they also recompute danger marks and
 * the cached confirm flag. Confirming writes the checked ids back into each CourseInfo and reports
 * through Messenger; closing always sends a bool on the viewKey token.
 */
using CommonHelper;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GalaSoft.MvvmLight.Views;
using CommonServiceLocator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using RenbeZo.Dao.DBModels;
using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Services;
using RenbeZo.Dao;

using RenbeZo.Models.Courses;
using ClassRoom = RenbeZo.Models.ClassRoom;

namespace RenbeZo.ViewModels
{
    public class AssignClassRoomViewModel : ViewModelBase
    {
        /// <summary>
        /// One course row in the dialog: the CourseInfo that is edited in place, its candidate
        /// rooms, and the display text of the rooms chosen for it.
        /// </summary>
        public class CourseShow : ViewModelBase
        {
            public CourseShow(CourseInfo info)
            {
                CourseInfo = info;
                // A null RoomItems means the rooms are not loaded yet;
                // SearchClassRoomInfo(CourseShow) queries the service only while it is null, so
                // each course is loaded once.
                RoomItems = null;
            }

            public CourseInfo CourseInfo { get; set; }

            public List<ClassRoom.ClassRoomShow> RoomItems { get; set; }

            /// <summary>
            /// Reads and writes straight through to CourseInfo, so an edit here lands in the object
            /// that ConfirmClassRoom later sends out.
            /// </summary>
            public string CourseName
            {
                get
                {
                    return CourseInfo.CourseName;
                }
                set
                {
                    if (CourseInfo.CourseName == value) return;
                    CourseInfo.CourseName = value;
                    RaisePropertyChanged("CourseName");
                }
            }

            private string classRoomName;
            public string ClassRoomName
            {
                get { return classRoomName; }
                set
                {
                    if (classRoomName == value) return;
                    classRoomName = value;
                    RaisePropertyChanged("ClassRoomName");
                }
            }

            /// <summary>
            /// True only when at least one room is checked and none of the checked rooms has a raw
            /// AnalyseResult of Danger; a null or empty list gives false. It reads AnalyseResult,
            /// not AnalyseResultShow, so mutual-exclusion marks set by AddCheck do not affect it.
            /// Example: three rooms with one checked Success room gives true; checking a raw Danger
            /// room as well gives false.
            /// </summary>
            public bool IsCanConfirm
            {
                get
                {
                    var result = false;
                    if (RoomItems != null && RoomItems.Any())
                    {
                        //checkbox选择的数量 > 0 &&危险数量=0
                        result = RoomItems.Count(m => m.IsChecked) > 0 && RoomItems.Count(m => m.IsChecked && m.AnalyseResult == AnalyseResult.Danger) == 0;
                    }
                    return result;
                }
            }
        }

        /// <summary>
        /// Copied from the request; when true, UpdateCanConfirm looks only at the first course
        /// whose rooms are loaded, instead of requiring every course to be confirmable.
        /// </summary>
        private bool IsSwitchingClassRoom;
        /// <summary>
        /// When true, rooms already stored on the courses count as checked from the start, and
        /// confirming also calls ChangeClassRomm.
        /// </summary>
        private bool IsChangeClassRoom;
        /// <summary>
        /// 是否存在学校机构
        /// </summary>
        private bool isHaveOrg = false;
        /// <summary>
        /// Bound to the campus picker; the check handlers set it to false while checkRooms has any
        /// entry, so the campus cannot change under a selection.
        /// </summary>
        private bool isCanSelectOrg = true;

        public bool IsCanSelectOrg
        {
            get { return isCanSelectOrg; }
            set
            {
                if (isCanSelectOrg == value) return;
                isCanSelectOrg = value;
                RaisePropertyChanged("IsCanSelectOrg");
            }
        }

        /// <summary>
        /// Every known classroom, taken from CommonDataHelper.DicClassRoom in the constructor
        /// before AddCourse runs; AddCourse uses it to turn stored ids into display names.
        /// </summary>
        private IEnumerable<ClassRoomInfo> allClassRoom = new List<ClassRoomInfo>();

        private ObservableCollection<ClassRoomInfo> campusItems;

        /// <summary>
        /// Campus whose rooms are listed; SearchClassRoomInfo(string, string) keeps only rooms with
        /// this OrgNo.
        /// </summary>
        private ClassRoomInfo selectCampus;

        public ClassRoomInfo SelectCampus
        {
            get { return selectCampus; }
            set
            {
                if (selectCampus == value) return;
                selectCampus = value;
                RaisePropertyChanged("SelectCampus");
            }
        }

        public ObservableCollection<ClassRoomInfo> CampusItems
        {
            get { return campusItems; }
            set
            {
                if (campusItems == value) return;
                campusItems = value;
                RaisePropertyChanged("CampusItems");
            }
        }

        public ICommand InitCommand { get; set; }

        public ICommand SearchTextChangedCommand { get; set; }

        public ICommand CloseWindows { get; set; }
        public ICommand ConfirmCommand { get; set; }

        public ICommand CancelCommand { get; set; }

        public ICommand CheckChangedCommand { get; set; }

        public ICommand ItemCheckChangedCommand { get; set; }

        public ICommand SelectCourseChangedCommand { get; set; }

        public ICommand SelectCampusChangedCommand { get; set; }

        /// <summary>
        /// Holds clones of the selected course's RoomItems, filtered by campus and search text;
        /// AddCheck and CheckChanged copy edits back to the originals by matching KeyId.
        /// </summary>
        private ObservableCollection<ClassRoom.ClassRoomShow> showClassRoomCollection;

        private string viewKey;

        /// <summary>
        /// Cached result of UpdateCanConfirm, read by the ConfirmCommand can-execute predicate.
        /// </summary>
        private bool isCanConfirm;

        private IClassRoomService service;

        /// <summary>
        /// The request object. It is changed in place (success flags, the first course's
        /// ClassRoomName) and sent back on confirm.
        /// </summary>
        private AssignCourse courseInfo;

        /// <summary>
        /// Total planned head count of the selected course's classes, recomputed on every course
        /// load.
        /// </summary>
        private int selectTearchClassNum;

        private string title;

        private ObservableCollection<CourseShow> courseItems;

        public string Title
        {
            get { return title; }
            set
            {
                if (title == value) return;
                title = value;
                RaisePropertyChanged("Title");
            }
        }

        public bool IsSingleCourse
        {
            get { return isSingleCourse; }
            set
            {
                if (isSingleCourse == value) return;
                isSingleCourse = value;
                RaisePropertyChanged("IsSingleCourse");
            }
        }

        public ObservableCollection<ClassRoom.ClassRoomShow> ShowClassRoomCollection
        {
            get { return showClassRoomCollection; }
            set
            {
                if (showClassRoomCollection == value) return;
                showClassRoomCollection = value;
                RaisePropertyChanged("ShowClassRoomCollection");
            }
        }

        private string hint;
        private bool isSingleCourse;

        public string Hint
        {
            get { return hint; }
            set
            {
                if (hint == value) return;
                hint = value;
                RaisePropertyChanged("Hint");
            }
        }

        public ObservableCollection<CourseShow> CourseItems
        {
            get { return courseItems; }
            set
            {
                if (courseItems == value) return;
                courseItems = value;
                RaisePropertyChanged("CourseItems");
            }
        }

        private CourseShow selectCourseInfo;

        public CourseShow SelectCourseInfo
        {
            get { return selectCourseInfo; }
            set
            {
                if (selectCourseInfo == value) return;
                selectCourseInfo = value;
                RaisePropertyChanged("SelectCourseInfo");
            }
        }

        /// <summary>
        /// Runs the delayed reset of BubbleIsBusy away from the UI thread.
        /// </summary>
        TaskFactory factory = Task.Factory;
        private bool mBubbleIsBusy;
        /// <summary>
        /// Set to true for about two seconds after the 30-room limit rejects a check.
        /// </summary>
        public bool BubbleIsBusy
        {
            get { return mBubbleIsBusy; }
            set
            {
                if (mBubbleIsBusy == value)
                    return;
                mBubbleIsBusy = value;
                RaisePropertyChanged("BubbleIsBusy");
            }
        }

        /// <summary>
        /// Ids of the rooms currently checked, plus rooms that other courses already hold. AddCheck
        /// adds an id only when it is missing. ItemCheckChanged refuses new checks once the list
        /// holds 30 entries. UpdateCourseClassRoom marks an unchecked room listed here as occupied.
        /// </summary>
        private List<string> checkRooms = new List<string>();

        /// <summary>
        /// Mutually exclusive room pairs from SearchTeacherMutually, loaded in ViewLoad; IsMutually
        /// reads it, so it must be loaded before any course load or check.
        /// </summary>
        private List<PkScheduleLimitMutually> mutuallyItems;

        /// <summary>
        /// Cleared by CheckChanged during its bulk update, so the ItemCheckChanged calls fired by
        /// setting item.IsChecked return early; it is not a checkbox state.
        /// </summary>
        private bool isChecked = true;

        public AssignClassRoomViewModel(AssignCourse courseInfo, string viewKey)
        {
            // Order matters below: the collections must exist before CheckOrg and AddCourse fill
            // them, and allClassRoom must be set before AddCourse looks up names.
            IsSwitchingClassRoom = courseInfo.IsSwitchingClassRoom;
            IsChangeClassRoom = courseInfo.IsChangeClassRoom;
            // Reset so that cancelling the dialog never reports success; only ConfirmClassRoom
            // sets it back to true.
            courseInfo.IsChangeClassRoomSuccess = false;
            this.viewKey = viewKey;
            campusItems = new ObservableCollection<ClassRoomInfo>();
            service = new ClassRoomService();
            this.courseInfo = courseInfo;
            showClassRoomCollection = new ObservableCollection<ClassRoom.ClassRoomShow>();
            RegisterEvent();
            courseItems = new ObservableCollection<CourseShow>();
            // CheckOrg fills campusItems with the campus rows and returns the campus above the
            // course's organisation.
            SelectCampus = CheckOrg(courseInfo.CourseInfo);
            allClassRoom = CommonDataHelper.DicClassRoom.Select(n => n.Value);
            // With zero or one sub-course, the top-level CourseInfo itself becomes the only row.
            isSingleCourse = IsSingle(courseInfo.CourseInfo);
            if (isSingleCourse)
            {
                var roomIds = AddCourse(courseInfo.CourseInfo);
                // Stored rooms count as checked only when changing rooms; for a first assignment
                // they only supply the displayed name.
                if (courseInfo.IsChangeClassRoom && roomIds != null && roomIds.Any())
                {
                    checkRooms.AddRange(roomIds);
                }
                if (courseInfo.IsChangeClassRoom)
                {
                    Hint = "温馨提示：只能选择可用教室进行更换！";
                }
                else
                {
                    Hint = "温馨提示：成功指定可用教室后，才能安排此节课！";
                }
            }
            else
            {
                // Only Review sub-courses get an editable row. Customize and Certain sub-courses
                // put their stored ids into checkRooms, so those rooms show as occupied for the
                // editable courses. Example: a Review course stores "a,b" and a Certain course
                // stores "c": one row is built, and checkRooms is ["c"], or ["a","b","c"] when
                // changing.
                courseInfo.CourseInfo.CouserInfos.ForEach(info =>
                {
                    switch (info.ClassRoomType)
                    {
                        case ClassRoomTypeEnum.Review:
                            {
                                var roomIds = AddCourse(info);
                                if (courseInfo.IsChangeClassRoom && roomIds != null && roomIds.Any())
                                {
                                    checkRooms.AddRange(roomIds);
                                }
                            }
                            break;
                        case ClassRoomTypeEnum.Customize:
                        case ClassRoomTypeEnum.Certain:
                            {
                                var classRoomIds = DataHelper.SpliteData(info.ClassRoomIds);
                                if (classRoomIds != null && classRoomIds.Any())
                                {
                                    checkRooms.AddRange(classRoomIds);
                                }
                            }
                            break;
                        default:
                            break;
                    }
                });
                if (courseInfo.IsChangeClassRoom)
                {
                    Hint = "温馨提示：只能选择可用教室进行更换！";
                }
                else
                {
                    Hint = "温馨提示：将上面的所有课程都指定可用教室后，才能安排此节课！";
                }
            }
        }

        /// <summary>
        /// Builds a row for the course, appends it to courseItems, and returns the parsed stored
        /// room ids (an empty list when ClassRoomIds is empty). The displayed name is a comma join
        /// of each id's DisplayName. An id that is not found adds an empty name, so ids "r1,rX,r3"
        /// with rX unknown give "Room1,,Room3".
        /// </summary>
        private List<string> AddCourse(CourseInfo info)
        {
            var result = new List<string>();
            var courseItem = new CourseShow(info);
            if (string.IsNullOrEmpty(info.ClassRoomIds))
            {
                courseItem.ClassRoomName = string.Empty;
            }
            else
            {
                var roomIds = DataHelper.SpliteData(info.ClassRoomIds);
                var roomNames = new List<string>();
                roomIds.ForEach(id =>
                {
                    var roomName = string.Empty;
                    if(allClassRoom != null && allClassRoom.Any())
                    {
                        var room = allClassRoom.FirstOrDefault(m => m.KeyId == id);
                        if(room != null)
                        {
                            roomName = room.DisplayName;
                        }
                    }
                     roomNames.Add(roomName);
                }
                );
                courseItem.ClassRoomName = string.Join(",", roomNames);
                result.AddRange(roomIds);
            }
            courseItems.Add(courseItem);
            return result;
        }


        /// <summary>
        /// Returns the campus to select and sets whether the picker is enabled. Once CheckOrg has
        /// run (isHaveOrg is true), it returns the first campus and enables the picker. Otherwise
        /// it rebuilds the campus list from the distinct OrgNo and OrgName pairs of the given
        /// rooms. If any room is checked, it locks the picker and selects the campus of the first
        /// checked room that CommonDataHelper resolves, inserting that campus at the front when it
        /// is missing.
        /// </summary>
        private ClassRoomInfo LoadCampus(List<ClassRoom.ClassRoomShow> lstRoom)
        {
            if (isHaveOrg)
            {
                IsCanSelectOrg = true;
                return campusItems.FirstOrDefault();
            }
            campusItems.Clear();
            if (lstRoom != null && lstRoom.Any())
            {
                foreach (ClassRoom.ClassRoomShow ro in lstRoom)
                {
                    var campus = campusItems.FirstOrDefault(m => m.OrgNo == ro.OrgNo && m.OrgName == ro.OrgName);
                    if (campus == null)
                    {
                        campus = new ClassRoomInfo();
                        campus.OrgNo = ro.OrgNo;
                        campus.OrgName = ro.OrgName;
                        campusItems.Add(campus);
                    }
                }
            }
            
            //避免加载当前课程安排详细明细时报出无法找到校区的错误
            if (checkRooms != null && checkRooms.Any() )
            {
                IsCanSelectOrg = false;
                ClassRoomInfo roomInfo = null;
                foreach (string roomId in checkRooms)
                {
                    roomInfo = CommonDataHelper.GetClassRoom(roomId);
                    if (roomInfo != null)
                        break;
                }
                // No checked room resolves, so a placeholder campus with a new random OrgNo goes
                // first; no room's OrgNo matches it.
                if (roomInfo == null)
                {
                    roomInfo = new ClassRoomInfo();
                    roomInfo.OrgNo = Guid.NewGuid().ToString();
                    roomInfo.OrgName = "未知";
                    campusItems.Insert(0, roomInfo);
                    return roomInfo;
                }
                else
                {
                    var campus = campusItems.FirstOrDefault(m => m.OrgNo == roomInfo.OrgNo);
                    if (campus == null)
                    {
                        campus = new ClassRoomInfo();
                        campus.OrgNo = roomInfo.OrgNo;
                        campus.OrgName = roomInfo.OrgName;
                        campusItems.Insert(0, campus);
                        return campus;
                    }
                    return campus;
                }
            }                      
            IsCanSelectOrg = true;
            return campusItems.FirstOrDefault();
        }

        /// <summary>
        /// Sets isHaveOrg and adds every organisation row whose orgType is "1" as a campus. It then
        /// walks upward from the course's OrgNo through orgParentId until it reaches an orgType "1"
        /// row, and returns the campus whose OrgNo equals the id reached. Example: course org C has
        /// parent B, whose parent A has type "1", so A's campus is returned. An empty OrgNo returns
        /// the first campus.
        /// </summary>
        private ClassRoomInfo CheckOrg(CourseInfo info)
        {
            isHaveOrg = true;
            DataTable dt = new ServiceLeftTreeDao().GetOrgRows();
            var orgs = dt.Rows.Cast<DataRow>().Where(og => og["orgType"].ToString() == "1").ToList();
            // 机构数据
            foreach (var o in orgs)
            {
                ClassRoomInfo co = new ClassRoomInfo();
                co.OrgNo = o["ORG_NO"].ToString();
                co.OrgName = o["orgName"].ToString();
                campusItems.Add(co);
            }
            //如果课程有机构,则获取学校机构
            var courseorgid = info.OrgNo;
            if (!string.IsNullOrEmpty(courseorgid))
            {
                while (true)
                {
                    try
                    {
                        // First throws when no row has this id; the catch below then ends the
                        // walk, and the lookup uses the last id reached.
                        var course = dt.Rows.Cast<DataRow>().Where(og => og["ORG_NO"].ToString() == courseorgid).ToList().First();
                        if (course == null)
                        {
                            break;
                        }
                        else
                        {
                            if (course["orgType"].ToString().Equals("1"))
                            {
                                break;
                            }
                        }
                        if (course["orgParentId"] == null)
                        {
                            break;
                        }
                        else
                        {
                            courseorgid = course["orgParentId"].ToString();
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("#561# CheckOrg error#" + ex.ToString());
                        break;
                    }
                }
                // Returns null when the walk stopped on an id that is not one of the campus rows.
                return campusItems.FirstOrDefault(c =>
                {
                    return c.OrgNo.Equals(courseorgid);
                });
            }
            else
            {
                var defalutValue = campusItems.FirstOrDefault();
                return defalutValue;
            }
        }

        /// <summary>
        /// Treats a null sub-course list or one with at most one entry as a single course.
        /// </summary>
        private bool IsSingle(CourseInfo info)
        {
            var result = false;
            if (info.CouserInfos == null || info.CouserInfos.Count <= 1)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Called from the constructor before any data is loaded; the commands only run later, once
        /// the view invokes them.
        /// </summary>
        private void RegisterEvent()
        {
            CloseWindows = new RelayCommand(ThisClose);

            InitCommand = new RelayCommand(ViewLoad);

            SearchTextChangedCommand = new RelayCommand<string>(SearchTextChanged, IsCanSearchTextChanged);

            // The can-execute side reads the cached flag, so it reflects the last UpdateCanConfirm
            // call.
            ConfirmCommand = new RelayCommand(ConfirmClassRoom, IsCanConfirm);

            CancelCommand = new RelayCommand(() => CloseWindow(false));

            CheckChangedCommand = new RelayCommand<bool>(CheckChanged);

            ItemCheckChangedCommand = new RelayCommand<ClassRoom.ClassRoomShow>(ItemCheckChanged);

            SelectCourseChangedCommand = new RelayCommand(SelectCourseChanged);

            SelectCampusChangedCommand = new RelayCommand<ClassRoomInfo>(SelectCampusChanged);
        }

        private void ThisClose()
        {
            CloseWindow(false);
        }

        /// <summary>
        /// A null campus is ignored; otherwise the list is refiltered with empty search text, so
        /// any typed filter is dropped.
        /// </summary>
        private void SelectCampusChanged(ClassRoomInfo info)
        {
            if (info != null)
            {
                SearchClassRoomInfo(string.Empty, info.OrgNo);
            }
        }

        /// <summary>
        /// Loads the newly selected course's rooms if needed and refreshes the displayed list.
        /// </summary>
        private void SelectCourseChanged()
        {
            SearchClassRoomInfo(selectCourseInfo);
        }
        /// <summary>
        /// 课程是否可以确认
        /// </summary>
        /// <returns></returns>
        private bool IsCanConfirm()
        {
            return isCanConfirm;
        }

        /// <summary>
        /// Header checkbox handler, run on the UI thread. It checks or unchecks the displayed rooms
        /// shown as Success, but counts them and skips every one after the 30th. Example: with 40
        /// Success rooms on screen, the first 30 change and the last 10 keep their state. Rooms
        /// shown as Danger are never touched.
        /// </summary>
        private void CheckChanged(bool obj)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(
                () =>
                {
                    // Suppresses ItemCheckChanged, which fires when IsChecked is set below, until
                    // the bulk update ends.
                    isChecked = false;
                    var count = 0;
                    foreach (var item in showClassRoomCollection)
                    {
                        if (item.AnalyseResultShow == AnalyseResult.Success)
                        {
                            count++;
                            if (count > 30)
                            {
                                Console.WriteLine("表头Comckbox选择事件【删除数据】删除多余的教室");
                                continue;
                            }
                            item.IsChecked = obj;
                            AddCheck(item, obj);
                            // 同步教室的checked数据
                            var posItem = selectCourseInfo.RoomItems.FirstOrDefault(m => m.KeyId == item.KeyId);
                            {
                                if (posItem != null) posItem.IsChecked = obj;
                            }
                        }
                    }
                    UpdateCanConfirm();
                    // 设置课程选择的教室名称
                    SetCourseClassRoom(selectCourseInfo);
                    isChecked = true;
                    // The campus picker stays locked while any room remains checked.
                    IsCanSelectOrg = !checkRooms.Any();
                });
        }

        /// <summary>
        /// Single-row checkbox handler. The room passed in is a displayed clone, so AddCheck copies
        /// its state to the course's original by KeyId.
        /// </summary>
        private void ItemCheckChanged(ClassRoom.ClassRoomShow room)
        {
            if (!isChecked)
            {
                return;
            }
            if (!room.IsChecked)
            {
                // With IsChecked false, this evaluates to AnalyseResult != Danger, so an unchecked
                // raw-Danger room becomes invalid and sorts to the bottom on the next refresh.
                room.IsValid = !(room.AnalyseResult == AnalyseResult.Danger && !room.IsChecked) || room.IsChecked;
            }
            else if (checkRooms.Count >= 30)
            {
                room.IsChecked = false;
                BubbleIsBusy = true;
                factory.StartNew(() =>
                {
                    Thread.Sleep(2000);
                    BubbleIsBusy = false;
                });
            }
            // Runs with the final state, so a refused check goes through the removal path.
            AddCheck(room, room.IsChecked);
            UpdateCanConfirm();
            // 设置课程选择的教室名称
            SetCourseClassRoom(selectCourseInfo);
            IsCanSelectOrg = !checkRooms.Any();
        }

        /// <summary>
        /// Adds or removes the room id in checkRooms and sets the same state on the selected
        /// course's original RoomItems entry. Then each unchecked room is rechecked for mutual
        /// exclusion against checkRooms, except rooms shown as Danger for a reason other than
        /// mutual exclusion. A match marks the room Danger with a remark naming both rooms; no
        /// match sets it to Success with its own remark. The result is copied to the displayed
        /// clone. It requires a selected course with loaded RoomItems.
        /// </summary>
        private void AddCheck(ClassRoom.ClassRoomShow room, bool isShow)
        {
            if (isShow)
            {
                if (!checkRooms.Contains(room.KeyId))
                {
                    checkRooms.Add(room.KeyId);
                }
            }
            else
            {
                checkRooms.Remove(room.KeyId);
            }
            var current = selectCourseInfo.RoomItems.FirstOrDefault(m => m.KeyId == room.KeyId);
            if (current != null)
            {
                current.IsChecked = isShow;
            }
            foreach (var it in selectCourseInfo.RoomItems)
            {
                if (it.IsChecked)
                {
                    continue;
                }
                // Skips rooms shown as Danger whose mark did not come from mutual exclusion, so
                // occupied or raw-Danger marks survive.
                if (!(it.AnalyseResultShow != AnalyseResult.Danger || it.IsViewMutually))
                {
                    continue;
                }
                var name = string.Empty;
                if (IsMutually(checkRooms, it.KeyId, out name))
                {
                    var fo = "{0}和{1}互斥";
                    it.IsViewMutually = true;
                    it.AnalyseResultShow = AnalyseResult.Danger;
                    it.RemarkShow = string.Format(fo, name, it.Name);
                }
                else
                {
                    it.IsViewMutually = false;
                    it.AnalyseResultShow = AnalyseResult.Success;
                    it.RemarkShow = it.Remark;
                }
                var updateitem = showClassRoomCollection.FirstOrDefault(m => m.KeyId == it.KeyId);
                if (updateitem != null)
                {
                    updateitem.IsViewMutually = it.IsViewMutually;
                    updateitem.AnalyseResultShow = it.AnalyseResultShow;
                    updateitem.RemarkShow = it.RemarkShow;
                }
            }
        }

        /// <summary>
        /// Recomputes the cached confirm flag; it is false when there are no courses. In switching
        /// mode it is true when the first course with loaded rooms has at least one checked room
        /// shown as Success. Otherwise every course row must pass its own IsCanConfirm. Example:
        /// two courses, one with nothing checked, gives false.
        /// </summary>
        private void UpdateCanConfirm()
        {
            var temp = false;
            if (courseItems != null && courseItems.Any())
            {
                if (IsSwitchingClassRoom)
                {
                    var course = courseItems.FirstOrDefault(M => M.RoomItems != null);
                    if (course != null)
                    {
                        var RoomNum = course.RoomItems.Where(C => C.AnalyseResultShow == AnalyseResult.Success && C.IsChecked).ToList();
                        temp = RoomNum != null && RoomNum.Count > 0 ? true : false;
                    }
                }
                else
                {
                    temp = courseItems.All(m => m.IsCanConfirm);
                }
            }
            isCanConfirm = temp;
        }

        /// <summary>
        /// Writes each course's checked ids as a comma list into its CourseInfo and raises the
        /// success flag. When changing rooms it hands the courses to ChangeClassRomm. It then sends
        /// the request on the AssignClassRoom token and closes with true. Every course's RoomItems
        /// must be loaded, which ViewLoad does.
        /// </summary>
        private void ConfirmClassRoom()
        {
            var infos = new List<CourseInfo>();
            foreach (var course in courseItems)
            {
                var roomIds = course.RoomItems.Where(room => room.IsChecked).Select(room => room.KeyId).ToList();
                course.CourseInfo.ClassRoomIds = string.Join(",", roomIds);
                infos.Add(course.CourseInfo);
            }
            courseInfo.IsChangeClassRoomSuccess = true;
            if (courseInfo.IsChangeClassRoom)
            {
                (service as ClassRoomService).ChangeClassRomm(infos);
            }          
            Messenger.Default.Send<AssignCourse>(courseInfo, MessengerTokenEnum.AssignClassRoom);
            CloseWindow(true);
        }

        //打开这个界面
        private void ViewLoad()
        {
            Title = "指定教室";
            // Loaded first because loading a course calls IsMutually, which reads this list.
            mutuallyItems = service.SearchTeacherMutually();
            SelectCourseInfo = courseItems.FirstOrDefault();
            // Loads every course, not just the selected one, so confirming finds RoomItems on all
            // rows; each load ends by refreshing the displayed list for the selected course.
            foreach (var item in CourseItems)
            {
                SearchClassRoomInfo(item);
            }
        }

        private bool IsCanSearchTextChanged(string text)
        {
            return true;
        }

        //搜索变化
        private void SearchTextChanged(string text)
        {
            if (selectCampus == null)
            {
                return;
            }
            // Filters inside the current campus only; with no campus selected nothing changes.
            SearchClassRoomInfo(text.Trim(), selectCampus.OrgNo);
        }

        /// <summary>
        /// 搜索
        /// </summary>
        /// <param name="course"></param>
        private void SearchClassRoomInfo(CourseShow course)
        {
            // Head count: the sum of PlanNumber over the comma-separated admin classes, or the
            // teach class's PLANNUM when there are none. Example: "A1,A2" with 30 and 25 gives 55.
            showClassRoomCollection.Clear();
            SelectTearchClassNum = 0;
            if (!string.IsNullOrEmpty(course.CourseInfo.AdminClassId))
            {
                course.CourseInfo.AdminClassId.Split(',').ToList().ForEach(M =>
                {
                    SelectTearchClassNum += CommonDataHelper.GetAdminClass(M).PlanNumber;
                });
            }
            else
            {
                SelectTearchClassNum = CommonDataHelper.DicTeachClass[course.CourseInfo.TeachClassId].PLANNUM;
            }
            // First load only: the stored ids become checked rooms among the service results, and
            // an empty RoomType leaves an empty room list.
            if (course.RoomItems == null)
            {
                var roomIds = DataHelper.SpliteData(course.CourseInfo.ClassRoomIds);
                if (roomIds == null)
                {
                    roomIds = new List<string>();
                }
                course.RoomItems = new List<ClassRoom.ClassRoomShow>();
                if (!string.IsNullOrEmpty(course.CourseInfo.RoomType))
                {
                    var lstRoom = SearchClassRoom(course.CourseInfo);
                    // When the request carries a removal list, the one SearchClassRoom put on the
                    // service is emptied once the query has used it.
                    if (courseInfo.ObjectFree1 != null && courseInfo.ObjectFree1 is List<string>)
                    {
                        service.RemovalTcIds.Clear();
                    }
                    if (lstRoom != null && lstRoom.Any())
                    {
                        foreach (var item in lstRoom)
                        {
                            if (roomIds.Contains(item.KeyId))
                            {
                                item.IsChecked = true;
                            }
                            course.RoomItems.Add(item);
                        }
                    }
                    foreach (var item in lstRoom)
                    {
                        // IsValid is false only for unchecked raw-Danger rooms; the display sorts
                        // valid rooms first.
                        item.IsValid = !(item.AnalyseResult == AnalyseResult.Danger && !item.IsChecked) || item.IsChecked;
                    }
                }
            }
            // The displayed Danger marks have to be set before the list is refreshed on the next
            // line.
            UpdateCourseClassRoom(course);
            SelectCampusChanged(selectCampus);
        }

        /// <summary>
        /// Rebuilds the displayed list from the selected course's rooms in campusNo whose name
        /// matches searchText. It adds clones, not the originals, then replaces the collection with
        /// a copy ordered with valid rooms first. OrderByDescending keeps the original order inside
        /// each group. With no course selected or no rooms loaded, the list is left empty.
        /// </summary>
        private void SearchClassRoomInfo(string searchText, string campusNo)
        {
            showClassRoomCollection.Clear();
            if (selectCourseInfo == null || selectCourseInfo.RoomItems == null || !selectCourseInfo.RoomItems.Any())
            {
                return;
            }
            foreach (var item in selectCourseInfo.RoomItems)
            {
                if (item.OrgNo != campusNo)
                {
                    continue;
                }
                if (IsSearch(item, searchText))
                {
                    showClassRoomCollection.Add(item.Clone());
                }
            }
            ShowClassRoomCollection = new ObservableCollection<ClassRoom.ClassRoomShow>(showClassRoomCollection.OrderByDescending(M => M.IsValid));
        }

        /// <summary>
        /// 搜索 批量指定搜索框
        /// </summary>
        /// <param name="info"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        private bool IsSearch(ClassRoomInfo info, string text)
        {
            // Empty or null text matches every room; otherwise the match uses string.Contains,
            // which is ordinal and case-sensitive, and a room without a name never matches.
            if (string.IsNullOrEmpty(text))
            {
                return true;
            }
            var result = false;
            if (info != null && !string.IsNullOrWhiteSpace(info.Name) && info.Name.Contains(text))
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// 提示框
        /// </summary>
        /// <param name="text"></param>
        private void ShowDialog(string text)
        {
            Messenger.Default.Send(text, "error");
        }

        /// <summary>
        /// Always sends the result on the viewKey token. On cancel it first clears
        /// IsChangeCourseSuccess and sends the current view level on the UpperEvent token.
        /// </summary>
        private void CloseWindow(bool isTrue)
        {
            if (!isTrue)
            {
                if (courseInfo != null)
                {
                    courseInfo.IsChangeCourseSuccess = false;
                }
                Messenger.Default.Send<ViewLevelEnum>((ViewLevelEnum)CommonConst.ViewLevel, MessengerTokenEnum.UpperEvent);
            }
            Messenger.Default.Send(isTrue, viewKey);
        }

        /// <summary>
        /// Gives the queried course a new list holding the request's sub-courses and remembers each
        /// sub-course's ClassRoomIds by CourseId (the last one wins on a duplicate CourseId). It
        /// sets the service's removal ids, runs the room query, then writes the remembered ids
        /// back. The sub-courses therefore carry the same ClassRoomIds after the call as before it.
        /// </summary>
        private List<ClassRoom.ClassRoomShow> SearchClassRoom(CourseInfo info)
        {
            var dicInfo = new Dictionary<string, string>();
            if (courseInfo != null && courseInfo.CourseInfo != null && courseInfo.CourseInfo.CouserInfos != null)
            {
                var couinfos = courseInfo.CourseInfo.CouserInfos;
                info.CouserInfos = new List<CourseInfo>();
                foreach (var co in couinfos)
                {
                    info.CouserInfos.Add(co);
                    dicInfo[co.CourseId] = co.ClassRoomIds;
                }
            }

            if (service.RemovalTcIds == null)
            {
                service.RemovalTcIds = new List<string>();
            }
            service.RemovalTcIds.Clear();

            var data = courseInfo.ObjectFree1;
            if (data is List<string>)
            {
                // A new list is made, so later Clear calls on the service list leave the request's
                // own list unchanged.
                service.RemovalTcIds = new List<string>(data as List<string>);
            }
            var lstRoom = service.GetClassRoomByCourseInfo(courseInfo.CourseItemEntity, info);
            if (info.CouserInfos != null)
            {
                foreach (var course in info.CouserInfos)
                {
                    var roomIds = dicInfo.FirstOrDefault(m => m.Key == course.CourseId).Value;
                    if (roomIds != null)
                    {
                        course.ClassRoomIds = roomIds;
                    }
                }
            }
            return lstRoom;
        }

        /// <summary>
        /// Sets the displayed state of each room, first rule wins. A raw-Danger room or a checked
        /// room shows its own result and remark. An unchecked room held in checkRooms is Danger,
        /// with a remark built from the lesson's weekday, time type and section. A room that is
        /// mutually exclusive with a held room is Danger, with a remark naming both. Any other room
        /// shows its own result.
        /// </summary>
        private void UpdateCourseClassRoom(CourseShow course)
        {
            foreach (var room in course.RoomItems)
            {
                if (room.AnalyseResult == AnalyseResult.Danger)
                {
                    room.AnalyseResultShow = room.AnalyseResult;
                    room.RemarkShow = room.Remark;
                    continue;
                }
                if (room.IsChecked)
                {
                    room.AnalyseResultShow = room.AnalyseResult;
                    room.RemarkShow = room.Remark;
                    continue;
                }

                if (checkRooms.Contains(room.KeyId))
                {
                    room.AnalyseResultShow = AnalyseResult.Danger;
                    room.RemarkShow = string.Format("此教室在{0}{1}第{2}节有课",
                       DataHelper.GetWeekDayStr(courseInfo.CourseItemEntity.WeekDay),
                       DataHelper.GetTimeTypeStr((int)courseInfo.CourseItemEntity.TimeType),
                       courseInfo.CourseItemEntity.Section
                       );
                    continue;
                }

                var name = string.Empty;
                if (IsMutually(checkRooms, room.KeyId, out name))
                {
                    var fo = "{0}和{1}互斥";
                    room.IsViewMutually = true;
                    room.AnalyseResultShow = AnalyseResult.Danger;
                    room.RemarkShow = string.Format(fo, name, room.Name);
                    continue;
                }

                if (checkRooms.Contains(room.KeyId) && !room.IsChecked)
                {
                    room.AnalyseResultShow = AnalyseResult.Danger;
                    room.RemarkShow = string.Format("此教室在{0}{1}第{2}节有课",
                       DataHelper.GetWeekDayStr(courseInfo.CourseItemEntity.WeekDay),
                       DataHelper.GetTimeTypeStr((int)courseInfo.CourseItemEntity.TimeType),
                       courseInfo.CourseItemEntity.Section
                   );
                }
                else
                {
                    room.AnalyseResultShow = room.AnalyseResult;
                    room.RemarkShow = room.Remark;
                }
            }
        }

        /// <summary>
        /// Returns true when id2 forms a pair, in either order, with any id in roomIds. The scan
        /// stops at the first id that pairs, and that id's room name is returned. Example: with
        /// pair (R1, R2), roomIds [R5, R1] and id2 R2, the scan stops at R1 and returns R1's name.
        /// An empty roomIds gives false.
        /// </summary>
        private bool IsMutually(List<string> roomIds, string id2, out string mutuallyName)
        {
            PkScheduleLimitMutually mutually = null;
            mutuallyName = string.Empty;
            var tempId = string.Empty;
            foreach (var id in roomIds)
            {
                mutually = mutuallyItems.FirstOrDefault(m => m.LIMIT_TYPE_A_ID == id && m.LIMIT_TYPE_B_ID == id2);
                if (mutually == null)
                {
                    mutually = mutuallyItems.FirstOrDefault(m => m.LIMIT_TYPE_A_ID == id2 && m.LIMIT_TYPE_B_ID == id);
                }
                if (mutually != null)
                {
                    tempId = id;
                    break;
                }
            }
            if (mutually == null)
            {
                return false;
            }
            mutuallyName = GetTeacherName(tempId);
            return true;
        }

        /// <summary>
        /// Looks the id up in CommonDataHelper.DicClassRoom and returns that entry's Name, or an
        /// empty string when nothing matches.
        /// </summary>
        private string GetTeacherName(string id)
        {
            var name = string.Empty;
            var teachers = CommonDataHelper.DicClassRoom.Select(n => n.Value);
            if (teachers != null)
            {
                var temp = teachers.FirstOrDefault(m => m.KeyId == id);
                if (temp != null)
                {
                    name = temp.Name;
                }
            }
            return name;
        }

        /// <summary>
        /// Sets the row's display text to the checked room names, comma-joined. It sets
        /// CourseInfo.ClassRoomName to "Building:Name" pairs, for example "North:A101,North:A102",
        /// and copies that to the lesson's first course when the SubSectionId matches. With nothing
        /// checked only the display text is cleared; CourseInfo.ClassRoomName keeps its last value.
        /// </summary>
        private void SetCourseClassRoom(CourseShow course)
        {
            if (course.RoomItems != null && course.RoomItems.Any())
            {
                var roomNames = course.RoomItems.Where(item => item.IsChecked).Select(item => item.Name).ToList();
                if (roomNames.Any())
                {
                    course.ClassRoomName = string.Join(",", roomNames);

                    var roomNames1 = course.RoomItems.Where(item => item.IsChecked).Select(item => item.BuildingName + ":" + item.Name).ToList();
                    course.CourseInfo.ClassRoomName = string.Join(",", roomNames1);
                    if (courseInfo.CourseItemEntity.Courses.FirstOrDefault() != null && courseInfo.CourseItemEntity.Courses.FirstOrDefault().SubSectionId == course.CourseInfo.SubSectionId)
                    {
                        courseInfo.CourseItemEntity.Courses.FirstOrDefault().ClassRoomName = course.CourseInfo.ClassRoomName;
                    }
                }
                else
                {
                    course.ClassRoomName = string.Empty;
                }
            }
            else
            {
                course.ClassRoomName = string.Empty;
            }
        }

        /// <summary>
        /// The setter raises a change on every assignment, even for the same value, so the running
        /// sum in SearchClassRoomInfo raises one change per admin class.
        /// </summary>
        public int SelectTearchClassNum
        {
            get { return selectTearchClassNum; }
            set
            {
                selectTearchClassNum = value;
                RaisePropertyChanged(() => SelectTearchClassNum);
            }
        }

        private bool IsSendMessenger;
    }
}
