/*
 * Applies a drag-and-drop move on the main schedule grid. A course dragged from one cell (entity1)
 * to another (entity2) becomes UPDATE statements on pk_schedule_results_client: each week's rows
 * move to the other cell, or the two cells swap rows when both hold courses. UpdateFromMainGrid
 * picks the week range from the auto-copy setting and the courses' end weeks, then filters both
 * cells' rows week by week, skips weeks blocked by locks or conflicts, and stops at the first
 * later week whose invalid cell fails IsInvalidCellAutocopy. The collected statements run in one
 * call, and the pre-lock records found for both courses are then deleted.
 * SearchReasonsByOneLattice separately builds the reasons a dragged course conflicts with a target
 * cell, from a same-course check plus the stored results for that cell and the conflict checks on
 * sc.
 */
using CommonHelper;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using RenbeZo.Dao;
using RenbeZo.Global;
using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Models.View;

namespace RenbeZo.Services
{
    /// <summary>
    /// 人工排课调整
    /// </summary>
    public partial class ManualScheduleService : IManualScheduleService
    {
        /// <summary>
        /// 主界面排课调整
        /// </summary>
        /// <param name="listCells">主界面数据</param>
        /// <param name="entity1">拖出去CourseItemEntity</param>
        /// <param name="entity2">放进来CourseItemEntity</param>
        /// <param name="serverWeek">当前服务器周次</param>
        /// <param name="viewLevel">主grid维度</param>
        /// <returns></returns>
        public bool UpdateFromMainGrid(List<CourseInfo> listCells, CourseItemEntity entity1, CourseItemEntity entity2, int serverWeek,ViewLevelEnum viewLevel, string objectId)
        {
            // Returns true only when at least one statement was queued and the batch execution
            // reported success. Weeks skipped for locks or conflicts are only logged, so a move
            // that works for some weeks and fails for others still returns true when the batch
            // succeeds.
            bool isSuccess = false;//最后返回结果
            bool isSuccess2 = false;//提交是否成功

            try
            {
                System.Diagnostics.Stopwatch sw_UpdateFromMainGrid = new Stopwatch();
                sw_UpdateFromMainGrid.Start();

                //定义公共变量
                List<string> objs = new List<string>();//保存课程所属对象

                // Holds one UPDATE per schedule row per week; nothing is written until the week
                // loop has finished.
                List<string> sqlList = new List<string>();

                bool _isAutoCopy = CommonConst.IsAutoCopy;// 1 自动拷贝
                string _termId = CommonConst.TermId;
                // _userId decides which rows of group-type courses stay in place. The update
                // template below fills {0} week, {1} weekday, {2} knob, {3} time type, {4} row id
                // and {5} update time, and always resets IS_ADJUST to 0.
                string _userId = CommonConst.UserId;

                //语句公共部分
                string strsql_head = "update pk_schedule_results_client set week ={0},IS_ADJUST = 0, day = {1},KNOB={2}, TIME_TYPE={3},Update_Time='{5}' where id = '{4}'";


                //拖出去的信息
                CourseInfo pCourse1 = entity1.Courses.FirstOrDefault();//拖出去的课
                int day1 = entity1.WeekDay;//原星期
                int knob1 = entity1.Section;//原节次
                int timeType1 = (int)entity1.TimeType;//原时间类型
                // An empty source cell gives empty ids and an end week of 0, while its week falls
                // back to the globally selected week.
                string tcid1_end = pCourse1 == null ? string.Empty : pCourse1.TeachClassId;//拖出去的地方没有课程时为空
                int week1_end = pCourse1 == null ? CommonConst.SelectWeek : pCourse1.Week;
                int courseType1 = pCourse1 == null ? 0 : pCourse1.isAdjust;//课是否为中排课,0： 非，1：中排
                string subSectionId1 = pCourse1 == null ? string.Empty : pCourse1.SubSectionId; //节次ID
                int weekend1 = pCourse1 == null ? 0 : pCourse1.WeekEnd;//课的结束周次
                List<string> pCourseAllTcids1 = new List<string>();//课的所有教学班、组班ids
                // Only a non-empty cell adds its object ids to objs, which later decides which
                // grid rows stay relevant.
                if (pCourse1 != null)
                {
                    pCourseAllTcids1 = pCourse1.AllTeachIds;
                    string groupNo = pCourse1.GroupNo;
                    objs.AddRange(pCourse1.ObjectIds);
                }

                //拖入的信息
                CourseInfo pCourse2 = entity2.Courses.FirstOrDefault();
                int day2 = entity2.WeekDay;//星期
                int knob2 = entity2.Section;//节次
                int timeType2 = (int)entity2.TimeType;//时间类型
                int courseType2 = pCourse2 == null ? 0 : pCourse2.isAdjust;
                string tcid2_end = pCourse2 == null ? string.Empty : pCourse2.TeachClassId;
                int week2_end = pCourse2 == null ? CommonConst.SelectWeek : pCourse2.Week;
                string subSectionId2 = pCourse2 == null ? string.Empty : pCourse2.SubSectionId;
                int weekend2 = pCourse2 == null ? 0 : pCourse2.WeekEnd;
                List<string> pCourseAllTcids2 = new List<string>();
                if (pCourse2 != null)
                {
                    pCourseAllTcids2 = pCourse2.AllTeachIds;
                    string groupNo = pCourse2.GroupNo;
                    objs.AddRange(pCourse2.ObjectIds);
                }
                // Source and target are logged before any filtering. The clone built next is a new
                // list, so removing unrelated rows from it leaves the caller's listCells
                // unchanged.
                Log.SaveAs(GetType(), "课程调课：源=" + pCourse1 + ",目标=" + (pCourse2 != null ? pCourse2.ToString() : "空"));
                //排除用判断的所属班级无关的课程
                List<CourseInfo> latticeClone = listCells.ToList();

                //防止在查询教师冲突时，教学班课程数据出现overlap现象
                RemoveSourceIdUnrelatedCourses(latticeClone, objs);

                // del gathers each schedule row id queued for an update.
                List<string> del = new List<string>();

                #region 一、判断要提交的数据

                // listTcids takes the target cell's teach class ids and listDragTcids the source
                // cell's; both are captured on the starting week only.
                List<string> listTcids = new List<string>();//保存源锁定节次的教学班id list
                List<string> listDragTcids = new List<string>();//保存目标锁定节次的教学班id list
                int weekStart = 0;
                int weekEnd = 0;
                bool isA_IsInvalid = false;//拖出去的格子有开始或结束周，即不在拖出去格子周次范围之内
                bool isB_IsInvalid = false;//进入的格子有开始或结束周，即不在进入格子周次范围之内

                // An invalid cell widens the range to the term's last week, unless the
                // half-finished branch below narrows it back to a single week.
                if (entity1.IsInvalid)
                {
                    isA_IsInvalid = true;
                    weekEnd = CommonConst.TotalWeek;
                }
                if (entity2.IsInvalid)
                {
                    isB_IsInvalid = true;
                    weekEnd = CommonConst.TotalWeek;
                }

                // Without auto-copy, or when either cell's first course has isAdjust 1, only the
                // current server week is moved. Otherwise the move runs from serverWeek to the
                // later of the two end weeks: serverWeek 3 with end weeks 10 and 8 gives weeks 3
                // to 10. If that end is below serverWeek, such as 0 when both cells are empty, the
                // loop runs no week.
                if (_isAutoCopy == false
                    || (entity1.Courses.Count > 0 && entity1.Courses.First().isAdjust == 1)
                    || (entity2.Courses.Count > 0 && entity2.Courses.First().isAdjust == 1))//如果源课程或者目标课程是半成品课
                {
                    weekStart = serverWeek;
                    weekEnd = serverWeek;
                }
                else
                {
                    weekStart = serverWeek;
                    if (isB_IsInvalid == false && isA_IsInvalid == false)
                    {
                        int w1 = weekend1;
                        int w2 = weekend2;
                        weekEnd = (w1 > w2) ? w1 : w2;
                    }
                }

                // Both calls add to the same list through ref. The ScheduleResultIds gathered here
                // are deleted after the updates are submitted, whatever the outcome of those
                // updates.
                List<CourseInfo> preLockCourses = new List<CourseInfo>();
                FindPreLockData(latticeClone, pCourse1, ref preLockCourses);
                FindPreLockData(latticeClone, pCourse2, ref preLockCourses);

                // colCourses holds the clone's rows filtered by viewLevel and objectId; every
                // per-week cell lookup below reads from it.
                var colCourses = FilterRowsByTCDimensionId2(latticeClone, viewLevel, objectId, true);
                for (int week = weekStart; week <= weekEnd; week++)
                {
                    #region 二、查找并且过滤

                    // Each cell is matched on weekday, knob, time type and the loop's week, so
                    // every week is judged on its own rows.
                    List<CourseInfo> latticeOne = colCourses.Where(c => (c.WeekDay == day1) && (c.Knob == knob1)
                                                                        && (c.TimeType == (TimeTypeEnum)timeType1) && c.Week == week).ToList();
                    List<CourseInfo> latticeTwo = colCourses.Where(c => (c.WeekDay == day2) && (c.Knob == knob2)
                                                                        && (c.TimeType == (TimeTypeEnum)timeType2) && c.Week == week).ToList();

                    // Any source row with a teach class and a LockType other than 1 blocks this
                    // week only, and the loop moves on to the next week.
                    CourseInfo pLattic1Lock = latticeOne.Find(c => c.LockType != 1 && !string.IsNullOrEmpty(c.TeachClassId));//找到锁定的课
                    if (pLattic1Lock != null)
                    {
                        Log.SaveAs(GetType(), "第" + week + "周,源锁定，调课失败#1#: lattic=" + pLattic1Lock);
                        continue;
                    }

                    bool isDragStart = false;
                    // isDragStart marks a week where at least one side is empty. The target lock
                    // check applies only when both sides hold rows.
                    if (latticeTwo == null || latticeTwo.Count == 0 || latticeOne == null || latticeOne.Count == 0)//拖入或拖出为空格
                    {
                        isDragStart = true;
                    }
                    else
                    {
                        CourseInfo pLattic2Lock = latticeTwo.Find(c => c.LockType != 1 && !string.IsNullOrEmpty(c.TeachClassId));

                        if (pLattic2Lock != null)
                        {
                            Log.SaveAs(GetType(), "第" + week + "周,目标锁定，调课失败#2#: lattic=" + pLattic2Lock);
                            continue;
                        }
                    }

                    //从第一周获取所有教学班IDS
                    if (week == weekStart && latticeTwo != null)
                    {
                        listTcids = latticeTwo.Select(c => c.TeachClassId).ToList();
                        listDragTcids = latticeOne.Select(c => c.TeachClassId).ToList();
                    }

                    // From the second week on, an invalid source cell requires every id of the
                    // target course to be found among this week's target rows. The first failure
                    // ends the whole range with break, so later weeks are not moved even if they
                    // would pass.
                    if (week != weekStart && isA_IsInvalid != false)//拖出去的格子有开始或结束周，即不在拖出去格子周次范围之内
                    {
                        if (!IsInvalidCellAutocopy(entity1, pCourse2, latticeTwo))
                        {
                            break;
                        }
                    }

                    // Likewise, an invalid target cell requires every id of the source course to
                    // be found among this week's source rows, or the remaining weeks are dropped.
                    if (week != weekStart && isB_IsInvalid != false)//进入的格子有开始或结束周，即不在进入格子周次范围之内
                    {
                        if (!IsInvalidCellAutocopy(entity2, pCourse1, latticeOne))
                        {
                            break;
                        }
                    }

                    #region latticeOne 不为空

                    if (latticeOne.Count > 0)
                    {
                        CourseInfo latticeOneInfo = latticeOne.First();
                    }
                    #endregion

                    #region latticeTwo 不为空
                    if (latticeTwo.Count > 0)
                    {
                        CourseInfo latticeTwoInfo = latticeTwo.First();
                    }
                    #endregion

                    //有一个格子为空
                    if (isDragStart)
                    {
                        // With the source empty this week there is nothing to move, so only a
                        // filled source with an empty target goes on.
                        if (latticeOne.Count < 1)
                        {
                            continue;
                        }

                        bool daK_NonZero = false;//是否存在冲突
                        List<string> pkSchedules = new List<string>();

                        // A true result means a conflict at the target for this week; the week is
                        // then only logged and left unchanged.
                        daK_NonZero = SearchSingleCourseReplacesLatticeAutoCopy(latticeClone, pCourse1,
                                                                                week, day1, knob1,
                                                                                timeType1);//查找是否有可替换的预排使用格子或其他格子
                        if (!daK_NonZero)
                        {
                            //无冲突，直接进行替换操作
                            if (pCourse1.TeachClassType == TeachClassTypeEnum.GroupId)
                            {
                                // For group-type courses, rows owned by the current user are left
                                // out, so only other users' rows move. ScheduleResultIds are
                                // de-duplicated so each row gets one statement per week.
                                pkSchedules = latticeOne.Where(c => (!string.IsNullOrWhiteSpace(c.TeachClassId))
                                                                             && c.UserId != _userId).Select(c => c.ScheduleResultId).Distinct().ToList();
                            }
                            else
                            {
                                pkSchedules = latticeOne.Where(c => !string.IsNullOrWhiteSpace(c.TeachClassId))
                                                                            .Select(c => c.ScheduleResultId).Distinct().ToList();
                            }
                            if (pkSchedules != null && pkSchedules.Count > 0)
                            {
                                foreach (string item in pkSchedules)
                                {
                                    // Source rows are rewritten to the target cell's day, knob and
                                    // time type for this week.
                                    sqlList.Add(string.Format(strsql_head, week, day2, knob2, timeType2, EscapeSqlLiteral(item), CommonConst.StrTimeNow));
                                    del.Add(item);
                                }
                            }
                        }
                        else
                        {
                            Log.SaveAs(GetType(), "第" + week + "周,向空节次调，存在冲突，调课失败#625#");
                        }
                        pkSchedules.Clear();
                    }
                    else//两个格子都有课
                    {
                        CourseInfo ltLattic1Head = latticeOne.FirstOrDefault(c => c.LockType == 2 && string.IsNullOrEmpty(c.TeachClassId));
                        if (ltLattic1Head != null && ltLattic1Head.LockType == 2 && string.IsNullOrEmpty(ltLattic1Head.TeachClassId))
                        {
                            ltLattic1Head = null;
                        }
                        CourseInfo ltLattic2Head = latticeTwo.FirstOrDefault(c => c.LockType == 2 && string.IsNullOrEmpty(c.TeachClassId));
                        if (ltLattic2Head != null && ltLattic2Head.LockType == 2 && string.IsNullOrEmpty(ltLattic2Head.TeachClassId))
                        {
                            ltLattic2Head = null;
                        }
                        if (ltLattic1Head != null || ltLattic2Head != null)
                        {
                            Log.SaveAs(GetType(), week + "周，分段存在不一致,调课失败#704#");
                            continue;
                        }

                        // pre holds the source rows to send to the target cell and dragpre the
                        // target rows to send back. A target course of the Default type adds no
                        // rows, so then only the source side moves.
                        List<string> pre = new List<string>();
                        List<string> dragpre = new List<string>();
                        if (pCourse1 != null)
                        {
                            if (pCourse1.TeachClassType == TeachClassTypeEnum.GroupId)
                            {
                                pre = latticeOne.Where(c => !string.IsNullOrEmpty(c.TeachClassId) && c.UserId != _userId).Select(c => c.ScheduleResultId).Distinct().ToList();
                            }
                            else
                            {
                                pre = latticeOne.Where(c => !string.IsNullOrEmpty(c.TeachClassId)).Select(c => c.ScheduleResultId).Distinct().ToList();
                            }
                        }
                        if (pCourse2 != null)
                        {
                            if (pCourse2.TeachClassType == TeachClassTypeEnum.GroupId)
                            {
                                dragpre = latticeTwo.Where(c => !string.IsNullOrEmpty(c.TeachClassId) && c.UserId != _userId).Select(c => c.ScheduleResultId).Distinct().ToList();
                            }
                            else if (pCourse2.TeachClassType != TeachClassTypeEnum.Default)//将空节次值定义为”“
                            {
                                dragpre = latticeTwo.Where(c => !string.IsNullOrEmpty(c.TeachClassId)).Select(c => c.ScheduleResultId).Distinct().ToList();
                            }

                        }


                        bool isReplacedLatticeO = false; //预定将要添加到1上课程，不存在
                        bool isReplacedLatticeD = false; //预定将要添加到2上课程，不存在
                        //查找是否存在将要替换存在的课（将要替换掉某课程）
                        isReplacedLatticeO = SearchReplacedLatticeAutoCopy(latticeClone, pCourse1, pCourse2, week);
                        // Both directions are checked. A conflict on either side cancels the whole
                        // swap for this week, so one side is never queued without the other.
                        isReplacedLatticeD = SearchReplacedLatticeAutoCopy(latticeClone, pCourse2, pCourse1, week);
                        //课程没有被替换掉
                        if (isReplacedLatticeO == false && isReplacedLatticeD == false)
                        {
                            if (pre != null)
                            {
                                foreach (string str in pre)
                                {
                                    // Source rows go to the target cell (day2/knob2/timeType2)
                                    // and target rows to the source cell.
                                    sqlList.Add(string.Format(strsql_head, week, day2, knob2, timeType2, EscapeSqlLiteral(str), CommonConst.StrTimeNow));
                                    del.Add(str);
                                }
                            }
                            if (dragpre != null)
                            {
                                foreach (string str in dragpre)
                                {
                                    sqlList.Add(string.Format(strsql_head, week, day1, knob1, timeType1, EscapeSqlLiteral(str), CommonConst.StrTimeNow));
                                    del.Add(str);
                                }
                            }
                        }
                        else
                        {
                            Log.SaveAs(GetType(), week + "周，存在冲突，调课失败#728#: A冲突？" + isReplacedLatticeO + ",  B冲突？" + isReplacedLatticeD);
                        }

                    }

                    sw_UpdateFromMainGrid.Stop();
                    Console.WriteLine("UpdateFromMainGrid Time:" + sw_UpdateFromMainGrid.ElapsedMilliseconds);
                    #endregion
                }

                #endregion

                // A fresh stopwatch times the submission and deletion phase on its own.
                sw_UpdateFromMainGrid = new Stopwatch();
                sw_UpdateFromMainGrid.Start();

                //提交！
                isSuccess = (sqlList.Count > 0);
                // An empty list only prints a message. The batch call below still runs, but
                // isSuccess is already false, so the method returns false.
                if (sqlList.Count <= 0)
                {
                    Console.WriteLine("插入的数据长度不能为：" + sqlList.Count);
                }

                Stopwatch sw_test = new Stopwatch();
                sw_test.Start();
                // All queued updates go through this one call at below-normal thread priority; its
                // result becomes isSuccess2.
                isSuccess2 = GlobalModule.ExecuteArrayCourseByLits(sqlList, true, ThreadPriority.BelowNormal);
                sw_test.Stop();
                Console.WriteLine("更换课程提交所有操作记录耗时：" + sw_test.ElapsedMilliseconds);
                sqlList.Clear();

                #region 删除预排记录

                {
                    // Pre-lock rows of both courses are deleted even if the update batch failed or
                    // nothing was queued. A failed delete is only logged and does not change the
                    // return value.
                    if (preLockCourses.Count > 0)
                    {
                        bool iDel = false;

                        iDel = GlobalModule.DeleteCourseByLits(preLockCourses.Select(c => c.ScheduleResultId).ToList(), true, false, ThreadPriority.BelowNormal);
                        if (!iDel)
                        {
                            Log.SaveAs(GetType(), "错误》》》主界面排课调整,删除预定记录出错!行：1419");
                        }
                    }

                    del.Clear();
                    sw_UpdateFromMainGrid.Stop();
                    Console.WriteLine("UpdateFromMainGrid DB Time:" + sw_UpdateFromMainGrid.ElapsedMilliseconds);
                }

                #endregion
            }
            catch (Exception ex)
            {
                throw ex;
            }

            if (isSuccess && isSuccess2)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// 验证自动拷贝课程的有效性
        /// </summary>
        /// <param name="cie"></param>
        /// <param name="headCourse"></param>
        /// <param name="listCourse"></param>
        /// <returns>校验失败返回false</returns>
        public static bool IsInvalidCellAutocopy(CourseItemEntity cie, CourseInfo headCourse, List<CourseInfo> listCourse)
        {
            // Returns true without checking when cie or headCourse is null or cie is not marked
            // invalid, and returns false when listCourse is null. Otherwise every admin class,
            // classroom, teacher and teach class id of headCourse must appear among the rows of
            // listCourse. An empty id list on headCourse passes its check.
            bool isValide = true;
            //授课班级、上课班级、教师、教室
            List<string> adminClassHead = null;
            List<string> classRoomIdsHead = null;
            List<string> teacherIdHead = null;
            List<string> listTeachClasses = null;

            if (cie != null && headCourse != null && cie.IsInvalid)
            {
                int cdQty = 0;
                int crQty = 0;
                int tQty = 0;
                int tcQty = 0;

                adminClassHead = headCourse.AdminClassIds == null ? new List<string>() : headCourse.AdminClassIds;
                classRoomIdsHead = new List<string>();
                bool haveClassRoomIds = headCourse.ClassRoomId.Any();
                if (haveClassRoomIds)
                {
                    classRoomIdsHead = headCourse.ClassRoomId as List<string>;
                }
                teacherIdHead = new List<string>();
                bool haveTeacheres = headCourse.TeacherId.Any();
                if (haveTeacheres)
                {
                    teacherIdHead = headCourse.TeacherId as List<string>;
                }
                listTeachClasses = headCourse.TeachClassIds == null ? new List<string>() : headCourse.TeachClassIds;
                if (listCourse == null)
                {
                    isValide = false;
                    return isValide;
                }
                // The four accumulators start as List<string> so they can be filled through casts;
                // Distinct replaces them only after the loop.
                IEnumerable<string> classIds = new List<string>();
                IEnumerable<string> classRoomIds = new List<string>();
                IEnumerable<string> techerIds = new List<string>();
                IEnumerable<string> teachClassIds = new List<string>();
                foreach (CourseInfo item in listCourse)
                {
                    if (item.AdminClassIds != null)
                    {
                        (classIds as List<string>).AddRange(item.AdminClassIds);
                    }
                    if (item.ClassRoomId != null)
                    {
                        (classRoomIds as List<string>).AddRange(item.ClassRoomId);
                    }
                    if (item.TeacherId != null)
                    {
                        (techerIds as List<string>).AddRange(item.TeacherId);
                    }
                    if (item.TeachClassIds != null)
                    {
                        (teachClassIds as List<string>).AddRange(item.TeachClassIds);
                    }
                }
                classIds = classIds.Distinct();
                classRoomIds = classRoomIds.Distinct();
                techerIds = techerIds.Distinct();
                teachClassIds = teachClassIds.Distinct();
                {
                    // Intersect yields each shared id once, so a check passes only when its count
                    // equals the head list's length. Head teachers T1 and T2 against cell teachers
                    // T1 give 1 against 2 and fail; a head list holding the same id twice also
                    // fails this way.
                    cdQty = adminClassHead.Intersect(classIds).Count();
                    crQty = classRoomIdsHead.Intersect(classRoomIds).Count();
                    tQty = teacherIdHead.Intersect(techerIds).Count();
                    tcQty = listTeachClasses.Intersect(teachClassIds).Count();
                    if (cdQty != adminClassHead.Count() || crQty != classRoomIdsHead.Count() || tQty != teacherIdHead.Count() || tcQty != listTeachClasses.Count())
                    {
                        isValide = false;
                    }
                }
            }

            // These Clear calls empty only copies: headCourse builds a new list on each read of
            // AdminClassIds, TeachClassIds, ClassRoomId and TeacherId.
            if (adminClassHead != null)
            {
                adminClassHead.Clear(); adminClassHead = null;
            }
            if (classRoomIdsHead != null)
            {
                classRoomIdsHead.Clear(); classRoomIdsHead = null;
            }
            if (listTeachClasses != null)
            {
                listTeachClasses.Clear(); listTeachClasses = null;
            }
            if (teacherIdHead != null)
            {
                teacherIdHead.Clear(); teacherIdHead = null;
            }
            return isValide;
        }


        /// <summary>
        /// 根据拖入格子，返回满足硬相斥的原因信息列表
        /// 不会处理班级约束，至此只用于查看课程冲突的对象
        /// </summary>
        /// <param name="citementity"></param>
        /// <param name="dragitem"></param>
        /// <returns></returns>
        public IEnumerable<ReasonInfo> SearchReasonsByOneLattice(CourseItemEntity citementity,
            CourseInfo dragitem)
        {
            // Returns null when dragitem is null. Otherwise it returns reasons from a same-course
            // check plus the stored results for the cell's week, weekday, time type and section,
            // each check adding its own ReasonInfo entries to one list.
            if (dragitem == null)
                return null;

            List<ReasonInfo> list = new List<ReasonInfo>();

            string termId = CommonConst.TermId;
            //规则1   判断是否为同一教学班
            CourseInfo pCourse = citementity.Courses.FirstOrDefault();
            // Rule 1 fires when both courses share a teach class and the source has no GroupId or
            // the same one. The reason carries the source course's own week and position.
            if (pCourse != null && pCourse.TeachClassId == dragitem.TeachClassId)
            {
                if (pCourse.GroupId == null || (pCourse.GroupId != null && pCourse.GroupId == dragitem.GroupId))
                {
                    ReasonInfo rea = new ReasonInfo();
                    rea.Knob = pCourse.Section;
                    rea.Week = pCourse.Week;
                    rea.TimeType = pCourse.TimeType;
                    rea.WeekDay = pCourse.WeekDay;
                    rea.Reasons = new List<string> { "同一门课程" };
                    list.Add(rea);
                }
            }
            //规则2，3，6
            //加载预排表数据，筛选，排除被锁定的无关课程（其他班级、）
            List<ScheduleResult> result = new List<ScheduleResult>();
            // Stored results for the cell are loaded and converted to ScheduleResult; a null
            // conversion leaves result empty rather than null.
            List<CourseInfo> listInfo = daoServiceMiddleCourseGrid.QueryResultOneWeekByLattic(termId,
                citementity.WeekDay, (int)citementity.TimeType, citementity.Section, citementity.WeekId);
            IEnumerable<ScheduleResult> desList = null;
            desList = DataTypeConvertHelper.ConvertToScheduleResult(listInfo);
            if (desList != null)
            {
                result.AddRange(desList);
            }
            listInfo.Clear();
            //过滤相同一门课程
            if (pCourse != null)
            {
                // Rows of the same dimension are filtered only when the cell holds a course, using
                // the globally selected view level and object.
                RemoveSameDimensionArrangesForConflicts(null, result, (ViewLevelEnum)CommonConst.ViewLevel,
                    CommonConst.SelectedObjectID);
            }


            if (result != null)
            {
                //判断预定的课程是不是自己预定的，是删除
                string currentUserId = CommonConst.UserId;
                // The current user's own reservations (lockType 2 with no subsection id or the
                // text NULL) are dropped so they do not count as conflicts. i is decremented after
                // each removal so the next item, shifted into the same index, is not skipped.
                for (int i = 0; i < result.Count; i++)
                {
                    ScheduleResult item = result[i];
                    if (item.lockType == 2) //预定
                    {
                        if (string.IsNullOrEmpty(item.subsectionId) || item.subsectionId == "NULL")
                        {
                            if (item.userId == currentUserId)//不显示当前用户自己预定的
                            {
                                result.Remove(item);
                                i--;
                                continue;
                            }
                        }
                    }
                }

                // listids carries the dragged course's object ids into the forbidden-time check
                // below.
                List<string> listids = new List<string>();
                listids.AddRange(dragitem.ObjectIds);


                //规则3 教学班群内时间上兼容
                //规则2 教学班群内资源上不冲突
                //规则6 同一预排时间内的班级节次冲突
                List<ConflictInfo> conflicts =
                    sc.IsConflictsOnSameTime(termId, result.ToList(), dragitem, true);
                // Each sc check returns ConflictInfo entries that are converted to ReasonInfo and
                // appended in the order the rules run.
                List<ReasonInfo> cs = DataTypeConvertHelper.ConvertToReasonInfos(conflicts);
                list.AddRange(cs);

                //规则4  不排除的教师
                List<ConflictInfo> conflict = sc.CheckExcludeTeachers(termId, result, dragitem);
                List<ReasonInfo> ct = DataTypeConvertHelper.ConvertToReasonInfos(conflict);
                list.AddRange(ct);

                //规则5 检诊禁排
                List<ConflictInfo> cts = sc.ChecklistForbidding(termId, citementity.ViewLevel,
                    listids, result, CommonConst.SelectWeek, dragitem);
                List<ReasonInfo> lis = DataTypeConvertHelper.ConvertToReasonInfos(cts);
                list.AddRange(lis);
                //周历锁定的控制
                List<ReasonInfo> listt = sc.CheckWeekClandarBan(citementity, dragitem);
                // The week calendar check returns ReasonInfo directly, so it needs no conversion.
                list.AddRange(listt);
                return list;
            }
            return null;
        }

        /// <summary>
        /// Doubles each single quote so an id placed inside the quoted where clause stays one
        /// literal, e.g. a'b becomes a''b; null passes through as null.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
