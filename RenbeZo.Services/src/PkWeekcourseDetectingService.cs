/*
 * Decides whether a course, or a classroom, is exempt from the conflict check for a given teaching
 * week because the same resources are already booked by a subsection taught in several weeks. The
 * first read of DictIgnoreIds builds, from ListSubsections and PkAdminTeachclassMiddle, a table
 * that maps each such subsection's classroom and admin-class ids to its week numbers. The public
 * check methods gather the course's ids and pass them to IsMainIgnoreWeek, which looks for any
 * overlap with a table entry for that week. ClearDictIgnoreIds drops the table so the next check
 * rebuilds it, and ListWeekCourseResIds exposes the ids that matched in the last completed check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonHelper;
using RenbeZo.Dao.DBModels;
using RenbeZo.Models;
using RenbeZo.Models.Enums;

namespace RenbeZo.Services
{
    /// <summary>
    /// 冲突检查中，忽略重复开课的数据检查
    /// </summary>
    public class PkWeekcourseDetectingService
    {
        private PkConditionService pcs = PkConditionService.Instance;
        /// <summary>
        /// Keys are List&lt;string&gt; objects compared by reference, so each subsection adds its
        /// own entry and the table is only ever scanned, never looked up by key.
        /// </summary>
        private Dictionary<List<string>, List<int>> dictIgnoreIds;

        public List<PkTeachingAdminClassMiddle> PkAdminTeachclassMiddle { get; set; }

        public List<PkSubsection> ListSubsections { get; set; }

        /// <summary>
        /// Built once on first read after ListSubsections is set, and cached until
        /// ClearDictIgnoreIds; PkAdminTeachclassMiddle must already be assigned by then, because
        /// the build filters it.
        /// </summary>
        private Dictionary<List<string>, List<int>> DictIgnoreIds
        {
            get
            {
                if (dictIgnoreIds == null && ListSubsections != null)
                {
                    dictIgnoreIds = GetIgnoreDimensionIds(ListSubsections);
                }

                return dictIgnoreIds;
            }
        }

        public PkWeekcourseDetectingService()
        {

        }
        private Dictionary<List<string>, List<int>> GetIgnoreDimensionIds(List<PkSubsection> listSubs)
        {
            Dictionary<List<string>, List<int>> ignoreIds = new Dictionary<List<string>, List<int>>();

            if (listSubs != null)
            {
                // Only subsections whose TEACH_WEEKS holds a comma (more than one week) can make
                // an exemption.
                listSubs = listSubs.Where(c => c.TEACH_WEEKS.Contains(",")).ToList();

                foreach (PkSubsection subsectionItem in listSubs)
                {
                    // 获取行政班
                    List<string> ignoreDimensionIds = new List<string>();
                    List<int> ignoreWeekIndexes = new List<int>();

                    List<PkTeachingAdminClassMiddle> listcourseplan = this.PkAdminTeachclassMiddle.Where(n => n.PK_TEACH_CLASS_ID.Equals(subsectionItem.PK_TEACH_CLASS_ID)).ToList();

                    // A subsection with no matching teaching-class rows adds no entry.
                    if (listcourseplan != null && listcourseplan.Count > 0)
                    {
                        string pc = subsectionItem.CLASS_ROOM_ID_STR;
                        List<string> listclassroomid = new List<string>();
                        if (!string.IsNullOrEmpty(pc))
                            listclassroomid.AddRange(DataHelper.SpliteData(pc));
                        ignoreDimensionIds.AddRange(listclassroomid);
                        List<string> listadmins = new List<string>();
                        // 需要查询教学计划获取清关哪些资源
                        List<string> lstadminid = listcourseplan.Select(c => { return c.COURSE_PLAN_TEACHING_ADMIN_CLASS_ID; }).ToList();
                        if (lstadminid != null)
                            listadmins.AddRange(lstadminid);

                        ignoreDimensionIds.AddRange(listadmins);

                        List<string> subWeeks = DataHelper.SpliteData(subsectionItem.TEACH_WEEKS);
                        if (subWeeks != null)
                        {
                            int week = 0;
                            foreach (string ss in subWeeks)
                            {
                                // TryParse leaves week at 0 when the text does not parse, so bad
                                // tokens and a literal 0 are both dropped; week 0 therefore never
                                // matches.
                                int.TryParse(ss, out week);
                                if (week != 0)
                                {
                                    ignoreWeekIndexes.Add(week);
                                }
                            }
                        }

                        // The key holds the classroom ids first, then the admin-class ids, e.g.
                        // ["R1","A1","A2"] with weeks [3,5].
                        ignoreIds.Add(ignoreDimensionIds, ignoreWeekIndexes);
                    }

                }
            }

            return ignoreIds;

        }


        public bool IsIgnoreWeekcourse(CourseInfo pCourseInfo, int weekIndex)
        {//班级资源班为行政班的课程开课（不是教学班）||  教学班为行政班的课程开课
            bool result = false;

            string adminClassId = "";
            string orgId = "";
            string adjClassId = "";
            string classroomId = "";

            if (pCourseInfo != null)
            {
                // For these two course types with several sub-courses, the ids of all sub-courses
                // are joined so any one of them can trigger the exemption.
                if ((pCourseInfo.TeachClassType == TeachClassTypeEnum.班级直属资源班课程 || pCourseInfo.TeachClassType == TeachClassTypeEnum.跨班走班课程))
                {
                    if (pCourseInfo.CouserInfos != null && pCourseInfo.CouserInfos.Count > 1)
                    {
                        foreach (CourseInfo item in pCourseInfo.CouserInfos)
                        {
                            adminClassId += string.Format(",{0}", item.AdminClassId);
                            classroomId += string.Format(",{0}", item.ClassRoomIds);
                        }
                        // Strips the leading comma left by the loop: admin ids A and B give
                        // ",A,B", then "A,B".
                        adminClassId = adminClassId.Remove(0, 1);
                        classroomId = classroomId.Remove(0, 1);
                    }
                    else
                    {
                        adminClassId = pCourseInfo.AdminClassId;
                        classroomId = pCourseInfo.ClassRoomIds;
                    }
                }
                else
                {
                    adminClassId = pCourseInfo.AdminClassId;
                    classroomId = pCourseInfo.ClassRoomIds;
                }

                // orgId and adjClassId stay empty here, so only admin-class and classroom ids are
                // compared.
                result = IsMainIgnoreWeek(adminClassId, orgId, adjClassId, classroomId, weekIndex);
            }


            return result;
        }

        public bool IsIgnoreWeekcourse(string classroomId, int weekIndex)
        {
            bool result = false;

            // An empty classroom id can never match, so it returns false without touching the
            // table.
            if (string.IsNullOrEmpty(classroomId))
            {
                return result;
            }

            result = IsMainIgnoreWeek("", "", "", classroomId, weekIndex);


            return result;


        }

        /// <summary>
        /// Removes every exempt course from the caller's list in place; the i-- keeps the next
        /// element from being skipped after RemoveAt shifts the list down.
        /// </summary>
        public void IsIgnoreWeekcourses(List<CourseInfo> courses, int weekIndex)
        {
            if (courses == null)
            {
                return;
            }

            for (int i = 0; i < courses.Count; i++)
            {
                CourseInfo item = courses[i];
                bool result = IsIgnoreWeekcourse(item, weekIndex);
                if (result)
                {
                    courses.RemoveAt(i);
                    i--;
                }
            }
        }


        /// <summary>
        /// Setting the field to null makes the next check rebuild the table from the current
        /// ListSubsections and PkAdminTeachclassMiddle.
        /// </summary>
        public void ClearDictIgnoreIds()
        {
            if (dictIgnoreIds != null)
            {
                dictIgnoreIds.Clear();
                dictIgnoreIds = null;
            }
            if (listWeekcourseResIds != null)
            {
                listWeekcourseResIds.Clear();
            }
        }

        private List<string> listWeekcourseResIds = new List<string>();
        public List<string> ListWeekCourseResIds
        {
            get
            {
                return listWeekcourseResIds;
            }
        }


        /// <summary>
        /// Returns true when at least one table entry whose weeks include weekIndex shares an id
        /// with the given ones.
        /// </summary>
        private bool IsMainIgnoreWeek(string adminId, string majorId, string adjId, string crId, int weekIndex)
        {
            bool result = false;
            if (string.IsNullOrEmpty(adminId)
                && string.IsNullOrEmpty(majorId)
                && string.IsNullOrEmpty(adjId)
                && string.IsNullOrEmpty(crId))
            {
                return false;
            }

            // Reading the property here triggers the lazy build on the first check.
            Dictionary<List<string>, List<int>> ignoreDimensionDict = DictIgnoreIds;
            if (ignoreDimensionDict == null || ignoreDimensionDict.Count == 0)
            {
                return false;
            }

            string finalIgnoreId = "";


            // Each id is prefixed with a comma so all four can be passed to DataHelper.SpliteData
            // as one string; empty ids still add their comma.
            finalIgnoreId = string.Format(",{0}", adminId);
            finalIgnoreId += string.Format(",{0}", majorId);
            finalIgnoreId += string.Format(",{0}", adjId);
            finalIgnoreId += string.Format(",{0}", crId);


            // Cleared only after the early returns above, which leave the previous contents in
            // place.
            listWeekcourseResIds.Clear();

            List<string> finalIgnoreIds = DataHelper.SpliteData(finalIgnoreId);
            if (finalIgnoreIds != null)
            {
                List<KeyValuePair<List<string>, List<int>>> ignoreItemDictList = ignoreDimensionDict.Where(c => c.Value != null && c.Value.Contains(weekIndex)).ToList();
                if (ignoreItemDictList != null)
                {
                    int sameCount = 0;
                    foreach (KeyValuePair<List<string>, List<int>> kv in ignoreItemDictList)
                    {
                        List<string> list = kv.Key;
                        if (list != null)
                        {
                            // Example: entry ["R1","A1"] with weeks [3,5], weekIndex 5 and crId
                            // "R1" give an intersection of "R1", count 1, so the result is true.
                            IEnumerable<string> intersectIds = list.Intersect(finalIgnoreIds);
                            if (intersectIds != null)
                            {
                                int count = intersectIds.Count();
                                sameCount += count;

                                // Intersect yields distinct ids within one entry, but the same id
                                // can still be added again from another entry.
                                this.listWeekcourseResIds.AddRange(intersectIds);
                            }
                        }
                    }
                    if (sameCount > 0)
                    {
                        result = true;
                    }
                }
            }
            return result;

        }
    }
}
