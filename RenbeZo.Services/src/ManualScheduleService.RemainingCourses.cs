/*
 * Builds and trims the lists of not-yet-scheduled courses shown for a view in manual scheduling,
 * and works out how many sessions of each course are still to be placed. GetCourses queries
 * unscheduled courses by view level, stamping merged admin class ids found by IsMergeCourse2 and
 * pulling in whole groups of non-admin courses. FilterInvalidSubsectionCourse and
 * ChosenCoursesByWeektype drop courses whose subsection setup is unfinished, or whose week parity
 * doesn't fit the current week. The GetRemaining and GetRecycleRemaining overloads take the
 * courses already placed in a week, as a DataTable or a list, and rewrite each candidate's
 * CourseCount in place: general courses are matched by ClassId, electives by GroupNo, and tech
 * courses by GroupNo plus GroupingName. Condition data is read from shared state
 * (PkConditionService.Instance, CommonConst.TermId, CommonDataHelper.LittleGroups) rather than
 * passed in.
 */
using System; 
using System.Collections.Generic; 
using System.Data; 
using System.Linq; 
using CommonHelper; 
using RenbeZo.Dao; 
using RenbeZo.Dao.DBModels;
using RenbeZo.Global;
using RenbeZo.IServices; 
using RenbeZo.Models; 
using RenbeZo.Models.Enums;

namespace RenbeZo.Services
{
    public partial class ManualScheduleService : IManualScheduleService
    {
        /// <summary>
        /// 过滤单双周课程，直接使用数据库查出的学期单双周内容
        /// </summary>
        /// <param name="currentWeek"></param>
        /// <param name="courses"></param>
        /// <returns></returns>
        private List<CourseInfo> ChosenCoursesByWeektype(int currentWeek, List<CourseInfo> courses)
        {
            // result is the same list object as courses, so the removals below change the caller's
            // list in place and the returned reference is the input list; a null input is returned
            // as null.
            List<CourseInfo> result = courses;
            List<CourseInfo> termchosing = courses;
            if (courses==null)
            {
                return result;
            }
            var termId = CommonConst.TermId;
            // The term's subsection week rows are loaded from the database; only their
            // SubSectionId and Week are read below.
            termchosing = daoServiceMiddleCourseGrid.QueryTermMainChosentypeNew(termId);
            for (int i = 0; i < result.Count; i++)
            {
                var courseInfo = result[i];
                // Only Week_Type 4 courses are filtered; every other course stays whatever the
                // week.
                if (courseInfo!=null&&courseInfo.Week_Type==4)
                {
                    var subsection = courseInfo.SubSectionId;
                    var model = termchosing.FirstOrDefault(c => c.SubSectionId == subsection);
                    if (model!=null)
                    {
                        // Parity check: with currentWeek 3 (odd), a subsection whose Week is 2
                        // gives 0 != 1 and the course is removed, while Week 5 keeps it. A course
                        // whose subsection has no row in the term list is kept.
                        if (model.Week % 2 != currentWeek % 2)
                        {
                            result.RemoveAt(i);
                            // Stepping back keeps the index on the element that moved into the
                            // removed slot, so no course is skipped.
                            i--;
                        }
                    }

                }
            }
            termchosing.Clear();
            return result;
        }

        /// <summary>
        /// Keeps only courses whose subsection in the condition list has finished setup and is
        /// open, and removes every member of a group when any member's subsection is still being
        /// set up. The result is always a new list; when the condition list is null or empty it
        /// comes back empty, so every input course is dropped.
        /// </summary>
        private List<CourseInfo> FilterInvalidSubsectionCourse(List<CourseInfo> listAll)
        {
            var result = new List<CourseInfo>();

            var termId = CommonConst.TermId;

            List<PkSubsection> pkSubsections = PkConditionService.Instance.PkSubsection;
            if (pkSubsections == null || pkSubsections.Count == 0)
                return result;

            var listNotInSubsection = new List<CourseInfo>();
            if (listAll != null)
            {
                foreach (CourseInfo cinf in listAll)
                {
                    if (cinf == null) continue;
                    var sId = cinf.SubSectionId;
                    if (string.IsNullOrEmpty(sId)) continue;
                    var pkss = pkSubsections.FirstOrDefault(s => s.ID == sId);
                    // Courses with no SubSectionId, or with a subsection absent from the condition
                    // list, never reach the result.
                    if (pkss == null) continue;
                    // A subsection with IS_SETTING_OVER "1" but IS_CLOSE other than "0" matches
                    // neither branch, so its course is skipped without being marked.
                    if (pkss != null
                        && pkss.IS_SETTING_OVER == "1"
                        && pkss.IS_CLOSE == "0"
                        )
                    {
                        result.Add(cinf);
                    }
                    else if (pkss.IS_SETTING_OVER == "0")
                    {
                        // Setup not finished: a course without GroupNo is marked alone; otherwise
                        // every course in listAll sharing its GroupNo is marked, including ones
                        // already added to result above or still to come in the loop.
                        var groupNo = cinf.GroupNo;
                        if (string.IsNullOrEmpty(groupNo))
                        {
                            listNotInSubsection.Add(cinf);
                        }
                        else
                        {
                            var list = listAll.Where(c => c.GroupNo == groupNo).ToList();
                            listNotInSubsection.AddRange(list);
                        }
                    }
                }

                #region 用于交换算法的分段时间设置列表清理

                // idx--, idx++ cancel out, so idx stays 0: each pass takes the first marked
                // course, removes its first occurrence from result and drops it from the marked
                // list, until the marked list is empty. Removing a course that is not in result
                // does nothing, so a group member marked twice causes no extra removal unless
                // result holds it twice.
                for (int idx = 0; idx < listNotInSubsection.Count; idx--, idx++)
                {
                    var itemNotIn = listNotInSubsection[idx];
                    result.Remove(itemNotIn);
                    listNotInSubsection.RemoveAt(idx);
                    Log.SaveAs(GetType(), $"#374#分段未设置完毕，被移除的数据：teachClass={itemNotIn.TeachClassId}, groupNo={itemNotIn.GroupNo}");
                }

                #endregion
            }
            return result;
        }

        /// <summary>
        /// Returns true when the course's TeachClassId has rows in the teaching-class/admin-class
        /// middle list, filling listIds with their COURSE_PLAN_TEACHING_ADMIN_CLASS_ID values; with
        /// no rows it returns false and listIds is empty. The one-row and many-row branches yield
        /// the same list, and each Count() call re-runs the filter.
        /// </summary>
        private bool IsMergeCourse2(CourseInfo cinf, out List<string> listIds)
        {
            listIds = new List<string>();
            List<PkTeachingAdminClassMiddle> list = PkConditionService.Instance.PkClassMiddle;
            var item = list.Where(c => c.PK_TEACH_CLASS_ID == cinf.TeachClassId);
            if (item == null || item.Count() < 1)
                return false;
            if (item.Count() == 1)
            {
                listIds.Add(item.FirstOrDefault().COURSE_PLAN_TEACHING_ADMIN_CLASS_ID);
            }
            else if (item.Count() > 1)
            {
                listIds = item.Select(c => c.COURSE_PLAN_TEACHING_ADMIN_CLASS_ID).ToList();
            }
            return true;
        }

        /// <summary>
        /// 得到所有未排课的选中周的课程
        /// </summary>
        /// <param name="viewLevel"></param>
        /// <param name="termId"></param>
        /// <param name="week"></param>
        /// <param name="objectId"></param>
        /// <returns></returns>
        private List<CourseInfo> GetCourses(ViewLevelEnum viewLevel, string termId
            , int week, string objectId)
        {
            var result = new List<CourseInfo>();
            
            // The major view takes the DAO's list as it is and only stamps merged admin class ids;
            // every other view filters the teaching-class query by objectId below.
            if (viewLevel == ViewLevelEnum.专业)
            {
                result = SubsectionDao.SearchNotScheduleCourse2(termId
                    , week, objectId).ToList();
                if (result != null)
                {
                    foreach (var item in result)
                    {
                        var pkListIds = new List<string>();
                        var checkMerge = IsMergeCourse2(item, out pkListIds);
                        if (checkMerge == true)
                        {
                            // A merged course gets all its admin class ids joined with commas,
                            // e.g. rows for classes C1 and C2 give "C1,C2".
                            item.AdminClassId = string.Join(",", pkListIds);
                        }
                        pkListIds.Clear();
                    }

                }
            }
            else
            {
                var coursesFromTC = SubsectionDao.SearchNotScheduleCourseFromTC(termId, week, objectId)
                    .ToList();

                var generalGroupNos = new List<string>();
                foreach (var item in coursesFromTC)
                {
                    // Admin-type teaching classes are added one by one when they match objectId;
                    // other types only record their GroupNo, and their whole group is pulled in
                    // after the loop.
                    if (item.TeachClassType == TeachClassTypeEnum.行政)
                    {
                        var adminResult = false;
                        // The stored id strings are split, so only a whole id matches.
                        if (viewLevel == ViewLevelEnum.教室 && CommonHelper.DataHelper.SpliteData(item.ClassRoomIds).Contains(objectId))
                        {
                            result.Add(item);
                            adminResult = true;
                        }
                        else if (viewLevel == ViewLevelEnum.教师
                            && CommonHelper.DataHelper.TeacherSpliteData(item.MajorTeacherIds, item.AdjuvantTeacherIds).Contains(objectId))
                        {
                            result.Add(item);
                            adminResult = true;
                        }
                        else if (viewLevel == ViewLevelEnum.班级 && item.AdminClassIds.Contains(objectId))
                        {
                            result.Add(item);
                            adminResult = true;
                        }
                        else if (viewLevel == ViewLevelEnum.课程 && item.TeachClassIds.Contains(objectId))
                        {
                            result.Add(item);
                            adminResult = true;
                        }
                        // 行政处理班级合班信息
                        if (adminResult)
                        {
                            List<string> pkListIds = new List<string>();
                            var checkMerge = IsMergeCourse2(item, out pkListIds);
                            if (checkMerge == true)
                            {
                                item.AdminClassId = string.Join(",", pkListIds);
                            }
                        }
                    }
                    else
                    {
                        // Same matching rules per view level as the admin branch, but only the
                        // group number is kept.
                        if (viewLevel == ViewLevelEnum.教室 && CommonHelper.DataHelper.SpliteData(item.ClassRoomIds).Contains(objectId))
                        {
                            generalGroupNos.Add(item.GroupNo);
                        }
                        else if (viewLevel == ViewLevelEnum.教师
                            && CommonHelper.DataHelper.TeacherSpliteData(item.MajorTeacherIds, item.AdjuvantTeacherIds).Contains(objectId))
                        {
                            generalGroupNos.Add(item.GroupNo);
                        }
                        else if (viewLevel == ViewLevelEnum.班级 && item.AdminClassIds.Contains(objectId))
                        {
                            generalGroupNos.Add(item.GroupNo);
                        }
                        else if (viewLevel == ViewLevelEnum.课程 && item.TeachClassIds.Contains(objectId))
                        {
                            generalGroupNos.Add(item.GroupNo);
                        }
                    }
                }
                // Each group number is kept once; Distinct on the course list relies on
                // CourseInfo's equality.
                generalGroupNos = generalGroupNos.Distinct().ToList();
                coursesFromTC =  coursesFromTC.Distinct().ToList();
                foreach (CourseInfo courseInfo in coursesFromTC)
                {
                    string adminClassId = courseInfo.AdminClassId;
                    // Every course whose GroupNo was recorded is added, admin-type ones included,
                    // so one matching member brings in its whole group: if only member X of group
                    // G uses room R, both X and Y of G are added for R.
                    if (generalGroupNos.Contains(courseInfo.GroupNo))
                    {
                        result.Add(courseInfo);
                    }
                }
                // Only the non-major branch passes its result through GetArrangedAllKindsGeneral.
                result = GetArrangedAllKindsGeneral(result);
            }

            return result;
        }

        /// <summary>
        /// Rewrites five multi-value fields of the course in place: each is split with SpliteData,
        /// deduplicated with Distinct (first-seen order kept) and rejoined with ConcatList, so ids
        /// A, B, A become A, B. The same object is returned, and null comes back as null.
        /// </summary>
        private CourseInfo GetUniquePropertyIds(CourseInfo ciItem)
        {
            List<string> containIds = null;
            List<string> containName = null;
            if (ciItem != null)
            {
                containIds = CommonHelper.DataHelper.SpliteData(ciItem.AdminClassId).Distinct().ToList();
                containName = CommonHelper.DataHelper.SpliteData(ciItem.AdminClassName).Distinct().ToList();
                if (containIds != null)
                {
                    ciItem.AdminClassId = ServiceMiddleCourseGridDao.ConcatList(containIds);
                }
                if (containName != null)
                {
                    ciItem.AdminClassName = ServiceMiddleCourseGridDao.ConcatList(containName);
                }

                containIds = null;
                containIds = CommonHelper.DataHelper.SpliteData(ciItem.MajorTeacherIds).Distinct().ToList();
                if (containIds != null)
                {
                    ciItem.MajorTeacherIds = ServiceMiddleCourseGridDao.ConcatList(containIds);
                }
                containIds = null;
                containIds = CommonHelper.DataHelper.SpliteData(ciItem.AdjuvantTeacherIds).Distinct().ToList();
                if (containIds != null)
                {
                    ciItem.AdjuvantTeacherIds = ServiceMiddleCourseGridDao.ConcatList(containIds);
                }
                containIds = null;
                containIds = CommonHelper.DataHelper.SpliteData(ciItem.ClassRoomIds).Distinct().ToList();
                if (containIds != null)
                {
                    ciItem.ClassRoomIds = ServiceMiddleCourseGridDao.ConcatList(containIds);
                }
            }

            return ciItem;
        }
        
        /// <summary>
        /// Lowers each general course's CourseCount by the number of week rows whose ClassId column
        /// equals the course's ClassId; rows with a DBNull ClassId never match. Example:
        /// CourseCount 4 with 3 matching rows becomes 1. With a null table every count is left as
        /// it was.
        /// </summary>
        private void GetRemainingGeneralCourse(DataTable dtWeekCourse
            , ViewLevelEnum view, string termId, string weeklyId, string objectId
            , List<CourseInfo> generalCourses)
        {
            if (generalCourses == null) return;

            if (dtWeekCourse != null)
            {
                foreach (CourseInfo ci in generalCourses)
                {
                    if (ci != null)
                    {
                        // teachTaskId holds the course's current CourseCount, so calling this
                        // twice on the same courses subtracts the placed rows twice.
                        var teachTaskId = ci.CourseCount;
                        var useCount = dtWeekCourse.Rows.Cast<DataRow>()
                            .Where(rItem => rItem != null
                            && rItem["ClassId"] != DBNull.Value && rItem["ClassId"].ToString() == ci.ClassId)
                            .Count();
                        ci.CourseCount = teachTaskId - useCount;
                    }
                }
            }
        }

        /// <summary>
        /// 计算通识课可用数量
        /// </summary>
        /// <param name="dtWeekCourse"></param>
        /// <param name="view"></param>
        /// <param name="termId"></param>
        /// <param name="weeklyId"></param>
        /// <param name="objectId"></param>
        /// <param name="generalCourses"></param>
        private void GetRemainingGeneralCourse(List<CourseInfo> dtWeekCourse
            , ViewLevelEnum view, string termId, string weeklyId, string objectId
            , List<CourseInfo> generalCourses, bool IsGetScheduled = false)
        {
            if (generalCourses == null) return;

            if (dtWeekCourse != null)
            {
                foreach (CourseInfo ci in generalCourses)
                {
                    if (ci != null)
                    {
                        var teachTaskId = ci.CourseCount;
                        // A placed row counts only when its ClassId is non-empty, equals the
                        // course's ClassId and isAdjust is not 1, so adjusted placements do not
                        // use up the course.
                        var useCount = dtWeekCourse
                            .Where(rItem => rItem != null
                            && !string.IsNullOrEmpty(rItem.ClassId) && rItem.ClassId == ci.ClassId
                            && rItem.isAdjust != 1
                            ).Count();
                        // By default CourseCount becomes the remaining count (total minus used);
                        // with IsGetScheduled it is overwritten with the used count. Example:
                        // total 4 and 3 counted rows give 1, or 3 when IsGetScheduled is true.
                        if (!IsGetScheduled)
                        {
                            ci.CourseCount = teachTaskId - useCount;
                        }
                        else
                        {
                            ci.CourseCount = useCount;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Elective courses are counted by group: every row whose GroupNo column text equals the
        /// course's GroupNo counts, and that total is divided by the number of entries in the
        /// course's CouserInfos before being subtracted.
        /// </summary>
        private void GetRemainingElectiveCourse(DataTable dtWeekCourse
            , ViewLevelEnum view, string termId, string weeklyId, string objectId
            , CourseInfo[] electiveCourses)
        {
            if (electiveCourses != null && electiveCourses.Length > 0)
            {
                DataTable dtElective = dtWeekCourse;
                if (dtElective != null)
                {
                    foreach (CourseInfo ci in electiveCourses)
                    {
                        if (ci != null)
                        {
                            string itemGroupNo = ci.GroupNo;
                            var teachTaskId = ci.CourseCount;
                            int anchorCount = ci.CouserInfos.Count;
                            int i = dtElective.Rows.Cast<DataRow>()
                                .Where(rItem => rItem != null
                                && rItem["GroupNo"].ToString() == itemGroupNo).Count();
                            // Integer division: 7 rows with 3 CouserInfos entries count as 2 used
                            // sessions, so CourseCount 5 becomes 3. CouserInfos must be non-null
                            // and non-empty, since a zero count makes the division throw
                            // DivideByZeroException.
                            int j = i / anchorCount;
                            ci.CourseCount = teachTaskId - j;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// List form of the elective count: rows need a non-empty GroupNo equal to the course's,
        /// isAdjust is not checked, and a null week list leaves every course untouched.
        /// </summary>
        private void GetRemainingElectiveCourse(List<CourseInfo> dtWeekCourse
            , ViewLevelEnum view, string termId, string weeklyId, string objectId
            , CourseInfo[] electiveCourses, bool IsGetScheduled = false)
        {
            if (electiveCourses != null && electiveCourses.Length > 0 && dtWeekCourse != null)
            {
                foreach (CourseInfo ci in electiveCourses)
                {
                    if (ci != null)
                    {
                        string itemGroupNo = ci.GroupNo;
                        var teachTaskId = ci.CourseCount;
                        int anchorCount = ci.CouserInfos.Count;
                        int useCount = dtWeekCourse.Where(rItem => rItem != null
                            && !string.IsNullOrEmpty(rItem.GroupNo) && rItem.GroupNo == itemGroupNo
                            ).Count();
                        int usedCount = useCount / anchorCount;
                        // IsGetScheduled switches the stored value from remaining to used; e.g. 6
                        // rows over 2 entries give 3 used, so a total of 5 becomes 2, or 3 when
                        // IsGetScheduled is true.
                        if (!IsGetScheduled)
                        {
                            ci.CourseCount = teachTaskId - usedCount;
                        }
                        else
                        {
                            ci.CourseCount = usedCount;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tech courses are counted by the pair GroupNo plus GroupingName. The week table is
        /// converted to CourseInfo entities, run through GetArrangedAllKindsGeneral, stripped of
        /// rows without GroupingName and sorted so rows sharing the pair sit together before
        /// GroupEntityRows builds the groups.
        /// </summary>
        private void GetRecycleRemainingTechCourse(DataTable dtWeekCourse
            , ViewLevelEnum view, string termId, string weeklyId, string objectId
            , CourseInfo[] techCourses)
        {
            if (techCourses != null && techCourses.Length > 0)
            {
                DataTable dtTech = dtWeekCourse;
                List<CourseInfo> courses = new List<CourseInfo>();
                if (dtTech != null)
                {
                    courses = SQLiteDBHelper.Instance.TableToEntity<CourseInfo>(dtTech);
                }
                courses = GetArrangedAllKindsGeneral(courses);
                courses = courses.Where(c => !string.IsNullOrEmpty(c.GroupingName)).ToList();
                courses = courses.OrderBy(c => c.GroupNo).ThenBy(c => c.GroupingName).ToList();

                var groupFields = new string[] { "GroupNo", "GroupingName" };
                Dictionary<int, List<CourseInfo>> dict = CommonHelper.DataHelper.GroupEntityRows(courses, groupFields);
                if (dict != null)
                {
                    foreach (CourseInfo ci in techCourses)
                    {
                        if (ci != null)
                        {
                            var itemGroupNo = ci.GroupNo;
                            var itemGroupName = ci.GroupingName;
                            var teachTaskId = ci.CourseCount;
                            int anchorCount = ci.CouserInfos.Count;
                            // Only the first row of each group is compared. When no group matches,
                            // FirstOrDefault yields a default KeyValuePair whose Value is null, so
                            // the null check below leaves CourseCount unchanged.
                            var usedPair = dict.Cast<KeyValuePair<int, List<CourseInfo>>>()
                                .Where(pairItem => pairItem.Value != null && pairItem.Value.Count > 0
                                && pairItem.Value[0].GroupNo == itemGroupNo && pairItem.Value[0].GroupingName == itemGroupName
                                ).FirstOrDefault();
                            var hasUsedCourses = usedPair.Value;
                            if (hasUsedCourses != null)
                            {
                                var GetAnchorCountCourses = hasUsedCourses.Count;
                                // Example: a group of 4 rows for a course with 2 CouserInfos
                                // entries counts as 2 used sessions, so CourseCount 6 becomes 4.
                                // An empty CouserInfos makes the division throw
                                // DivideByZeroException.
                                int usedCount = GetAnchorCountCourses / anchorCount;
                                ci.CourseCount = teachTaskId - usedCount;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same pairing and division as the DataTable overload, working on the list directly (a
        /// null list becomes empty); IsGetScheduled stores the used count instead of the remaining
        /// one. Rows with isAdjust 1 are counted here, unlike the general-course list overload.
        /// </summary>
        private void GetRecycleRemainingTechCourse(List<CourseInfo> dtWeekCourse
            , ViewLevelEnum view, string termId, string weeklyId, string objectId
            , CourseInfo[] techCourses, bool IsGetScheduled = false)
        {
            if (techCourses != null && techCourses.Length > 0)
            {
                List<CourseInfo> dtTech = new List<CourseInfo>();
                if (dtWeekCourse != null)
                {
                    dtTech = dtWeekCourse;
                }
                dtTech = GetArrangedAllKindsGeneral(dtTech);
                dtTech = dtTech.Where(c => !string.IsNullOrEmpty(c.GroupingName)).ToList();
                dtTech = dtTech.OrderBy(c => c.GroupNo).ThenBy(c => c.GroupingName).ToList();

                var groupFields = new string[] { "GroupNo", "GroupingName" };
                Dictionary<int, List<CourseInfo>> dict = CommonHelper.DataHelper.GroupEntityRows(dtTech, groupFields);
                if (dict != null)
                {
                    foreach (CourseInfo ci in techCourses)
                    {
                        if (ci != null)
                        {
                            var itemGroupNo = ci.GroupNo;
                            var itemGroupName = ci.GroupingName;
                            var teachTaskId = ci.CourseCount;
                            int anchorCount = ci.CouserInfos.Count;
                            var usedPair = dict.Cast<KeyValuePair<int, List<CourseInfo>>>()
                                .Where(pairItem => pairItem.Value != null && pairItem.Value.Count > 0
                                && pairItem.Value[0].GroupNo == itemGroupNo && pairItem.Value[0].GroupingName == itemGroupName
                                ).FirstOrDefault();
                            var hasUsedCourses = usedPair.Value;
                            if (hasUsedCourses != null)
                            {
                                var GetAnchorCountCourses = hasUsedCourses.Count;
                                int usedCount = GetAnchorCountCourses / anchorCount;
                                if (!IsGetScheduled)
                                {
                                    ci.CourseCount = teachTaskId - usedCount;
                                }
                                else
                                {
                                    ci.CourseCount = usedCount;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gives every multi-course group (by GroupNo) a shared GroupingName and a per-course
        /// GroupId taken from CommonDataHelper.LittleGroups. Sorting builds a new local list, so
        /// the caller's list keeps its order, but the CourseInfo objects it holds are changed.
        /// </summary>
        public void ResetTechLittleGroupId2(List<CourseInfo> courses)
        {
            List<string> orderFields = new List<string> { "GroupNo" };
            courses = courses.OrderBy(c => c.GroupNo).ToList();
            Dictionary<int, List<CourseInfo>> dict
                = CommonHelper.DataHelper.GroupEntityRows(courses, orderFields.ToArray());
            if (dict == null) return;
            // The dictionary is read with keys 0 to Count-1, so this relies on GroupEntityRows
            // numbering groups from 0 without gaps; a missing key throws KeyNotFoundException.
            for (int idx = 0; idx < dict.Count; idx++)
            {
                List<CourseInfo> courseList = dict[idx];
                // Groups holding a single course are left untouched.
                if (courseList != null && courseList.Count > 1)
                {
                    CourseInfo ci = courseList.FirstOrDefault();
                    var groupName = "";
                    for (int i = 0; i < courseList.Count; i++)
                    {
                        var cItem = courseList[i];
                        if (i == 0)
                        {
                            // The first course's little group name becomes the GroupingName for
                            // every member of the group.
                            groupName = cItem.TeachLittleGroupName;
                        }
                        if (CommonDataHelper.LittleGroups != null)
                        {
                            // The lookup pairs the group's GroupNo (taken from the first course,
                            // the same for all members) with this course's own little group name.
                            // Example: members named A and B in group G each get the ID of their
                            // own little group, and both get GroupingName A. A course with no
                            // matching entry keeps its old GroupId and GroupingName.
                            var tlg
                                = CommonDataHelper.LittleGroups.FirstOrDefault(n => n.PK_TEACH_GROUP_ID == ci.GroupNo && n.GROUP_NAME == cItem.TeachLittleGroupName);
                            if (tlg != null)
                            {
                                cItem.GroupId = tlg.ID;
                                cItem.GroupingName = groupName;
                            }
                        }
                        else
                        {
                            // With LittleGroups null nothing is assigned, and a log line is
                            // written once for each course in every multi-course group.
                            Log.SaveAs(GetType(), "方法异常：ResetTechLittleGroupId2");
                        }
                    }
                }
            }
        }
    }
}
