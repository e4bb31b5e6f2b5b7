/*
 * Turns flat lists of scheduled CourseInfo rows into display entries for a manual timetable. Rows
 * are sorted and then split into buckets by DataHelper.GroupEntityRows, using named property
 * columns: class and time cell, group number with week range, or group number with time cell. Each
 * bucket becomes one entry. That entry is a clone of a lone row, a first row carrying comma-joined
 * admin class ids and names, or a cloned header whose CouserInfos holds clones of every row in the
 * bucket. GetGroupedCourse routes optional and teaching-group rows to these builders, and
 * teaching-group buckets get rotated labels from AssignNumber through listPairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonHelper;
using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.Models.Enums;

namespace RenbeZo.Services
{
    public partial class ManualScheduleService : IManualScheduleService
    {


        /// <summary>
        /// Keeps only GeneralCourse rows and merges rows that share ClassId and SubSectionId into
        /// one entry. For a bucket whose rows have AdminClassId A1, A2 and A3, the result is the
        /// first row with AdminClassId "A1,A2,A3". That first row is the caller's own object,
        /// changed in place, while one-row buckets are added as clones.
        /// </summary>
        private List<CourseInfo> GetGeneralCourse(List<CourseInfo> listCourse)
        {
            List<CourseInfo> listInfos = new List<CourseInfo>();

            List<CourseInfo> listGeneralCourse = listCourse.Where(c => c.TeachClassType == TeachClassTypeEnum.GeneralCourse).ToList();
            string[] columnsSequence = { "ClassId", "SubSectionId" };//行政班和授课时间确定唯一性
            // The second OrderBy replaces the first as the primary key, so rows end up sorted by
            // SubSectionId. The earlier ClassId order survives only among equal SubSectionIds,
            // because OrderBy is stable.
            listGeneralCourse = listGeneralCourse.OrderBy(c => c.ClassId).OrderBy(n => n.SubSectionId).ToList();
            // Buckets are formed from the property names in columnsSequence, and each entry's
            // Value holds the rows that share those values.
            var dictGeneralGroup = DataHelper.GroupEntityRows(listGeneralCourse, columnsSequence);


            foreach (var item in dictGeneralGroup)
            {
                List<CourseInfo> generalInfos = item.Value;
                if (generalInfos != null)
                {
                    if (generalInfos.Count == 1)
                    {
                        CourseInfo oneCourse = generalInfos.FirstOrDefault();
                        // A lone row is cloned, so the result does not share that object with the
                        // caller.
                        listInfos.Add(oneCourse.Clone());
                    }
                    else if (generalInfos.Count > 1)
                    {
                        // Rows after the first contribute only AdminClassId and AdminClassName;
                        // their other fields do not reach the result.
                        CourseInfo firstCouse = generalInfos.FirstOrDefault();
                        for (int i = 1; i < generalInfos.Count; i++)
                        {
                            CourseInfo item2 = generalInfos[i];
                            string adminClassId = item2.AdminClassId;
                            string adminClassName = item2.AdminClassName;
                            // Each value is appended with a leading comma, so a null id still adds
                            // a separator: "A1" followed by null gives "A1,".
                            firstCouse.AdminClassId += string.Format(",{0}", adminClassId);
                            firstCouse.AdminClassName += string.Format(",{0}", adminClassName);
                        }
                        listInfos.Add(firstCouse);
                    }
                }
            }
            // GetUniquePropertyIds is called for its effect on each entry; its return value is not
            // used here.
            foreach (var item in listInfos)
            {
                GetUniquePropertyIds(item);
            }
            return listInfos;
        }

        /// <summary>
        /// Returns an empty list for null or empty input. Otherwise it buckets GeneralCourse rows
        /// by ClassId and the time cell (WeekDay, Section, TimeType), where one row per class is
        /// expected. A one-row bucket is cloned. A crowded bucket is written to the log and
        /// represented by its first row alone, uncloned, with nothing merged from the other rows.
        /// </summary>
        public List<CourseInfo> GetArrangedGeneral(List<CourseInfo> listCourse)
        {
            List<CourseInfo> listInfos = new List<CourseInfo>();


            if (listCourse == null || listCourse.Count < 1)
            {
                return listInfos;
            }
            List<CourseInfo> listGeneralCourse = listCourse.Where(c => c.TeachClassType == TeachClassTypeEnum.GeneralCourse).ToList();
            string[] columnsSequence = { "ClassId", "WeekDay", "Section", "TimeType" }; //行政班和课程时间作为GroupB组的唯一性
            // Sorting by weekday, section and time type before bucketing keeps each bucket's rows
            // in that order.
            listGeneralCourse = listGeneralCourse.OrderBy(c => c.WeekDay).ThenBy(c => c.Section).ThenBy(c => c.TimeType).ToList();
            var dictGeneralGroup = DataHelper.GroupEntityRows(listGeneralCourse, columnsSequence);

            foreach (var item in dictGeneralGroup)
            {
                List<CourseInfo> generalInfos = item.Value;
                if (generalInfos != null)
                {
                    if (generalInfos.Count == 1)
                    {
                        CourseInfo oneCourse = generalInfos.FirstOrDefault();
                        listInfos.Add(oneCourse.Clone());
                    }
                    else if (generalInfos.Count > 1)
                    {
                        CourseInfo oneCourse = generalInfos.FirstOrDefault();
                        // Every row here was already filtered to GeneralCourse, so this branch
                        // runs for each bucket of two or more rows. The message names the first
                        // row's TeachClassId, Week, WeekDay, Section and TimeType as the cell
                        // holding duplicates.
                        if (oneCourse.TeachClassType == TeachClassTypeEnum.GeneralCourse)
                        {
                            Log.SaveAs(typeof(object), string.Format("教学班“{0}”的课程类型为单课程，单元格'week={1},day={2},knob={3},timeType={4}'中出现多个记录，数据错误！！！",
                                oneCourse.TeachClassId, oneCourse.Week, oneCourse.WeekDay, oneCourse.Section, oneCourse.TimeType), null);
                        }
                        // Only the first row is kept; the rest of the bucket is dropped.
                        listInfos.Add(oneCourse);
                    }
                }
            }
            return listInfos;
        }


        /// <summary>
        /// 编排所有类别上课计划,行政班和上课时间构成GourpB,
        /// </summary>
        /// <param name="listCourse"></param>
        /// <returns></returns>
        public List<CourseInfo> GetArrangedAllKindsGeneral(List<CourseInfo> listCourse)
        {
            // Unlike GetArrangedGeneral, no TeachClassType filter is applied here. Rows of every
            // kind that share a class and time cell are merged into the first row's AdminClassId
            // and AdminClassName lists.
            List<CourseInfo> listInfos = new List<CourseInfo>();
            if (listCourse == null || listCourse.Count < 1)
            {
                return listInfos;
            }
            string[] columnsSequence = { "ClassId", "WeekDay", "Section", "TimeType" };
            listCourse = listCourse.OrderBy(c => c.WeekDay).ThenBy(c => c.Section).ThenBy(c => c.TimeType).ToList();
            var dictGeneralGroup = DataHelper.GroupEntityRows(listCourse, columnsSequence);

            foreach (var item in dictGeneralGroup)
            {
                List<CourseInfo> generalInfos = item.Value;
                if (generalInfos != null)
                {
                    if (generalInfos.Count == 1)
                    {
                        CourseInfo oneCourse = generalInfos.FirstOrDefault();
                        listInfos.Add(oneCourse.Clone());
                    }
                    else if (generalInfos.Count > 1)
                    {
                        // As in GetGeneralCourse, the first row is changed in place and returned,
                        // not cloned.
                        CourseInfo firstCouse = generalInfos.FirstOrDefault();
                        for (int i = 1; i < generalInfos.Count; i++)
                        {
                            CourseInfo item2 = generalInfos[i];
                            string adminClassId = item2.AdminClassId;
                            string adminClassName = item2.AdminClassName;
                            firstCouse.AdminClassId += string.Format(",{0}", adminClassId);
                            firstCouse.AdminClassName += string.Format(",{0}", adminClassName);
                        }
                        listInfos.Add(firstCouse);
                    }
                }
            }
            return listInfos;
        }

        /// <summary>
        /// Performs the same class-and-cell merge as the public overload, with two differences.
        /// When isGrouped is true, GeneralCourse rows are removed first. AdminClassName is joined
        /// only from non-empty names, with no leading comma when the first name is empty: a first
        /// name "" and a second name "Class 2" give "Class 2" rather than ",Class 2".
        /// </summary>
        private List<CourseInfo> GetArrangedAllKindsGeneral(List<CourseInfo> listCourse, bool isGrouped)
        {
            List<CourseInfo> listInfos = new List<CourseInfo>();
            if (listCourse == null || listCourse.Count < 1)
            {
                return listInfos;
            }

            if (isGrouped)
            {
                listCourse = listCourse.Where(c => c.TeachClassType != TeachClassTypeEnum.GeneralCourse).ToList();
            }
            string[] columnsSequence = { "ClassId", "WeekDay", "Section", "TimeType" };
            listCourse = listCourse.OrderBy(c => c.WeekDay).ThenBy(c => c.Section).ThenBy(c => c.TimeType).ToList();
            var dictGeneralGroup = DataHelper.GroupEntityRows(listCourse, columnsSequence);

            foreach (var item in dictGeneralGroup)
            {
                List<CourseInfo> generalInfos = item.Value;
                if (generalInfos != null)
                {
                    if (generalInfos.Count == 1)
                    {
                        CourseInfo oneCourse = generalInfos.FirstOrDefault();
                        listInfos.Add(oneCourse.Clone());
                    }
                    else if (generalInfos.Count > 1)
                    {
                        CourseInfo firstCouse = generalInfos.FirstOrDefault();
                        for (int i = 1; i < generalInfos.Count; i++)
                        {
                            CourseInfo item2 = generalInfos[i];
                            string adminClassId = item2.AdminClassId;
                            string adminClassName = item2.AdminClassName;
                            // AdminClassId is still appended for every row, so the id list and the
                            // name list can hold different numbers of items when some names are
                            // empty.
                            firstCouse.AdminClassId += string.Format(",{0}", adminClassId);
                            if (!string.IsNullOrEmpty(adminClassName))
                            {
                                if (!string.IsNullOrEmpty(firstCouse.AdminClassName))
                                {
                                    firstCouse.AdminClassName += string.Format(",{0}", adminClassName);
                                }
                                else
                                {
                                    // This branch is reached when the first name is null or empty;
                                    // in C#, null concatenated with a string yields just that
                                    // string.
                                    firstCouse.AdminClassName += string.Format("{0}", adminClassName);
                                }
                            }
                        }
                        listInfos.Add(firstCouse);
                    }
                }
            }
            return listInfos;
        }





        /// <summary>
        /// Builds the grouped display list from OptionalCourse and TechGroup rows only; rows of
        /// other kinds, GeneralCourse included, are left out. isMainDisplay chooses bucketing by
        /// time cell for the main grid or by week range for a specific group, and GetTeachClass
        /// receives the same flag.
        /// </summary>
        private List<CourseInfo> GetGroupedCourse(List<CourseInfo> listCourseInfos, bool isMainDisplay = false)
        {
            List<CourseInfo> listInfos = new List<CourseInfo>();
            if (listCourseInfos == null || listCourseInfos.Count == 0)
            {
                return listInfos;
            }
            // Sorting by GroupId first means the later stable sorts keep GroupId order among rows
            // that tie on their own keys.
            listCourseInfos = listCourseInfos.OrderBy(x => x.GroupId).ToList();

            //可选课程课程编排
            List<CourseInfo> listOptionalCourse = listCourseInfos.Cast<CourseInfo>().Where(ciOptional => ciOptional.TeachClassType == TeachClassTypeEnum.OptionalCourse).ToList();
            List<CourseInfo> listOptionalArranged = null;
            if (isMainDisplay)
            {
                listOptionalArranged = GetMainGridOptional(listOptionalCourse);//主界面编排结果
            }
            else
            {
                listOptionalArranged = GetSpecifiedOptional(listOptionalCourse);//指定组别编排结果
            }

            // Optional results are added before teaching-group results, which fixes their order in
            // the returned list.
            listInfos.AddRange(listOptionalArranged);//添加选修课结果

            //教学组课程结果
            List<CourseInfo> listTeachClassCourse = listCourseInfos.Cast<CourseInfo>().Where(ciTechGroup => ciTechGroup.TeachClassType == TeachClassTypeEnum.TechGroup).ToList();
            List<CourseInfo> lisTeachArranged = GetTeachClass(listTeachClassCourse, isMainDisplay);
            listInfos.AddRange(lisTeachArranged);

            for (int i = 0; i < listInfos.Count; i++)
            {
                CourseInfo item = listInfos[i];
                if (item != null)
                {
                    // Assigning to the local variable leaves listInfos itself unchanged; only
                    // changes GetUniquePropertyIds makes to the object carry over.
                    item = GetUniquePropertyIds(item);
                }

            }
            return listInfos;
        }


        /// <summary>
        /// Buckets optional rows by GroupNo and week range (WeekBegin, WeekEnd), producing one
        /// header per bucket. The header is the clone of the first row, followed in CouserInfos by
        /// clones of the remaining rows, so three rows give one header with three children. Input
        /// rows are never modified.
        /// </summary>
        private List<CourseInfo> GetSpecifiedOptional(List<CourseInfo> listOptional)
        {
            List<CourseInfo> listInfos = new List<CourseInfo>();
            if (listOptional == null || listOptional.Count == 0)
            {
                return listInfos;
            }
            string[] columnsSequence = { "GroupNo", "WeekBegin", "WeekEnd" };

            listOptional = listOptional.OrderBy(c => c.GroupNo).ThenBy(c => c.WeekBegin).ThenBy(c => c.WeekEnd).ToList();

            var dictGroupOptional = DataHelper.GroupEntityRows(listOptional, columnsSequence);
            foreach (var item in dictGroupOptional)
            {
                List<CourseInfo> optionalInfos = item.Value;
                CourseInfo GroupCourse = null;
                for (int i = 0; i < optionalInfos.Count; i++)
                {
                    CourseInfo item2 = optionalInfos[i];

                    if (GroupCourse == null)
                    {
                        CourseInfo firstClone = item2.Clone();
                        GroupCourse = firstClone;
                        // The header is also its own first child: both are the same object, so a
                        // change to one shows in the other.
                        GroupCourse.CouserInfos = new List<CourseInfo>() { firstClone };

                    }
                    else
                    {
                        GroupCourse.CouserInfos.Add(item2.Clone());
                    }
                }
                // Each bucket adds exactly one header.
                listInfos.Add(GroupCourse);
            }
            return listInfos;
        }

        /// <summary>
        /// 主界面选修课编排，
        ///  时间：周几，第几节，单元格内部上课时间类型
        ///  组号：GroupNo
        /// </summary>
        /// <param name="listOptional"></param>
        /// <returns></returns>
        private List<CourseInfo> GetMainGridOptional(List<CourseInfo> listOptional)
        {
            // Builds the same header-with-children shape as GetSpecifiedOptional, but buckets are
            // keyed by GroupNo and the time cell. One header therefore stands for one group in one
            // grid cell.
            List<CourseInfo> listMainOptional = new List<CourseInfo>();

            string[] columnsSequence = { "GroupNo", "WeekDay", "Section", "TimeType" }; //列的序号

            listOptional = listOptional.OrderBy(c => c.GroupNo).ThenBy(c => c.WeekDay).ThenBy(c => c.Section).ThenBy(c => c.TimeType).ToList();

            var dictGroupOptional = DataHelper.GroupEntityRows(listOptional, columnsSequence);
            // Buckets are read by integer key from 0 to Count-1 here, rather than enumerated as
            // pairs.
            for (int i = 0; i < dictGroupOptional.Count; i++)
            {
                List<CourseInfo> optionalInfos = dictGroupOptional[i];
                // A null or empty bucket is skipped, so no null header is added.
                if (optionalInfos == null || optionalInfos.Count == 0)
                {
                    continue;
                }

                CourseInfo GroupCourse = null;
                for (int j = 0; j < optionalInfos.Count; j++)
                {
                    CourseInfo item = optionalInfos[j];

                    if (GroupCourse == null)
                    {
                        CourseInfo firstClone = item.Clone();
                        GroupCourse = firstClone;
                        GroupCourse.CouserInfos = new List<CourseInfo>() { firstClone };

                    }
                    else
                    {
                        GroupCourse.CouserInfos.Add(item.Clone());
                    }
                }
                listMainOptional.Add(GroupCourse);
            }
            return listMainOptional;

        }

        /// <summary>
        /// Turns teaching-group rows into rotated label sets. Outside the main grid, rows are
        /// bucketed by GroupNo and week range, and a bucket of n rows, with n at least 2, yields n
        /// entries. Entry j labels the rows with positions j, j+1 and so on, wrapping at n: for n =
        /// 3 the position sets are 0,1,2, then 1,2,0, then 2,0,1. One-row buckets produce nothing.
        /// On the main grid, GetArrangedTechClass does the work instead.
        /// </summary>
        private List<CourseInfo> GetTeachClass(List<CourseInfo> listAll, bool isMainDisplay)
        {
            List<CourseInfo> listInfos = new List<CourseInfo>();
            if (listAll.Count > 0)
            {
                if (!isMainDisplay)
                {
                    string[] columnsSequence = { "GroupNo", "WeekBegin", "WeekEnd" };
                    listAll = listAll.OrderBy(c => c.GroupNo).ThenBy(c => c.WeekBegin).ThenBy(c => c.WeekEnd).ToList();

                    var dictGroupOptional = DataHelper.GroupEntityRows(listAll, columnsSequence);

                    for (int i = 0; i < dictGroupOptional.Count; i++)
                    {
                        List<CourseInfo> optionalInfos = dictGroupOptional[i];
                        if (optionalInfos != null && optionalInfos.Count > 1)
                        {
                            for (int j = 0; j < optionalInfos.Count; j++)
                            {
                                List<int> listSerial = new List<int>();
                                // j is the rotation start, so each entry shifts every row's label
                                // one position past the previous entry.
                                List<string> listAssign = AssignNumber(j, optionalInfos.Count, out listSerial);
                                if (listAssign.Count < optionalInfos.Count)
                                {
                                    // AssignNumber returns an empty list for more than 26 rows,
                                    // and every later rotation would fail the same way, so the
                                    // whole bucket is abandoned.
                                    break;
                                }
                                CourseInfo courseInfo = GetTeachGroupCourse(optionalInfos, listAssign, isMainDisplay);
                                // ResetTechLittleGroupId2 receives the header's children, and the
                                // header itself is their first element.
                                ResetTechLittleGroupId2(courseInfo.CouserInfos);
                                listInfos.Add(courseInfo);
                            }
                        }
                    }
                }
                else
                {
                    listInfos = GetArrangedTechClass(listAll);
                }
            }
            return listInfos;
        }

        /// <summary>
        /// Labels teaching groups on the main grid. Rows are bucketed by GroupNo and time cell, and
        /// each bucket of two or more rows yields a single entry whose rotation start comes from
        /// the first row's GroupingName. Any exception stops the loop and is logged, and the
        /// entries built so far are returned.
        /// </summary>
        private List<CourseInfo> GetArrangedTechClass(List<CourseInfo> listAll)
        {
            List<CourseInfo> listInfos = new List<CourseInfo>();
            try
            {
                string[] columnsSequence = { "GroupNo", "WeekDay", "Section", "TimeType" };
                listAll = listAll.OrderBy(c => c.GroupNo).ThenBy(c => c.WeekDay).ThenBy(c => c.Section).ThenBy(c => c.TimeType).ToList();

                var dictGroupOptional = DataHelper.GroupEntityRows(listAll, columnsSequence);

                for (int i = 0; i < dictGroupOptional.Count; i++)
                {
                    List<CourseInfo> optionalInfos = dictGroupOptional[i];
                    if (optionalInfos != null && optionalInfos.Count > 1)
                    {
                        int assignTime = 0;
                        // The name sets the start offset: "B组" gives 1, and so on up to "Z组"
                        // giving 25. Any other name, "A组" included, leaves 0. With four rows and
                        // "C组", AssignNumber(2, 4) yields positions 2, 3, 0, 1.
                        string groupName = optionalInfos.FirstOrDefault().GroupingName;
                        if (groupName == "B组")
                        {
                            assignTime = 1;
                        }
                        else if (groupName == "C组")
                        {
                            assignTime = 2;
                        }
                        else if (groupName == "D组")
                        {
                            assignTime = 3;
                        }
                        else if (groupName == "E组")
                        {
                            assignTime = 4;
                        }
                        else if (groupName == "F组")
                        {
                            assignTime = 5;
                        }
                        else if (groupName == "G组")
                        {
                            assignTime = 6;
                        }
                        else if (groupName == "H组")
                        {
                            assignTime = 7;
                        }
                        else if (groupName == "I组")
                        {
                            assignTime = 8;
                        }
                        else if (groupName == "J组")
                        {
                            assignTime = 9;
                        }
                        else if (groupName == "K组")
                        {
                            assignTime = 10;
                        }
                        else if (groupName == "L组")
                        {
                            assignTime = 11;
                        }
                        else if (groupName == "M组")
                        {
                            assignTime = 12;
                        }
                        else if (groupName == "N组")
                        {
                            assignTime = 13;
                        }
                        else if (groupName == "O组")
                        {
                            assignTime = 14;
                        }
                        else if (groupName == "P组")
                        {
                            assignTime = 15;
                        }
                        else if (groupName == "Q组")
                        {
                            assignTime = 16;
                        }
                        else if (groupName == "R组")
                        {
                            assignTime = 17;
                        }
                        else if (groupName == "S组")
                        {
                            assignTime = 18;
                        }
                        else if (groupName == "T组")
                        {
                            assignTime = 19;
                        }
                        else if (groupName == "U组")
                        {
                            assignTime = 20;
                        }
                        else if (groupName == "V组")
                        {
                            assignTime = 21;
                        }
                        else if (groupName == "W组")
                        {
                            assignTime = 22;
                        }
                        else if (groupName == "X组")
                        {
                            assignTime = 23;
                        }
                        else if (groupName == "Y组")
                        {
                            assignTime = 24;
                        }
                        else if (groupName == "Z组")
                        {
                            assignTime = 25;
                        }


                        List<int> listSerial = new List<int>();
                        List<string> listAssign = AssignNumber(assignTime, optionalInfos.Count, out listSerial);
                        // More than 26 rows yields an empty label list, so this bucket is skipped
                        // while later buckets continue.
                        if (listAssign.Count < optionalInfos.Count)
                        {
                            continue;
                        }
                        CourseInfo courseInfo = GetTeachGroupCourse(optionalInfos, listAssign, true);
                        ResetTechLittleGroupId2(courseInfo.CouserInfos);

                        // Labels are written again after ResetTechLittleGroupId2, pairing child
                        // idx with listAssign[idx]. listSerial is the same length as listAssign,
                        // so every child is covered.
                        for (int idx = 0; idx < listSerial.Count; idx++)
                        {
                            string number = listAssign[idx];
                            CourseInfo course = courseInfo.CouserInfos[idx];
                            course.TeachLittleGroupName = string.Format("{0}组", number);
                        }

                        listInfos.Add(courseInfo);
                    }
                }
            }
            catch (Exception)
            {
                // Only the method name is logged; the exception object is not passed on.
                Log.SaveAs(GetType(), "方法异常：GetArrangedTechClass", null);
            }

            return listInfos;
        }

        /// <summary>
        /// 教学组获取列号
        /// </summary>
        /// <param name="time">教学组课程开始的时间</param>
        /// <param name="totalTime">教学组课程的总数（c=t-1）</param>
        /// <param name="listSerial">编号对应的级别名称组</param>
        /// <returns></returns>
        private List<string> AssignNumber(int time, int totalTime, out List<int> listSerial)
        {
            // Produces totalTime positions, starting at time and wrapping to 0 when the counter
            // reaches totalTime exactly, then maps each position to a label through listPairs.
            // time 2 with totalTime 4 gives 2,3,0,1. The wrap test is equality only, so a start
            // above totalTime never wraps: time 5 with totalTime 3 gives 5,6,7. totalTime 0
            // returns two empty lists.
            listSerial = new List<int>();
            List<int> listAssigned = new List<int>();
            List<string> listNumber = new List<string>();
            int count = 0;
            // Above 26 the method logs an ArgumentException and returns empty lists; callers
            // detect this by comparing the label count with their row count.
            if (totalTime > 26)
            {
                Log.SaveAs(typeof(ManualScheduleService), "教学组课程数量大于26", new ArgumentException("课程数量超过26，参数错误！！！"));
                return listNumber;
            }
            while (true)
            {
                if (count == totalTime)
                {
                    break;
                }
                if (time == totalTime)
                {
                    time = 0;
                }
                listAssigned.Add(time);
                time++;
                count++;
            }
            for (int i = 0; i < listAssigned.Count; i++)
            {
                int assigned = listAssigned[i];
                string number = "";
                // The label is the Value of the first listPairs entry whose Key equals the
                // position.
                var pair = listPairs.Where(p => p.Key == assigned).FirstOrDefault();
                number = pair.Value;
                listNumber.Add(number);
                // listSerial holds the raw positions in the same order as the labels.
                listSerial.Add(assigned);
            }
            return listNumber;
        }

        /// <summary>
        /// Clones each row, names it "{label}组" from the label at the same index, and gathers the
        /// clones under the first clone, which also heads its own CouserInfos. liastAssign must
        /// hold at least as many labels as oneGroup has rows, and both callers check this before
        /// calling. An empty oneGroup returns null.
        /// </summary>
        private CourseInfo GetTeachGroupCourse(List<CourseInfo> oneGroup, List<string> liastAssign, bool isMainDisplay)
        {
            CourseInfo newSchart = null;

            for (int i = 0; i < oneGroup.Count; i++)
            {
                string number = liastAssign[i];


                // Working on a clone leaves the input row's TeachLittleGroupName untouched.
                CourseInfo courseInfo = oneGroup[i].Clone();
                courseInfo.TeachLittleGroupName = string.Format("{0}组", number);
                if (newSchart == null)
                {
                    newSchart = courseInfo;
                    newSchart.CouserInfos = new List<CourseInfo> { courseInfo };
                }
                else
                {
                    newSchart.CouserInfos.Add(courseInfo);
                }

            }
            return newSchart;
        }
    }

}
