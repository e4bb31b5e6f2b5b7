/*
 * Lets the user pick classrooms for a course assignment when the course's ClassRoomType is 不限.
 * Init loads every candidate room for the course through IClassRoomService into _classRoomLst and
 * reads the course's saved room ids into _checkRooms. It then picks a campus, fills ClassRoomItems
 * with that campus's rooms filtered by the search text, and pre-checks the saved ones. The bound
 * commands refilter the list or change checks, and each check change rebuilds _checkRooms from the
 * displayed items and raises SelectClassRoomChanged. GetClassRoomIds and GetClassRoomName report
 * the result, falling back to the course's own room data when no choice was needed.
 */
using CommonHelper;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.Models.ClassRoom;
using RenbeZo.Models.Courses;
using RenbeZo.Models.DBModels;
using RenbeZo.Models.Enums;
using RenbeZo.Services;

namespace RenbeZo.ViewModels.ViewObject
{
    public class AssignClassRoomObject : ViewModelBase
    {
        /// <summary>
        /// Rooms shown for the selected campus and search text, rebuilt by SearchClassRoomInfo;
        /// every check state read in this class is read from these items.
        /// </summary>
        private ObservableCollection<ClassRoomShow> _classRoomItems;
        /// <summary>
        /// Every room returned for the course, across all campuses; set only by LoadClassRoom and
        /// used both for filtering and for name lookups.
        /// </summary>
        private IList<ClassRoomShow> _classRoomLst;

        private ObservableCollection<ClassRoomInfo> _campusItems;
        private AssignCourse _courseInfo;

        private IClassRoomService service;

        private bool _isCanSelectCampus;

        /// <summary>
        /// Ids of the chosen rooms: first the course's saved ids, then, after any check change,
        /// only the checked ids among the displayed items.
        /// </summary>
        private List<string> _checkRooms;
        private ClassRoomInfo _selectCampus;
        private string _searchText;
        private bool _isHaveCampus;
        private bool _isAllCheck;
        /// <summary>
        /// Result of CheckIsNeedSelectClassRoom from the last Init; when false, the getters return
        /// the course's own room data instead of _checkRooms.
        /// </summary>
        private bool _isNeedSelectClassRoom;

        public bool IsAllCheck
        {
            get { return _isAllCheck; }
            set { Set("IsAllCheck", ref _isAllCheck, value); }
        }

        public ClassRoomInfo SelectCampus
        {
            get { return _selectCampus; }
            set { Set("SelectCampus", ref _selectCampus, value); }
        }

        public bool IsCanSelectCampus
        {
            get { return _isCanSelectCampus; }
            set { Set("IsCanSelectCampus", ref _isCanSelectCampus, value); }
        }

        public ObservableCollection<ClassRoomInfo> CampusItems
        {
            get { return _campusItems; }
            set { Set("CampusItems", ref _campusItems, value); }
        }

        public ObservableCollection<ClassRoomShow> ClassRoomItems
        {
            get { return _classRoomItems; }
            set { Set("ClassRoomItems", ref _classRoomItems, value); }
        }

        public ICommand SearchTextChangedCommand { get; set; }
        public ICommand CheckChangedCommand { get; set; }

        public ICommand ItemCheckChangedCommand { get; set; }

        public ICommand SelectCampusChangedCommand { get; set; }

        public AssignClassRoomObject()
        {
            Initialize();
            RegisterEvent();
        }

        private void Initialize()
        {
            _campusItems = new ObservableCollection<ClassRoomInfo>();
            _classRoomItems = new ObservableCollection<ClassRoomShow>();
            service = new ClassRoomService();

            _checkRooms = new List<string>();
        }

        private void RegisterEvent()
        {
            SearchTextChangedCommand = new RelayCommand<string>(SearchTextChanged);
            CheckChangedCommand = new RelayCommand<bool>(CheckChanged);
            ItemCheckChangedCommand = new RelayCommand(ItemCheckChanged);

            SelectCampusChangedCommand = new RelayCommand<ClassRoomInfo>(SelectCampusChanged);
        }

        /// <summary>
        /// Refilters with the last stored search text, so the text filter still applies after a
        /// campus change.
        /// </summary>
        private void SelectCampusChanged(ClassRoomInfo roomInfo)
        {
            SearchClassRoomInfo(roomInfo.OrgNo, _searchText);
        }

        /// <summary>
        /// The all-check flag is updated first, then _checkRooms is rebuilt and the change event
        /// raised.
        /// </summary>
        private void ItemCheckChanged()
        {
            SetIsAllCheckStatus();
            UpdateCheckRoomIds();
            SetSelectCampusEnable();
        }

        /// <summary>
        /// Bound to the select-all box: rooms whose AnalyseResult is Confict keep their state, and
        /// every other displayed room takes isCheck. Rooms hidden by the campus or search filter
        /// are untouched, and UpdateCheckRoomIds then drops their ids.
        /// </summary>
        private void CheckChanged(bool isCheck)
        {
            foreach (var item in _classRoomItems.ToList())
            {
                if (item.AnalyseResult != AnalyseResult.Confict)
                {
                    item.IsChecked = isCheck;
                }
            }

            UpdateCheckRoomIds();
            SetSelectCampusEnable();
        }

        /// <summary>
        /// The text is stored before the campus check so that a later campus change still applies
        /// it; with no campus selected nothing is refiltered.
        /// </summary>
        private void SearchTextChanged(string searchText)
        {
            _searchText = searchText;
            if (SelectCampus == null)
            {
                return;
            }

            SearchClassRoomInfo(SelectCampus.OrgNo, searchText);
        }

        /// <summary>
        /// Returns whether room choice is needed. LoadCampus reads _classRoomLst and _checkRooms,
        /// so LoadClassRoom and LoadCourseRoomIds must run before it, and SetCheckRoom marks the
        /// items that SearchClassRoomInfo has just listed. When no campus is found, ClassRoomItems
        /// is not refilled and only a log entry is written.
        /// </summary>
        public bool Init(AssignCourse courseInfo)
        {
            _courseInfo = courseInfo;

            _isNeedSelectClassRoom = CheckIsNeedSelectClassRoom();
            if (_isNeedSelectClassRoom)
            {
                LoadClassRoom();
                LoadCourseRoomIds();
                SelectCampus = LoadCampus();

                if (SelectCampus == null)
                {
                    Log.SaveAs(GetType(), "加载校区数据异常");
                }
                else
                {
                    SearchClassRoomInfo(SelectCampus.OrgNo, string.Empty);
                }
                SetCheckRoom();
                SetIsAllCheckStatus();
                SetSelectCampusEnable();
            }

            return _isNeedSelectClassRoom;
        }

        private bool CheckIsNeedSelectClassRoom()
        {
            return _courseInfo.CourseInfo.ClassRoomType == ClassRoomTypeEnum.不限;
        }

        /// <summary>
        /// Clears and refills from the displayed items only, so a checked room that is filtered out
        /// of view loses its id here.
        /// </summary>
        private void UpdateCheckRoomIds()
        {
            _checkRooms.Clear();
            foreach (var item in _classRoomItems.ToList())
            {
                if (item.IsChecked)
                {
                    _checkRooms.Add(item.KeyId);
                }
            }

            OnSelectClassRoomChanged();
        }

        /// <summary>
        /// When no choice is needed the course's ClassRoomId is returned; otherwise a copy of
        /// _checkRooms, so callers cannot change the internal list.
        /// </summary>
        public IEnumerable<string> GetClassRoomIds()
        {
            if (_isNeedSelectClassRoom == false)
            {
                return _courseInfo.CourseInfo.ClassRoomId;
            }

            return _checkRooms.ToList();
        }

        public string GetClassRoomName()
        {
            if (_isNeedSelectClassRoom == false)
            {
                return _courseInfo.CourseInfo.ClassRoomName;
            }

            var ids = _checkRooms.ToList();
            return GetClassRoomName(ids);
        }

        /// <summary>
        /// Each id is looked up in _classRoomLst and shown as building/name, in the order of
        /// roomIds; unknown ids are skipped. Example: ids a and b, where only a is found with
        /// building B1 and name 101, give B1/101. When no id is found the result is 未指定.
        /// </summary>
        public string GetClassRoomName(IEnumerable<string> roomIds)
        {
            string result = "未指定";

            var roomLst = _classRoomLst.ToList();
            var names = roomIds.ToList()
                .Select(roomId => roomLst.FirstOrDefault(m => m.KeyId == roomId))
                .Where(room => room != null)
                .Select(room => string.Format("{0}/{1}", room.BuildingDisplayName, room.Name))
                .ToList();
            if (names.Any())
            {
                result = string.Join(",", names);
            }

            return result;
        }

        /// <summary>
        /// True only when at least one non-conflict room is shown and all of them are checked;
        /// conflict rooms are ignored, and the loop stops at the first unchecked non-conflict room.
        /// Example: checked, Confict, checked gives true, while a list holding only a Confict room
        /// gives false because validCount stays 0.
        /// </summary>
        private void SetIsAllCheckStatus()
        {
            bool status = true;
            int validCount = 0;
            foreach (var item in _classRoomItems.ToList())
            {
                if (item.AnalyseResult != AnalyseResult.Confict)
                {
                    if (item.IsChecked)
                    {
                        validCount++;
                        continue;
                    }
                    else
                    {
                        status = false;
                        break;
                    }
                }
            }

            IsAllCheck = status && validCount > 0;
        }

        /// <summary>
        /// Splits the course's ClassRoomIds with SpliteData; a null or empty value leaves
        /// _checkRooms empty.
        /// </summary>
        private void LoadCourseRoomIds()
        {
            List<string> roomIds = new List<string>();
            var courseInfo = _courseInfo.CourseInfo;
            if (!string.IsNullOrEmpty(courseInfo.ClassRoomIds))
            {
                var codes = courseInfo.ClassRoomIds.SpliteData();
                roomIds.AddRange(codes);
            }

            _checkRooms.Clear();
            _checkRooms.AddRange(roomIds);
        }

        /// <summary>
        /// Only rooms whose AnalyseResult is None are pre-checked, so a saved room with any other
        /// result stays unchecked.
        /// </summary>
        private void SetCheckRoom()
        {
            foreach (var item in _classRoomItems.ToList())
            {
                if (_checkRooms.Contains(item.KeyId) && item.AnalyseResult == AnalyseResult.None)
                {
                    item.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Keeps rooms whose OrgNo equals campusNo exactly and whose name passes IsSearch; each
        /// displayed item is the Clone result of the source room, with IsValid true only when its
        /// AnalyseResult is None.
        /// </summary>
        private void SearchClassRoomInfo(string campusNo, string searchText)
        {
            _classRoomItems.Clear();
            foreach (var item in _classRoomLst)
            {
                if (item.OrgNo != campusNo)
                {
                    continue;
                }

                if (IsSearch(item, searchText))
                {
                    var show = item.Clone();
                    show.IsValid = show.AnalyseResult == AnalyseResult.None;
                    _classRoomItems.Add(show);
                }
            }
        }

        /// <summary>
        /// Null or empty text matches every room. Otherwise the name must contain the text, using
        /// an ordinal, case-sensitive comparison, and a room with a blank name never matches.
        /// </summary>
        private bool IsSearch(ClassRoomInfo info, string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return true;
            }

            bool result = false;
            if (info != null && string.IsNullOrWhiteSpace(info.Name) == false && info.Name.Contains(text))
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Chooses the campus to show. If the service returns an org for the course, it is added as
        /// a campus and the first entry of _campusItems is returned. Otherwise campuses are built
        /// from the loaded rooms, and the campus of the first saved room that can be resolved is
        /// preferred. With no saved ids, the first campus is returned, or null when no rooms were
        /// loaded.
        /// </summary>
        private ClassRoomInfo LoadCampus()
        {
            var orgs = service.GetCourseOrg(_courseInfo.CourseInfo);
            if (orgs != null)
            {
                _isHaveCampus = true;

                // GetCourseOrg yields a single org, wrapped in an array so the loop builds its
                // campus entry.
                foreach (var org in new[] { orgs })
                {
                    var campus = new ClassRoomInfo();
                    campus.OrgNo = org.ORG_NO;
                    campus.OrgName = org.NAME;

                    _campusItems.Add(campus);
                }

                return _campusItems.First();
            }

            _isHaveCampus = false;

            var rooms = _classRoomLst.ToList();
            _campusItems.Clear();
            foreach (var room in rooms)
            {
                // OrgNo and OrgName are compared as a pair, so a campus is listed once however
                // many rooms it has.
                var campus = _campusItems.FirstOrDefault(m => m.OrgNo == room.OrgNo && m.OrgName == room.OrgName);
                if (campus == null)
                {
                    campus = new ClassRoomInfo();
                    campus.OrgNo = room.OrgNo;
                    campus.OrgName = room.OrgName;

                    _campusItems.Add(campus);
                }
            }

            if (_checkRooms.Any())
            {
                ClassRoomInfo selectRoom = null;
                // Stops at the first saved id that CommonDataHelper resolves to a room.
                foreach (var roomId in _checkRooms)
                {
                    selectRoom = CommonDataHelper.GetClassRoom(roomId);
                    if (selectRoom != null)
                    {
                        break;
                    }
                }

                if (selectRoom == null)
                {
                    selectRoom = new ClassRoomInfo();
                    // When no saved id resolves, a placeholder campus with a newly generated Guid
                    // as OrgNo is put first, so no loaded room is listed under it.
                    selectRoom.OrgNo = Guid.NewGuid().ToString();
                    selectRoom.OrgName = "未知";
                    _campusItems.Insert(0, selectRoom);
                    return selectRoom;
                }
                else
                {
                    // A resolved room whose campus is not among the loaded rooms gets its own
                    // campus entry inserted at the front.
                    var campus = _campusItems.FirstOrDefault(m => m.OrgNo == selectRoom.OrgNo);
                    if (campus == null)
                    {
                        campus = new ClassRoomInfo();
                        campus.OrgNo = selectRoom.OrgNo;
                        campus.OrgName = selectRoom.OrgName;
                        _campusItems.Insert(0, campus);
                        return campus;
                    }
                    return campus;
                }
            }

            return _campusItems.FirstOrDefault();
        }

        private void SetSelectCampusEnable()
        {
            IsCanSelectCampus = true;
        }

        private void LoadClassRoom()
        {
            // A null result becomes an empty list, so later loops and lookups over _classRoomLst
            // need no null check.
            _classRoomLst = SearchClassRoom(_courseInfo.CourseInfo) ?? new List<ClassRoomShow>();
        }

        /// <summary>
        /// Called with _courseInfo.CourseInfo as info, so info and _courseInfo.CourseInfo are the
        /// same object. The sub-courses are moved into a new CouserInfos list, and each one's
        /// ClassRoomIds is saved by CourseId before the service call. After the call, each saved
        /// value that is not null is written back. With duplicate CourseIds the last value wins.
        /// </summary>
        private List<ClassRoomShow> SearchClassRoom(CourseInfo info)
        {
            Dictionary<string, string> roomIdDict = new Dictionary<string, string>();
            if (_courseInfo != null && _courseInfo.CourseInfo != null && _courseInfo.CourseInfo.CouserInfos != null)
            {
                var courses = _courseInfo.CourseInfo.CouserInfos;
                info.CouserInfos = new List<CourseInfo>();
                foreach (var course in courses)
                {
                    info.CouserInfos.Add(course);
                    roomIdDict[course.CourseId] = course.ClassRoomIds;
                }
            }

            if (service.RemovalTcIds == null)
            {
                service.RemovalTcIds = new List<string>();
            }

            // A new empty list is set first so removal ids from an earlier lesson are not kept when
            // ObjectFree1 is not a string list.
            service.RemovalTcIds = new List<string>();
            var obj = _courseInfo.ObjectFree1;
            if (obj is List<string>)
            {
                service.RemovalTcIds = new List<string>(obj as List<string>);
            }

            var result = service.GetClassRoomByCourseInfo(_courseInfo.CourseItemEntity, info);

            if (info.CouserInfos != null)
            {
                foreach (var course in info.CouserInfos)
                {
                    // A CourseId missing from the dictionary yields a default pair whose Value is
                    // null, so that course is left unchanged.
                    var roomId = roomIdDict.FirstOrDefault(m => m.Key == course.CourseId).Value;
                    if (roomId != null)
                    {
                        course.ClassRoomIds = roomId;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Receives the ids of the checked rooms among the displayed items.
        /// </summary>
        public delegate void SelectClassRoomChangedHandel(IList<string> classRoomIds);

        public event SelectClassRoomChangedHandel SelectClassRoomChanged;

        /// <summary>
        /// Builds the same ids as UpdateCheckRoomIds, but in a new list so handlers cannot alter
        /// _checkRooms; with no subscriber nothing is built.
        /// </summary>
        private void OnSelectClassRoomChanged()
        {
            if (SelectClassRoomChanged == null)
            {
                return;
            }

            List<string> classRoomIds = new List<string>();
            _classRoomItems.ToList().ForEach(item =>
            {
                if (item.IsChecked)
                {
                    classRoomIds.Add(item.KeyId);
                }
            });

            SelectClassRoomChanged(classRoomIds);
        }
    }
}
