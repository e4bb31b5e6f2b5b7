/*
 * Converts scheduling data between shapes. It copies CourseInfo rows into ScheduleResult records
 * for conflict checking. Rows that share a GroupNo are merged into one record whose id strings and
 * course lists cover the whole group. Conflict answers are grouped into one ReasonInfo per
 * weekday, section and time type. The file also maps view levels to tree item types and filters
 * TreeItem trees lazily, keeping parents only when a descendant matches.
 * ConvertOneCourseToScheduleForConflict is the path that chains conversion and merging.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Models.View;
using CommonHelper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using RenbeZo.Models.System;
using RenbeZo.Dao;

namespace RenbeZo.Services
{
    /// <summary>
    /// 处理数据类型的帮助类
    /// </summary>
    public static class DataTypeConvertHelper
    {
        /// <summary>
        /// 转换成轻履历服务返回来的安排数据
        /// </summary>
        /// <param name="lists"></param>
        /// <returns></returns>
        public static List<ScheduleResult> ConvertToScheduleResult(List<CourseInfo> lists)
        {
            List<ScheduleResult> results = new List<ScheduleResult>();
            if (lists == null || lists.Count == 0)
                return results;
            foreach (CourseInfo cItem in lists)
            {
                ScheduleResult result = ConvertToScheduleResult(cItem);
                results.Add(result);
            }

            return results;
        }

        /// <summary>
        /// 转换单个安排的数据
        /// </summary>
        /// <param name="cItem"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static ScheduleResult ConvertToScheduleResult(CourseInfo cItem, CourseInfo parent = null)
        {
            ScheduleResult result = null;
            if (cItem == null)
            {
                return result;
            }
            result = new ScheduleResult();
            #region 数据赋值
            // Field-by-field copy: null admin class and classroom id strings become "", while
            // teacher id strings are copied as they are. The parent argument is not read.
            result.id = cItem.ScheduleResultId;
            result.week = cItem.Week;
            result.day = cItem.WeekDay;
            result.knob = cItem.Section;
            // The time type is kept twice, as an int for the wire fields and as the enum.
            result.timeType = (int)cItem.TimeType;
            result.TimeType = cItem.TimeType;
            result.subsectionId = cItem.SubSectionId;
            result.teachclassId = cItem.ClassId;
            result.adminClassIdStr = cItem.AdminClassId==null?"":cItem.AdminClassId;
            result.majorTeaIdStr = cItem.MajorTeacherIds;
            result.adjuvantTeaIdStr =cItem.AdjuvantTeacherIds;
            result.classRoomIdStr = cItem.ClassRoomIds == null ? "" : cItem.ClassRoomIds;
            result.orgNo = cItem.OrgNo;
            result.lockType = cItem.LockType;
            result.userId = cItem.ScheduleUserId;
            //方便冲突检查
            result.CourseId = cItem.CourseId;
            result.TeachClassName = cItem.TeachingClassName;
            result.CourseName = cItem.CourseName;
            result.AdminClassName = cItem.AdminClassName;
            result.ClassroomName = cItem.ClassRoomName;
            result.TeacherName = cItem.TeacherName;
            result.GroupNo = cItem.GroupNo;
            result.isAdjust = cItem.isAdjust;
            // A one-element course list lets MergeGroupArrangesForConflict concatenate the courses
            // of every row in a group.
            result.CourseInfos = new List<CourseInfo>() { cItem };
            result.courseType = cItem.ELECTIVE_TYPE;
            #endregion
            return result;
        }

        /// <summary>
        /// 在冲突检测中，针对某列特殊数据转换（主要是公选课）
        /// </summary>
        /// <param name="cItem"></param>
        /// <returns></returns>
        public static ScheduleResult ConvertOneCourseToScheduleForConflict(CourseInfo cItem)
        {
            ScheduleResult result = null;
            if (cItem == null)
            {
                return result;
            }
            List<CourseInfo> sndCourses = cItem.CouserInfos;//下层课程数据
            // With zero or one sub-course, the parent is converted itself, not its single child.
            // With two or more, each child is converted, the rows are merged by GroupNo, and the
            // first merged row is returned.
            if (sndCourses == null || sndCourses.Count == 0 || sndCourses.Count == 1)
            {
                result = ConvertToScheduleResult(cItem);
            }
            else
            {
                List<ScheduleResult> rows = new List<ScheduleResult>();
                foreach (CourseInfo sndCourse in sndCourses)
                {
                    result = ConvertToScheduleResult(sndCourse);
                    if (result != null)
                    {
                        rows.Add(result);
                    }
                }

                // Ungrouped rows come first in the merged list. For example, children with GroupNo
                // "1", "1", "" return the ungrouped third child rather than the merged group 1.
                List<ScheduleResult> group = MergeGroupArrangesForConflict(rows);
                if (group != null)
                {
                    // If no child converts, the merged list is empty and null is returned.
                    result = group.FirstOrDefault();
                }
            }


            return result;
        }

        /// <summary>
        /// 转换冲突检测回来的数据
        /// </summary>
        /// <param name="conflicts"></param>
        /// <returns></returns>
        public static List<ReasonInfo> ConvertToReasonInfos(List<ConflictInfo> conflicts)
        {
            List<ReasonInfo> reasonInfos = new List<ReasonInfo>();
            foreach (ConflictInfo cItem in conflicts)
            {
                if (cItem == null)
                    continue;
                // The first NotLeisure conflict ends the loop. Reasons built before it stay in the
                // list, and all later conflicts are dropped.
                if (cItem.ConflictType == Enum_ConflictType.NotLeisure)
                {
                    ReasonInfo reason = new ReasonInfo();
                    reason.IsForbidByKnob = false;
                    reason.Confilicts = new List<ConflictInfo>() { cItem };
                    reason.Week = cItem.ConflictOne.week;
                    reason.Reasons = new List<string>() { cItem.ConflicReason };
                    reasonInfos.Add(reason);
                    break;//此时数据非常少，只有positions和冲突原因，所以后台直接返回
                }
                else
                {
                    try
                    {
                        // Each coordinate is taken from ConflictOne unless it is 0, and then from
                        // ConflictOther, chosen independently. For example, One(day 0, knob 3) and
                        // Other(day 2, knob 5) give day 2, knob 3.
                        int weekDay = cItem.ConflictOne.day == 0 ? cItem.ConflictOther.day : cItem.ConflictOne.day;
                        int knob = cItem.ConflictOne.knob == 0 ? cItem.ConflictOther.knob : cItem.ConflictOne.knob;
                        int timeType = cItem.ConflictOne.timeType == 0 ? cItem.ConflictOther.timeType : cItem.ConflictOne.timeType;
                        string reason = cItem.ConflicReason;
                        // Conflicts in the same cell share one ReasonInfo. Their reason texts are
                        // all appended, duplicates included, and their object ids accumulate.
                        ReasonInfo rsInfo = reasonInfos.Where(c => c.WeekDay == weekDay && c.Knob == knob && (int)c.TimeType == timeType).FirstOrDefault();
                        if (rsInfo == null)
                        {
                            rsInfo = new ReasonInfo() { WeekDay = weekDay, Knob = knob, TimeType =(TimeTypeEnum)timeType };
                            if (rsInfo.Reasons == null)
                            {
                                rsInfo.Reasons = new List<string>();
                            }
                            rsInfo.Confilicts = new List<ConflictInfo>();
                            reasonInfos.Add(rsInfo);
                            if (rsInfo.ObjectIds == null)
                            {
                                rsInfo.ObjectIds = new List<string>();
                            }
                        }
                        rsInfo.Reasons.Add(reason);
                        if (cItem.ObjectIds != null)
                        {
                            rsInfo.ObjectIds.AddRange(cItem.ObjectIds);
                        }
                        rsInfo.Confilicts.Add(cItem);
                    }
                    catch (Exception)
                    {

                    }

                }

            }
            return reasonInfos;
        }

        /// <summary>
        /// 为冲突而重新合并数据
        /// </summary>
        /// <param name="results"></param>
        /// <returns></returns>
        public static List<ScheduleResult> MergeGroupArrangesForConflict(List<ScheduleResult> results)
        {
            List<ScheduleResult> mergeResults = new List<ScheduleResult>();
            if (results == null || results.Count == 0)
            {
                return mergeResults;
            }
            //判断有多少个组数据
            List<string> ids = new List<string>();
            foreach (var item in results)
            {
                string groupId = item.GroupNo;
                if (!string.IsNullOrEmpty(groupId) && !ids.Contains(groupId))
                {
                    ids.Add(groupId);
                }
            }
            //首先，将不是分组安排的数据，全部放在一边
            List<ScheduleResult> withoutGroupInfoArrs = results.Where(i => string.IsNullOrEmpty(i.GroupNo)).ToList();
            if (withoutGroupInfoArrs != null)
            {
                mergeResults.AddRange(withoutGroupInfoArrs);
            }
            //再将groupId进行分组查询
            results = results.Where(i => !string.IsNullOrEmpty(i.GroupNo)).OrderBy(i => i.GroupNo).ToList();
            string[] splitConditions = new string[] { "GroupNo" };
            results = (from c in results orderby c.GroupNo select c).ToList();
            // Rows are grouped by the property named "GroupNo". Only the dictionary's row lists
            // are used.
            var dic = DataHelper.GroupEntityRows<ScheduleResult>(results, splitConditions);
            if (dic != null && dic.Count > 0)
            {
                foreach (KeyValuePair<int, List<ScheduleResult>> item in dic)
                {
                    //item.Key为每组的组数
                    List<ScheduleResult> group = item.Value;
                    if (group != null && group.Count >= 1)
                    {
                        ScheduleResult courseMaybeAssignsBackMsg = new ScheduleResult();
                        List<string> adminClassIdStrs = new List<string>();
                        List<string> majorTeachers = new List<string>();
                        List<string> adjuvatnTeachers = new List<string>();
                        List<string> classRoomIdStr = new List<string>();
                        List<CourseInfo> courses = new List<CourseInfo>();
                        for (int i = 0; i < group.Count; i++)
                        {
                            ScheduleResult cItem = group[i];//获取每一行数据
                            if (i == 0)
                            {
                                // The group's first row object is reused as the merged row. Its id
                                // strings and CourseInfos are overwritten below, so the caller's
                                // input object is changed.
                                courseMaybeAssignsBackMsg = cItem;//将第一行数据认定为基本数据
                            }
                            //收集了所有的班级、教师、上课教室
                            adminClassIdStrs.Add(cItem.adminClassIdStr);
                            majorTeachers.Add(cItem.majorTeaIdStr);
                            adjuvatnTeachers.Add(cItem.adjuvantTeaIdStr);
                            classRoomIdStr.Add(cItem.classRoomIdStr);
                            // Each row's CourseInfos is appended, so the merged row carries every
                            // course of the group in row order.
                            courses.AddRange(cItem.CourseInfos);
                        }
                        // Each kind of id string is combined across the group's rows by
                        // DataHelper.ConcatListData, giving one value per field for the merged
                        // row.
                        string adminClassIds = DataHelper.ConcatListData(adminClassIdStrs);//班表Id串联
                        string majorTeaIds = DataHelper.ConcatListData(majorTeachers);//教师Id串联
                        string adjuvantTeaIds = DataHelper.ConcatListData(adjuvatnTeachers);//辅导老师Id串联
                        string classRoomIds = DataHelper.ConcatListData(classRoomIdStr);//教室id串联
                        //追加id到实体类中去
                        courseMaybeAssignsBackMsg.adminClassIdStr = adminClassIds;
                        courseMaybeAssignsBackMsg.majorTeaIdStr = majorTeaIds;
                        courseMaybeAssignsBackMsg.adjuvantTeaIdStr = adjuvantTeaIds;
                        courseMaybeAssignsBackMsg.classRoomIdStr = classRoomIds;
                        //追加课程信息
                        courseMaybeAssignsBackMsg.CourseInfos = courses;
                        mergeResults.Add(courseMaybeAssignsBackMsg);

                    }
                }
            }
            return mergeResults;
        }
        /// <summary>
        /// 此方法用于将视图项转化为视图类型
        /// </summary>
        /// <param name="enumDimension"></param>
        /// <returns></returns>
        public static TreeItemType ConvertViewEnumToTreeItemEnum(ViewLevelEnum enumDimension)
        {
            // Any level not handled below maps to None.
            TreeItemType eDimension = TreeItemType.None;
            if (enumDimension == ViewLevelEnum.PlanLevel)
            {
                eDimension = TreeItemType.PlanLevel;
            }
            else if (enumDimension == ViewLevelEnum.CatalogLevel)
            {
                eDimension = TreeItemType.CatalogLevel;
            }
            else if (enumDimension == ViewLevelEnum.SyllabusLevel)
            {
                eDimension = TreeItemType.SyllabusLevel;
            }
            else if (enumDimension == ViewLevelEnum.TeachClassLevel)
            {
                eDimension = TreeItemType.TeachClassLevel;
            }
            return eDimension;
        }

        /// <summary>
        /// 过滤字段
        /// </summary>
        /// <param name="sourse"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        internal static IEnumerable<TreeItem> FilterExtend(this IEnumerable<TreeItem> sourse, Func<TreeItem, bool> predicate)
        {
            // FilterExtend is not itself an iterator, so a null predicate throws at call time, not
            // when the result is first enumerated.
            if (predicate == null)
            {
                throw new Exception("predicate is null");
            }
            return GetFilterItem(sourse, predicate);
        }

        /// <summary>
        /// 返回筛选后的TreeItem
        /// </summary>
        /// <param name="source"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        private static IEnumerable<TreeItem> GetFilterItem(IEnumerable<TreeItem> source, Func<TreeItem, bool> predicate)
        {
            // A null or empty source yields nothing.
            if (source != null && source.Any())
            {
                foreach (TreeItem item in source)
                {
                    if (item.Children != null && item.Children.Count > 0)
                    {

                        IEnumerable<TreeItem> filterItems = GetFilterItem(item.Children, predicate);

                        if (!filterItems.Any())
                        {
                            continue;
                        }
                        TreeItem newItem = item.Clone();
                        // A fresh collection is given to the clone so it holds only the filtered
                        // children.
                        newItem.Children = new ObservableCollection<TreeItem>();
                        foreach (TreeItem finItem in filterItems)
                        {
                            newItem.Children.Add(finItem.Clone());
                        }

                        yield return newItem;
                        continue;
                    }

                    if (predicate(item))
                    {
                        yield return item.Clone();
                    }
                }
            }
        }
    }
}
