/*
 * Builds the tree views used to browse a timetable, and checks scheduled courses against
 * scheduling conditions, turning each violation into a ConflictInfo. Each check takes the current
 * view type and a list of CourseInfo records. It reads condition rows from
 * PkConditionService.Instance or PkConditionDao and matches them to courses by week, weekday,
 * section and time type. It returns the conflicts in a dictionary keyed by the id of the class,
 * teacher, classroom or course that the condition names. Most checks apply to one view only and
 * return an empty dictionary or null for the others. AddResult can merge such dictionaries into
 * one running result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonHelper;
using RenbeZo.IServices;
using RenbeZo.ServiceClient;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Dao.DBModels;
using RenbeZo.Dao;
using RenbeZo.Global;
using RenbeZo.Models.System;
using RenbeZo.Models.View;
using System.Threading;

namespace RenbeZo.Services
{
    /// <summary>
    /// Each instance creates its own helper and data-access objects, while TreeItemNoRequirement is
    /// static and so is shared by every instance.
    /// </summary>
    public class PkResultService : IPkResultService
    {
        #region private

        /// <summary>
        /// Supplies the node arrays that GetMainTreeItems turns into tree items, with one method
        /// per main view.
        /// </summary>
        private ServiceLeftTree slf = new ServiceLeftTree();
        private ServiceConflicts sc = new ServiceConflicts();
        private ServiceMiddleCourseGridDao daoMiddleCourseGrid =
            new ServiceMiddleCourseGridDao();
        private ServiceInvalidConflicts sic = new ServiceInvalidConflicts();
        private ServiceConflictsDao daoConflicts = new ServiceConflictsDao();

        #endregion

        /// <summary>
        /// Static, so a single value is seen by every instance; Clear sets it back to null.
        /// </summary>
        public static IEnumerable<PkResultItemModel> TreeItemNoRequirement;

        static PkResultService()
        {

        }

        public void Clear()
        {
            TreeItemNoRequirement = null;
        }

        /// <summary>
        /// 检测是否有失效的课程，以便显示清除按钮
        /// </summary>
        /// <returns></returns>
        public bool IsHaveInvalid()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 获取树形图
        /// </summary>
        /// <param name="treeType"></param>
        /// <param name="withRoot"></param>
        /// <param name="adminDomain"></param>
        /// <returns></returns>
        public TreeItem[] GetMainTreeItems(TreeItemType treeType, bool withRoot, string[] adminDomain)
        {          
            TreeItem[] rt = null;
            CommonHelper.TNode[] tmpArr = null;
            // Only the class view passes adminDomain on. For a treeType other than the four main
            // views, tmpArr stays null and that null is what TreeService.GetTreeItems receives.
            switch (treeType)
            {
                case TreeItemType.ClassMain:
                    tmpArr = slf.GetBatchRemoveNodesByClass(withRoot, adminDomain);
                    break;
                case TreeItemType.ClassroomMain:
                    tmpArr = slf.GetBatchRemoveNodesByClassroom(withRoot);
                    break;
                case TreeItemType.CourseMain:
                    tmpArr = slf.GetBatchRemoveNodesByCourse(withRoot);
                    break;
                case TreeItemType.TeacherMain:
                    tmpArr = slf.GetBatchRemoveNodesByTeacher(withRoot);
                    break;
            }
            rt = TreeService.GetTreeItems(tmpArr);
            return rt;
        }


        /// <summary>
        /// Turns a reason-to-course map into a map from each object id to every conflict that
        /// touches it. Example: reason R1 with conflicts [x] maps to a course with ids [A, A, B],
        /// and R2 with [y] maps to a course with ids [B]; the result is A → [x] and B → [x, y], and
        /// Distinct keeps A from getting x twice. Courses with null ObjectIds and reasons with null
        /// Confilicts add nothing.
        /// </summary>
        private Dictionary<string, List<ConflictInfo>> AttachConflictsToItemsNew(
           Dictionary<ReasonInfo, CourseInfo> dict, TreeItemType itemType)
        {
            Dictionary<string, List<ConflictInfo>> td = new Dictionary<string, List<ConflictInfo>>();
            foreach (var a in dict)
            {
                ReasonInfo rt = a.Key;

                CourseInfo c = a.Value;

                List<string> ids = c.ObjectIds;
                if (ids == null)
                    continue;

                foreach (var b in ids.Distinct())
                {
                    // cds is the same for every id of this course, so a null list makes the loop
                    // skip each id in turn.
                    List<ConflictInfo> cds = rt.Confilicts;
                    if (cds == null)
                        continue;

                    // The first id seen takes a copy of the reason's list as its value. Later
                    // reasons append to the list already stored.
                    if (!td.ContainsKey(b))
                    {
                        td.Add(b, new List<ConflictInfo>(cds));
                    }
                    else
                    {
                        td[b].AddRange(cds);
                    }
                }
            }

            return td;
        }

        /// <summary>
        /// 添加结果
        /// </summary>
        /// <param name="conditionresult"></param>
        /// <param name="allresult"></param>
        private void AddResult(Dictionary<string, List<ConflictInfo>> conditionresult,
            ref Dictionary<string, List<ConflictInfo>> allresult)
        {
            // A null conditionresult adds nothing; allresult must be non-null, because its
            // ContainsKey is called for every key.
            if (conditionresult == null)
                return;

            foreach (var con in conditionresult)
            {
                string key = con.Key;

                List<ConflictInfo> val = con.Value;

                // New keys get a fresh empty list first, so the lists from conditionresult are
                // copied in rather than stored, and later merges never alter the caller's lists.
                if (!allresult.ContainsKey(key))
                {
                    allresult.Add(key, new List<ConflictInfo>());
                }

                allresult[key].AddRange(val);
            }
        }

        /// <summary>
        /// 条件禁排
        /// </summary>
        /// <param name="termId"></param>
        /// <param name="viewEnum"></param>
        /// <param name="lists"></param>
        /// <returns></returns>
        public Dictionary<string, List<ConflictInfo>> GetForbidStaticByPKResult(
            string termId, TreeItemType viewEnum, List<CourseInfo> lists)
        {
            // Collects, for the current view, every scheduled course that sits in a banned slot.
            // Each ban row names one object (LimitTypeId) and one slot (DAY, KNOB, TIME_TYPE), and
            // the conflicts are grouped under that object's id.
            Dictionary<string, List<ConflictInfo>> dict =
                new Dictionary<string, List<ConflictInfo>>();

            // Ban rows come from the shared condition cache; with none at all, the result is an
            // empty dictionary.
            List<PkScheduleLimitBanSlotsMiddle> jindict = PkConditionService.Instance.LimitBan;
            if (jindict == null || jindict.Count < 1)
            {
                return dict;
            }

            IEnumerable<PkScheduleLimitBanSlotsMiddle> where = null;
            Enum_ConflictType emType = Enum_ConflictType.BanGroupByForTeacher;

            // Each view keeps only rows with ChooseType 1 and its own LimitType: 1 for class, 2
            // for teacher, 3 for course, 4 for classroom. The view also chooses the ConflictType
            // written on every conflict. For any other view, where stays null and the empty
            // dictionary is returned.
            if (viewEnum == TreeItemType.ClassMain)
            {
                where = jindict.Where(c => c.LimitType == 1 && c.ChooseType == 1);
                emType = Enum_ConflictType.BanGroupByForClass;
            }
            else if (viewEnum == TreeItemType.ClassroomMain)
            {
                where = jindict.Where(c => c.LimitType == 4 && c.ChooseType == 1);
                emType = Enum_ConflictType.BanGroupByForClassRoom;
            }
            else if (viewEnum == TreeItemType.CourseMain)
            {
                where = jindict.Where(c => c.LimitType == 3 && c.ChooseType == 1);
                emType = Enum_ConflictType.BanGroupByForCourse;
            }
            else if (viewEnum == TreeItemType.TeacherMain)
            {
                where = jindict.Where(c => c.LimitType == 2 && c.ChooseType == 1);
                emType = Enum_ConflictType.BanGroupByForTeacher;
            }

            if (where == null || where.Count() < 1)
                return dict;

            foreach (var dr in where)
            {
                string limitTypeId = dr.LimitTypeId;
                int DAY = dr.DAY;
                int KNOB = dr.KNOB;
                int TimeType = dr.TIME_TYPE;

                // This picks every course in the ban's slot, whatever object it involves;
                // GetConflictInfo then keeps only those that involve limitTypeId. Example: a row
                // with DAY 3, KNOB 2 and TIME_TYPE 0 picks courses with WeekDay 3, Section 2 and a
                // TimeType that casts to 0.
                var courseinfo = lists.Where(c => c.WeekDay == DAY && c.Section == KNOB
                   && ((int)c.TimeType == TimeType));

                if (courseinfo == null || courseinfo.Count() <= 0)
                    continue;

                List<ConflictInfo> conflicts = GetConflictInfo(courseinfo, viewEnum, dr, emType);
                // A key is created only when a row produced a conflict, so an object with no hits
                // never appears. Two ban rows for the same object append to the same list.
                if (conflicts.Count > 0)
                {
                    if (!dict.ContainsKey(limitTypeId))
                    {
                        dict.Add(limitTypeId, new List<ConflictInfo>());
                    }
                    dict[limitTypeId].AddRange(conflicts);
                }
            }
            return dict;
        }

        /// <summary>
        /// Builds one conflict for each course that involves dr's object, then recurses into that
        /// course's CouserInfos, passing the course as parent. Courses without a SubSectionId are
        /// skipped. The match test and the name put in TagDictionary depend on the view. Class,
        /// teacher (major or adjuvant ids) and classroom use Contains on the course's id fields,
        /// while course requires CourseId to equal the id exactly.
        /// </summary>
        private List<ConflictInfo> GetConflictInfo(
            IEnumerable<CourseInfo> courseinfo, TreeItemType viewEnum,
            PkScheduleLimitBanSlotsMiddle dr, Enum_ConflictType conflicttype, CourseInfo parent = null)
        {
            List<ConflictInfo> conflicts = new List<ConflictInfo>();

            if (courseinfo == null)
                return conflicts;

            string limitTypeId = dr.LimitTypeId;
            int DAY = dr.DAY;
            int KNOB = dr.KNOB;
            int TimeType = dr.TIME_TYPE;
            int LimitType = dr.LimitType;

            foreach (var c in courseinfo)
            {
                // This is a reference comparison, so a course listed among its own CouserInfos is
                // not reported a second time. At the top level parent is null, so only a null
                // entry would be skipped here.
                if (c == parent)
                    continue;

                if (string.IsNullOrEmpty(c.SubSectionId))
                    continue;

                ConflictInfo info = null;
                string name = null;
                if (viewEnum == TreeItemType.ClassMain)
                {
                    if (!c.AdminClassId.Contains(limitTypeId))
                        continue;
                    name = CommonDataHelper.GetAdminClassName(limitTypeId);                    
                }
                else if (viewEnum == TreeItemType.TeacherMain)
                {
                    if (!c.MajorTeacherIds.Contains(limitTypeId)
                        && !c.AdjuvantTeacherIds.Contains(limitTypeId))
                        continue;
                    name = CommonDataHelper.GetTeacherName(limitTypeId);
                }
                else if (viewEnum == TreeItemType.ClassroomMain)
                {
                    if (!c.ClassRoomIds.Contains(limitTypeId))
                        continue;
                    name = CommonDataHelper.GetClassRoomName(limitTypeId, true);
                }
                else if (viewEnum == TreeItemType.CourseMain)
                {
                    if (c.CourseId != limitTypeId)
                        continue;
                    name = c.CourseName;
                }

                info = new ConflictInfo();
                info.CourseInfo = c;
                info.CourseName = c.CourseName;
                info.TeachAdminName = c.AdminClassName;
                info.TeachClassName = c.TeachingClassName;
                info.ConflictType = conflicttype;                
                // The ban row's DAY, TIME_TYPE and KNOB go into the text instead of the course's
                // own slot. For top-level courses these match, since the caller filtered on them.
                // Nested CouserInfos are not filtered by slot, yet they still get the row's slot
                // in their reason.
                string weekstr = DataHelper.FormatWeekPromptInfo(c.Week, DAY, TimeType, KNOB, "{0}周,{1}{2}第{3}节");
                info.ConflicReason = weekstr + "条件禁排";
                info.TagDictionary = name;
                conflicts.Add(info);
                
                if (c.CouserInfos != null)
                {
                    // Nested courses pass the same object test, so only those that involve
                    // limitTypeId add conflicts.
                    var t = GetConflictInfo(c.CouserInfos, viewEnum, dr, conflicttype, c);
                    if (t != null && t.Count > 0)
                    {
                        conflicts.AddRange(t);
                    }
                }
            }

            return conflicts;
        }

        /// <summary>
        /// 周历周日历禁排
        /// </summary>
        /// <param name="viewEnum"></param>
        /// <param name="lists"></param>
        /// <returns></returns>
        public Dictionary<string, List<ConflictInfo>> GetWeekClandarBan(
            TreeItemType viewEnum, List<CourseInfo> lists)
        {
            // Only the course view is checked, and other views get an empty dictionary.
            // CheckWeekClandarBan finds the conflicts over the whole list. This method then groups
            // them by the CourseId of each conflict's course and drops conflicts whose CourseInfo
            // is null.
            Dictionary<string, List<ConflictInfo>> dict =
                new Dictionary<string, List<ConflictInfo>>();

            if (viewEnum != TreeItemType.CourseMain)
                return dict;

            //周历周日历问题才检测
            List<ConflictInfo> conlist = sc.CheckWeekClandarBan(lists);
            IEnumerable<string> cids = conlist.Where(c => c.CourseInfo != null)
                .Select(c => c.CourseInfo.CourseId);
            // cids repeats a course id once per conflict, and the ContainsKey test makes sure each
            // group is built only once. With ids [C1, C2, C1], two groups are made and the second
            // C1 is skipped.
            foreach (var cid in cids)
            {
                if (!dict.ContainsKey(cid))
                {
                    List<ConflictInfo> team = conlist.Where(c => c.CourseInfo != null
                        && c.CourseInfo.CourseId == cid).ToList();
                    if (team != null && team.Count() > 0)
                        dict.Add(cid, team);
                }
            }

            return dict;
        }

        /// <summary>
        /// 教学进程禁排
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, List<ConflictInfo>> GetTeachingProcessBan(
            TreeItemType viewEnum, List<CourseInfo> domainResult)
        {
            // Only the class view is checked. Each teaching-process row names an admin class and
            // an activity week. Every course in that week whose AdminClassId contains the class id
            // becomes a conflict, tagged with the class's name.
            Dictionary<string, List<ConflictInfo>> dict =
                new Dictionary<string, List<ConflictInfo>>();

            if (viewEnum != TreeItemType.ClassMain)
                return dict;

            //取教学进程维护表的记录
            List<PkTeachingProcess> tprocessList = PkConditionService.Instance.TeachingProcessBan;
            foreach (var tproc in tprocessList)
            {
                //取授课行政班id与教学进程表授课行政班一样的课程数据
                var course = domainResult
                    .Where(c => c.Week == tproc.ACTIVITY_WEEK
                     && !string.IsNullOrEmpty(c.AdminClassId)
                     && c.AdminClassId.Contains(tproc.TEACHING_ADMIN_CLASS_ID));
                if (course == null || course.Count() < 1)
                    continue;
                // The first row with matching courses fixes an admin class's conflicts, and later
                // rows for the same class are skipped even when their week differs. A class whose
                // GetAdminClass lookup returns null gets no entry, so a later row for it is tried
                // again.
                if (dict.ContainsKey(tproc.TEACHING_ADMIN_CLASS_ID))
                    continue;

                ClassInfo adminfo = CommonDataHelper.GetAdminClass(tproc.TEACHING_ADMIN_CLASS_ID);
                if (adminfo != null)
                {
                    List<ConflictInfo> conflicts = new List<ConflictInfo>();

                    foreach (var c in course)
                    {
                        ConflictInfo info = new ConflictInfo();
                        info.CourseInfo = c;
                        info.CourseName = c.CourseName;
                        info.TeachAdminName = c.AdminClassName;
                        info.TeachClassName = c.TeachingClassName;
                        // These conflicts set PkConfitionType to TreeBan and leave ConflictType
                        // unset, unlike the other checks here.
                        info.PkConfitionType = PkConditionType.TreeBan;
                        info.ConflicReason = tproc.ACTIVITY_WEEK + "周，教学进程禁排";
                        info.TagDictionary = adminfo.Name;
                        conflicts.Add(info);
                    }
                    dict.Add(tproc.TEACHING_ADMIN_CLASS_ID, conflicts);
                }
            }
            return dict;
        }

        /// <summary>
        /// 相互排斥
        /// </summary>
        /// <param name="termId"></param>
        /// <param name="viewEnum"></param>
        /// <param name="lists"></param>
        /// <returns></returns>
        public Dictionary<string, List<ConflictInfo>> GetExcludeByPKResult(
            string termId, TreeItemType viewEnum, List<CourseInfo> lists)
        {
            Dictionary<string, List<ConflictInfo>> dict =
                new Dictionary<string, List<ConflictInfo>>();

            return dict;
        }
        /// <summary>
        /// Copies both sides of cflicatInfo into a new conflict, attaches the course whose
        /// ScheduleResultId equals scheresult.id, and puts that course's week and slot in front of
        /// the original reason. In the teacher and classroom views the tag is the name for aid or
        /// bid, whichever the course holds. Other views leave ConflictType and the tag unset.
        /// </summary>
        private ConflictInfo GetExcludeConflicatInfo(
            ScheduleResult scheresult, ConflictInfo cflicatInfo,
            List<CourseInfo> lists, TreeItemType itemType, string aid, string bid)
        {
            ConflictInfo newinfo = new ConflictInfo();
            newinfo.ConflictOne = cflicatInfo.ConflictOne;
            newinfo.ConflictOther = cflicatInfo.ConflictOther;
            // newinfo was just created, so CourseInfo is null and the course is always looked up
            // in lists. lists must hold a course with that ScheduleResultId, because its fields
            // are read straight after.
            if (newinfo.CourseInfo == null)
                newinfo.CourseInfo = lists.Where(c => c.ScheduleResultId == scheresult.id).FirstOrDefault();

            CourseInfo course = newinfo.CourseInfo;
            newinfo.CourseName = course.CourseName;
            newinfo.TeachAdminName = course.AdminClassName;
            newinfo.TeachClassName = course.TeachingClassName;

            string weekstr = DataHelper.FormatWeekPromptInfo(course.Week,
               course.WeekDay, (int)course.TimeType, course.Section, "{0}周,{1}{2}第{3}节");
            newinfo.ConflicReason = weekstr + "," + cflicatInfo.ConflicReason;
            switch (itemType)
            {
                case TreeItemType.TeacherMain:
                    newinfo.ConflictType = Enum_ConflictType.TeacherCourseExclude;
                    string teacheridstr = course.TeacherIds;
                    // aid is tried before bid, so a course whose TeacherIds contains both ids is
                    // tagged with aid's teacher name.
                    if (teacheridstr.Contains(aid))
                        newinfo.TagDictionary = CommonDataHelper.GetTeacherName(aid);
                    else if (teacheridstr.Contains(bid))
                        newinfo.TagDictionary = CommonDataHelper.GetTeacherName(bid);
                    break;
                case TreeItemType.ClassroomMain:
                    newinfo.ConflictType = Enum_ConflictType.ClassRoomCourseExclude;
                    string classroomidstr = course.ClassRoomIds;
                    if (classroomidstr.Contains(aid))
                        newinfo.TagDictionary = CommonDataHelper.GetClassRoomName(aid, true);
                    else if (classroomidstr.Contains(bid))
                        newinfo.TagDictionary = CommonDataHelper.GetClassRoomName(bid, true);
                    break;
            }

            return newinfo;
        }

        /// <summary>
        /// 优先级个数
        /// </summary>
        /// <param name="termId"></param>
        /// <param name="viewEnum"></param>
        /// <param name="lists"></param>
        /// <returns></returns>
        public Dictionary<string, List<ConflictInfo>> GetPriorityByPKResult(
            string termId, TreeItemType viewEnum, List<CourseInfo> lists)
        {
            // Only the teacher view is checked, and other views get null rather than an empty
            // dictionary.
            if (viewEnum != TreeItemType.TeacherMain)
                return null;

            Dictionary<string, List<ConflictInfo>> dict =
                new Dictionary<string, List<ConflictInfo>>();

            //取排课优先级表数据
            var tmprule = PkConditionDao.GetPkScheduleLimitPrioritySlotsMiddle(termId);
            // Each priority row names an object (LimitTypeId) and a slot. Every course in that
            // slot whose TeacherId does not contain LimitTypeId is reported under that id.
            foreach (var item in tmprule)
            {
                //取对应上课时间的课程
                var courses = lists.Where(c => item.DAY == c.WeekDay && item.KNOB == c.Section
                    && item.TIME_TYPE == (int)c.TimeType);

                if (courses == null || courses.Count() < 1)
                    continue;

                // The key is added before the teacher test, so a slot where only the named teacher
                // has courses leaves an empty list under that id.
                if (!dict.ContainsKey(item.LimitTypeId))
                {
                    dict.Add(item.LimitTypeId, new List<ConflictInfo>());
                }

                foreach (var c in courses)
                {
                    if (c.TeacherId.Contains(item.LimitTypeId))
                        continue;

                    ConflictInfo info = new ConflictInfo();
                    info.CourseInfo = c;
                    info.TeachAdminName = c.AdminClassName;
                    info.TeachClassName = c.TeachingClassName;
                    info.TagDictionary = item.LimitTypeName;
                    info.ConflictType = Enum_ConflictType.PriorityCoursesLimit;
                    string weekstr = DataHelper.FormatWeekPromptInfo(c.Week, c.WeekDay, (int)c.TimeType, c.Section, "{0}周,{1}{2}第{3}节");
                    info.ConflicReason = weekstr + "，应优先";
                    dict[item.LimitTypeId].Add(info);
                }
            }
            return dict;
        }

        /// <summary>
        /// 分布限定
        /// </summary>
        /// <param name="termId"></param>
        /// <param name="viewEnum"></param>
        /// <param name="lists"></param>
        /// <returns></returns>
        public Dictionary<string, List<ConflictInfo>> GetDistributionByPKResult(
            string termId, TreeItemType viewEnum, List<CourseInfo> lists)
        {
            // Only the teacher view is checked. The result is null both for other views and when
            // the term has no distribution rows.
            if (viewEnum != TreeItemType.TeacherMain)
                return null;

            Dictionary<string, List<ConflictInfo>> dict =
                new Dictionary<string, List<ConflictInfo>>();

            //取分布限定表数据
            var distribute = PkConditionDao.GetPkScheduleLimitDistribute(termId);
            if (distribute == null || distribute.Count() < 1)
                return null;

            // For each teacher row, that teacher's courses are grouped by week and then by
            // weekday. Each day is checked against two limits: its course count against
            // EVERY_DAY_MAX_SLOTS, and the gap between consecutive courses on different campuses
            // against CROSS_AREA_DAYS.
            foreach (var distribut in distribute)
            {
                //筛选特定老师授课课程
                var filter = lists.Where(c => c.TeacherId.Contains(distribut.LIMIT_TYPE_ID));

                //按老师进行周分组
                var groupweek = filter.GroupBy(p => p.Week);
                foreach (var week in groupweek)
                {
                    int weeknum = week.Key;
                    //每周按天分组
                    var day = week.ToList()
                        .GroupBy(a => a.WeekDay);
                    if (day == null || day.Count() < 1)
                        continue;

                    //取每天对应的上课节次数
                    CourseInfo tmpcourse = null;
                    // tmpcourse is reset for each week, not for each day, so the last course of
                    // one day is compared with the first course of the next day in the same week.
                    foreach (var a in day)
                    {
                        int daynum = a.Key;
                        List<CourseInfo> list = a.ToList();
                        if (list.Count() < 1)
                            continue;

                        //每天上课最大节次
                        if (list.Count() > distribut.EVERY_DAY_MAX_SLOTS)
                        {
                            if (!dict.ContainsKey(distribut.LIMIT_TYPE_ID))
                            {
                                dict.Add(distribut.LIMIT_TYPE_ID, new List<ConflictInfo>());
                            }

                            ConflictInfo newinfo = new ConflictInfo();
                            newinfo.ConflictType = Enum_ConflictType.TeacherEveryDayMaxTimeExceed;
                            newinfo.CourseInfo = list.FirstOrDefault();
                            newinfo.TeachAdminName = newinfo.CourseInfo.AdminClassName;
                            newinfo.TeachClassName = newinfo.CourseInfo.TeachingClassName;
                            string weekstr = DataHelper.FormatWeekPromptInfo(weeknum, daynum, 0, 0,
                                "{0}周,{1}");
                            newinfo.ConflicReason = weekstr + ",每天上课最大节次为" + distribut.EVERY_DAY_MAX_SLOTS;
                            newinfo.TagDictionary = distribut.LimitTypeName;
                            dict[distribut.LIMIT_TYPE_ID].Add(newinfo);
                        }

                        //跨校区任课间隔天数
                        foreach (var c in list)
                        {
                            // Courses whose ClassRoomType is InBasket are never compared and never
                            // become the anchor.
                            if (c.ClassRoomType == ClassRoomTypeEnum.InBasket)
                                continue;

                            if (tmpcourse != null)
                            {
                                // The two courses count as the same campus when any org number is
                                // shared between the rooms of the two courses.
                                List<string> azoneids = GetOrgByClassRoom(tmpcourse.ClassRoomId);
                                List<string> bzoneids = GetOrgByClassRoom(c.ClassRoomId);
                                var together = azoneids.Intersect(bzoneids);
                                // The pair is measured only when the rooms share no org number.
                                // Otherwise the anchor moves to c only when c's time type
                                // differs from the anchor's and is not WeekDay.
                                if (together.Count() > 0)
                                {
                                    if (tmpcourse.TimeType == c.TimeType || c.TimeType == TimeTypeEnum.WeekDay)
                                    {
                                        continue;
                                    }
                                    tmpcourse = c;
                                    continue;
                                }

                                // A course's position is its weekday, plus 0.5 when its time type
                                // is not WeekDay. Example: an anchor on day 2 with TimeType
                                // WeekDay and c on day 3 with another time type give 2 and 3.5.
                                // That is an interval of 1.5, which is within a CROSS_AREA_DAYS of
                                // 2, so c is reported.
                                double tmpcweekday = (double)tmpcourse.WeekDay;
                                double tmpcweekday2 = (double)c.WeekDay;
                                if (c.TimeType != TimeTypeEnum.WeekDay)
                                    tmpcweekday2 = tmpcweekday2 + 0.5;
                                if (tmpcourse.TimeType != TimeTypeEnum.WeekDay)
                                    tmpcweekday = tmpcweekday + 0.5;
                                double maxinterval = (double)distribut.CROSS_AREA_DAYS;
                                double intervaltime = Math.Abs(tmpcweekday2 - tmpcweekday);
                                if (intervaltime <= maxinterval)
                                {
                                    if (!dict.ContainsKey(distribut.LIMIT_TYPE_ID))
                                    {
                                        dict.Add(distribut.LIMIT_TYPE_ID, new List<ConflictInfo>());
                                    }

                                    ConflictInfo newinfo = new ConflictInfo();
                                    // This uses the same ConflictType as the daily maximum, so
                                    // only the reason text tells the two kinds apart.
                                    newinfo.ConflictType = Enum_ConflictType.TeacherEveryDayMaxTimeExceed;
                                    newinfo.CourseInfo = c;
                                    newinfo.TeachAdminName = c.AdminClassName;
                                    newinfo.TeachClassName = c.TeachingClassName;
                                    newinfo.TagDictionary = distribut.LimitTypeName;
                                    string weekstr = DataHelper.FormatWeekPromptInfo(weeknum,
                                        daynum, 0, 0, "{0}周,{1}");
                                    newinfo.ConflicReason = weekstr + ",跨校区任课间隔天数为" + distribut.CROSS_AREA_DAYS;
                                    dict[distribut.LIMIT_TYPE_ID].Add(newinfo);
                                }
                            }
                            // Every course that reaches this point becomes the next anchor,
                            // whether or not it was reported.
                            tmpcourse = c;
                        }
                    }
                }
            }

            return dict;
        }

        /// <summary>
        /// Maps each room id to its OrgNo through CommonDataHelper.GetClassRoom. Unknown rooms are
        /// skipped and repeated orgs are kept, so the list can be shorter than the input.
        /// </summary>
        private List<string> GetOrgByClassRoom(IEnumerable<string> classrooms)
        {
            List<string> rt = new List<string>();
            foreach (var a in classrooms)
            {
                ClassRoomInfo info = CommonDataHelper.GetClassRoom(a);
                if (info == null)
                    continue;
                rt.Add(info.OrgNo);
            }

            return rt;
        }

        /// <summary>
        /// 最大连排节数
        /// </summary>
        /// <param name="termId"></param>
        /// <param name="viewEnum"></param>
        /// <param name="lists"></param>
        /// <returns></returns>
        public Dictionary<string, List<ConflictInfo>> GetContinuousByPKResult(
            string termId, TreeItemType viewEnum, List<CourseInfo> lists)
        {
            if (viewEnum != TreeItemType.TeacherMain)
                return null;

            Dictionary<string, List<ConflictInfo>> dict =
                new Dictionary<string, List<ConflictInfo>>();


            List<PkSubsection> tmp = PkConditionService.Instance.PkSubsection;

            foreach (var sub in tmp)
            {
                if (sub.KNOB_ROW < 1)
                    continue;

                //筛选指定教学班
                var filter = lists.Where(c => c.TeachClassId == sub.PK_TEACH_CLASS_ID);

                //按周分组
                var groupweek = filter.GroupBy(p => p.Week);
                foreach (var week in groupweek)
                {
                    int weeknum = week.Key;
                    //每周按天分组
                    var day = week.ToList()
                        .GroupBy(a => a.WeekDay);
                    if (day == null || day.Count() < 1)
                        continue;

                    foreach (var a in day)
                    {
                        int daynum = a.Key;
                        //到这里的课程是指定班级，指定周，指定天的课程
                        List<CourseInfo> list = a.ToList();
                    }
                }
            }
            return dict;
        }

        /// <summary>
        /// Turns a section number inside a time block into one position across the whole day, so
        /// sections from different blocks can be compared. Example: with calendar.AM 4 and PM 4,
        /// afternoon section 1 gives 4 + 1 + 1 = 6, and night section 1 gives 4 + 4 + 1 + 1 = 10.
        /// WeekDay keeps its own number, and any other time type gives 0.
        /// </summary>
        private int GetSection(TimeTypeEnum t, int now, SysWeekCalendar calendar)
        {
            if (t == TimeTypeEnum.WeekDay)
            {
                return now;
            }
            else if (t == TimeTypeEnum.Afternoon)
            {
                return calendar.AM + 1 + now;
            }
            else if (t == TimeTypeEnum.Night)
            {
                return calendar.AM + calendar.PM + 1 + now;
            }
            else
                return 0;
        }
        private void IsContinuous(List<CourseInfo> daycouse, string teachid, int knobRow, SysWeekCalendar calendar)
        {
            int lostCount = 0;
            var courseIn = daycouse.Where(c => c.AllTeachIds.Contains(teachid));
            CourseInfo tmp = null;

            foreach (var s in courseIn)
            {
                if (tmp != null)
                {
                    int first = GetSection(tmp.TimeType, tmp.Section, calendar); //前一节
                    int seco = GetSection(s.TimeType, s.Section, calendar); //后一节

                    if (first + 1 == seco)
                    {
                        lostCount++;
                    }
                    else
                    {
                        lostCount = 0;
                    }
                }

                tmp = s;

                if (lostCount == knobRow)
                {
                    tmp = null;
                    lostCount = 0;
                }
            }
        }

        /// <summary>
        /// 清除课程
        /// </summary>
        /// <param name="courseIdItems"></param>
        /// <returns></returns>
        public bool ClearCourse(params string[] courseIdItems)
        {
            // Sends all the given ids to GlobalModule.DeleteCourseByLits in a single call at
            // BelowNormal thread priority. A false result is logged and then returned to the
            // caller.
            bool bl = false;
            bl = GlobalModule.DeleteCourseByLits(courseIdItems.ToList(), true, false, ThreadPriority.BelowNormal);
            if (!bl)
            {
                Log.SaveAs(GetType(), "错误》》》清除课程，行：1142");
            }

            return bl;
        }

        public bool ClearAllInvalidCourse()
        {
            return true;
        }

        public bool ClearCourse2(IEnumerable<PkResultItemModel> courseIdItems)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<PkResultItemModel> GetItemData(string termId,
            TreeItemType itemType, bool isRequest, string[] adminDomain, bool isAllWeek = false)
        {
            throw new NotImplementedException();
        }
    }
}
