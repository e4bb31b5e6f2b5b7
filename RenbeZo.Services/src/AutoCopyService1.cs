/*
 * Builds, without executing them, the SQL statements that move a scheduled course to the day,
 * section and time type carried by its course entry, updating rows of pk_schedule_results_client.
 * PrepareSQLFromMainGrid loads the existing weekly entries of two grid cells: the one given by the
 * item and the old one. In auto mode it walks the weeks of the course's subsection from the server
 * week onward, picking weeks by week type. Otherwise it handles only the server week. For each
 * chosen course record, GetChangeCourseSQL appends to a shared list, which the caller receives in
 * the order appended.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using RenbeZo.Dao;
using RenbeZo.Global;
using RenbeZo.Models;


#endregion

namespace RenbeZo.Services
{
    internal class AutoCopyService1
    {
        //保存中层数据的操作
        private readonly ServiceMiddleCourseGridDao daoServiceMiddleCourseGrid = new ServiceMiddleCourseGridDao();



        //只针对主界面表格的数据进行保存修改操作
        private List<string> PrepareSQLFromMainGrid(string termId, int serverWeek, bool isAuto, CourseItemEntity aItem,
            int oldday, int oldsection, int intoldtime)
        {
            // Shared by every GetChangeCourseSQL call below; it is returned empty when the
            // subsection is not found.
            var listsBatchSql = new List<string>();
            var oneWeekChangeList = daoServiceMiddleCourseGrid.QueryResultOneWeekByLattic(termId, aItem.WeekDay,
                (int) aItem.TimeType, aItem.Section, int.MaxValue);
            // Entries of the old cell, used in auto mode to detect teach-class overlap per week.
            var targetOneWeekChangeList = daoServiceMiddleCourseGrid.QueryResultOneWeekByLattic(termId, oldday,
                intoldtime, oldsection, int.MaxValue);
            var cobj = aItem.Courses.FirstOrDefault();
            if (isAuto)
            {
                var next = -1;
                // Parity of the item's own week; it only matters for week type 4, which then
                // follows odd weeks for an odd WeekId and even weeks for an even one.
                var IsDoubleWeek = aItem.WeekId%2 == 0;
                var section =
                    PkConditionService.Instance.PkSubsection.Where(c => c.ID == cobj.SubSectionId).FirstOrDefault();
                if (section == null)
                {
                    return listsBatchSql;
                }

                // Example: subsection weeks 1 to 16, server week 5 and week type 2 give weeks 5,
                // 7, 9, 11, 13 and 15; weeks before the server week are never touched.
                for (var i = section.WEEK_BEGIN; i <= section.WEEK_END; i++)
                {
                    if (i >= serverWeek)
                    {
                        next = -1;

                        // Type 1 takes every week, type 2 odd weeks and type 3 even weeks; any
                        // other type leaves next at -1.
                        if (cobj.Week_Type == 1)
                        {
                            next = i;
                        }
                        else if (cobj.Week_Type == 2 || (cobj.Week_Type == 4 && !IsDoubleWeek))
                        {
                            if (i%2 != 0)
                                next = i;
                        }
                        else if (cobj.Week_Type == 3 || cobj.Week_Type == 4 && IsDoubleWeek != false)
                        {
                            if (i%2 == 0)
                            {
                                next = i;
                            }
                        }
                        // A week that matched no week-type rule still holds -1 here and produces
                        // no SQL.
                        if (next >= 1)
                        {
                            var list = new List<CourseInfo>();
                            // A course with no sub-records is treated as its own single record.
                            if (cobj.CouserInfos == null)
                            {
                                list.Add(cobj);
                            }
                            else
                            {
                                list = cobj.CouserInfos;
                            }
                            var oneweek = oneWeekChangeList.Where(c => c.Week == next);
                            var targetOneWeek = targetOneWeekChangeList.Where(c => c.Week == next);
                            var alltarget1 = targetOneWeek.Select(c=>c.TeachClassId);
                            //求一个lesson是否和其他冲突
                            var res=cobj.AllTeachIds.Intersect(alltarget1);
                            // Any shared teach-class id between the course and the old cell's
                            // entries for this week skips the whole week for every record.
                            if (res.Count() <= 0)
                            {
                                foreach (var item in list)
                                {
                                    GetChangeCourseSQL(oneweek, listsBatchSql, item, next, cobj.WeekDay, cobj.Section,
                                        (int) cobj.TimeType);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Manual mode checks only the server week's entries of the cell, and each record
                // gets one update.
                var oneweek = oneWeekChangeList.Where(c => c.Week == serverWeek);
                if (cobj.CouserInfos == null)
                {
                    GetChangeCourseSQL(oneweek, listsBatchSql, cobj, aItem.WeekId, cobj.WeekDay, cobj.Section,
                        (int) cobj.TimeType);
                }
                else
                {
                    foreach (var item in cobj.CouserInfos)
                    {
                        GetChangeCourseSQL(oneweek, listsBatchSql, item, aItem.WeekId, cobj.WeekDay, cobj.Section,
                            (int) cobj.TimeType);
                    }
                }
            }
            return listsBatchSql;
        }


        /// <summary>
        /// Appends at most one delete and one update for a single course record. Returning early
        /// adds nothing for that record and does not stop the caller's loop.
        /// </summary>
        private void GetChangeCourseSQL(IEnumerable<CourseInfo> oneweek, List<string> listsBatchSql, CourseInfo cobj,
            int week, int day, int knob, int timetype)
        {
            var userid = CommonConst.UserId;
            string updateSQL = null;
            // The target cell is refused if any entry is locked (LockType 2) by another user or
            // has a teach class outside the admin domain list.
            if (oneweek.Count() > 0)
            {
                foreach (var item in oneweek)
                {
                    if (item.LockType == 2 && item.ScheduleUserId != userid)
                    {
                        return;
                    }
                    if(!string.IsNullOrEmpty(item.TeachClassId))
                    if (!CommonConst.AdminDomainTeachClassId.Contains(item.TeachClassId))
                    {
                        return;
                    }
                }
            }

            // Finds the first entry locked by the current user that shares an admin class,
            // classroom or teacher with the record being moved; that row is deleted before the
            // update.
            var lockobj =
                oneweek.Where(
                        c =>
                            c.LockType == 2 && c.ScheduleUserId == userid &&
                            (c.AdminClassIds.Intersect(cobj.AdminClassIds).Count() > 0 ||
                             c.ClassRoomId.Intersect(cobj.ClassRoomId).Count() > 0 ||
                             c.TeacherId.Intersect(cobj.TeacherId).Count() > 0))
                    .FirstOrDefault();
            if (lockobj != null)
            {
                var deleteSQL = "delete from pk_schedule_results_client where ID='{0}'";
                var tmpSQL1 = string.Format(deleteSQL, EscapeSql(lockobj.ScheduleResultId));
                listsBatchSql.Add(tmpSQL1);
            }

            // Placeholders {0}–{3} set day, section, time type and update time; {4} is the row id
            // and {5} the user id.
            updateSQL =
                "update pk_schedule_results_client set day = {0},KNOB={1},COURSE_TYPE = 0, TIME_TYPE={2},Update_Time={3},PLATFORM_SYS_USER_ID='{5}' where id = '{4}'";
            var tmpSQL = string.Format(updateSQL, day, knob, timetype,CommonConst.StrTimeNow, EscapeSql(cobj.ScheduleResultId),EscapeSql(userid));
            listsBatchSql.Add(tmpSQL);
        }

        /// <summary>
        /// Doubles single quotes for use inside quoted SQL literals; null stays null, which
        /// string.Format renders as empty text.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
