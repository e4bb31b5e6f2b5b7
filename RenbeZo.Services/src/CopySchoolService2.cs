/*
 * Copies a term's timetable rows from one source week into a list of target weeks, either per
 * teaching class (CourseCopySchool), per administrative class (BatchCopySchool) or for the
 * teaching classes picked in one view (CopySchoolByWeek). Each copy loads the term's unadjusted
 * rows, adds subsection week range, week type and hours, groups all rows by week, and picks the
 * source-week rows to copy, adding rows that share their GroupNo. Per target week it drops rows
 * whose odd/even rule or week range excludes that week and lets ManualScheduleService place the
 * rest against that week's existing rows. It then flattens the result, queues it with
 * BeginCopyArrangesOneWeek, closes the batch with EndCopyArrangesOneWeek and deletes the reserved
 * rows collected in listNewInsert. GetCourseInfoByWeek separately lists not-yet-scheduled courses,
 * one row per teaching class.
 */
using CommonHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.ServiceClient;
using RenbeZo.Dao;
using RenbeZo.Models.Enums;
using RenbeZo.Dao.DBModels;
using RenbeZo.Global;
namespace RenbeZo.Services
{
    public class CopySchoolService2 : ICopySchoolService
    {
        private const string Week = "Week";
        private const string WeekDay = "WeekDay";
        private const string Section = "Section";
        private const string Week_Type = "Week_Type";
        /// <summary>
        /// Every copy method hands its candidate rows to this instance to decide which of them can
        /// be inserted into a target week and to collect, by reference, rows whose ScheduleResultId
        /// is deleted at the end of the run.
        /// </summary>
        private ManualScheduleService ms = new ManualScheduleService();
        private ServiceLeftTree serviceLeftTree = new ServiceLeftTree();
        /// <summary>
        /// Each copy method sends every target week through this one field with
        /// BeginCopyArrangesOneWeek and then calls EndCopyArrangesOneWeek once, so the Begin calls
        /// and the End call of a run happen on the same service instance.
        /// </summary>
        private ServiceMiddleToolDao daoServiceMiddleTool = new ServiceMiddleToolDao();
        private ServiceMiddleCourseGridDao daoMiddleGrid = new ServiceMiddleCourseGridDao();
        private ShellService mShellService = new ShellService();
        /// <summary>
        /// 按班级统一调课,全部班级复制
        /// </summary>
        /// <param name="termId">学期Id</param>
        /// <param name="tacrhItems">要复制的班级</param>
        /// <param name="copyWeek">要复制的周</param>
        /// <param name="toWeekItems">要排的周</param>
        /// <returns></returns>
        public bool CourseCopySchool(string termId, List<string> tacrhItems, int copyWeek, List<int> toWeekItems)
        {
            // Stays false until the end of the method. Once the guards below are passed, the
            // method returns true unless an exception escapes; no failure inside the loops changes
            // the result.
            bool blresult = false;
            // Empty or null input means there is nothing to copy, and this counts as success, so
            // the caller gets true without any database work.
            if (tacrhItems == null || tacrhItems.Count == 0)
            {
                return true;
            }
            if (toWeekItems == null || toWeekItems.Count == 0)
            {
                return true;
            }
            Log.SaveAs(this.GetType(), "###218BatchCopySchool#时间= " + CommonConst.StrTimeNow);

            //获取当前学期的课表安排：
            List<CourseInfo> listCoursesAll = daoMiddleGrid.QueryMainGridKnobsTerm(termId, null).Where(M => M.isAdjust == 0).ToList();
            int iTotalRowCount = listCoursesAll.Count;

            List<CourseInfo> _listCourses = new List<CourseInfo>();
            for (int i = 0; i < iTotalRowCount; i++)
            {
                CourseInfo cinfo = listCoursesAll[i];
                // When the teaching class has a subsection for this week, its begin and end weeks,
                // week type and hours override the row's values. A WEEK_HOUR that fails to parse
                // becomes 0. Without a subsection the row keeps the values it was loaded with, and
                // FilterInsertCoursesByWeek later judges it by those values.
                PkSubsection psubsec = CommonDataHelper.GetSubsection(cinfo.TeachClassId, cinfo.Week);
                if (psubsec != null)
                {
                    cinfo.WeekBegin = psubsec.WEEK_BEGIN;
                    cinfo.WeekEnd = psubsec.WEEK_END;
                    cinfo.Week_Type = psubsec.WEEK_TYPE;
                    int x = 0;
                    Int32.TryParse(psubsec.WEEK_HOUR, out x);
                    cinfo.WeekHour = x;
                }
                _listCourses.Add(cinfo);
            }
            //1.分周收集课表记录：weekKey : 周次；weekValue : CourseInfo List
            Dictionary<int, List<CourseInfo>> _dictCourseArrange = CollectCoursesByweek(_listCourses);
            // Only rows of the source week whose TeachClassId is a key of CommonConst.DomainDic
            // can be copied. If none qualify, the method returns true before anything is queued.
            List<CourseInfo> _srcCourseList = _listCourses.Where(c => c.Week == copyWeek && CommonConst.DomainDic.ContainsKey(c.TeachClassId)).ToList();
            if (_srcCourseList == null || _srcCourseList.Count() < 1)
            {
                return true;
            }

            // Shared across all teaching classes and all target weeks of this call, so a combined
            // row is queued at most once per slot and week for the whole run.
            Dictionary<string, CourseInfo> dictTempCache = new Dictionary<string, CourseInfo>();
            List<CourseInfo> listNewInsert = new List<CourseInfo>();

            int copyCons = 0;
            foreach (string tcid in tacrhItems)
            {
                if (_srcCourseList != null && _srcCourseList.Count() >= 1)
                {
                    foreach (int itW in toWeekItems)
                    {
                        List<CourseInfo> invalidLit = null;
                        int W = itW; //1.获取到要复制到的周
                        //2.拿到这个要复制周的课表记录list
                        List<CourseInfo> _ori = new List<CourseInfo>();
                        if (_dictCourseArrange.ContainsKey(W))
                        {
                            _ori = _dictCourseArrange[W];
                        }
                        //获取所有的要复制班级的行  
                        List<CourseInfo> _listBusy = _srcCourseList.Where(n => n.TeachClassId == tcid).ToList();
                        if (_listBusy.Count >= 1)
                        {
                            // _listBusy already holds only rows of tcid, so the GroupNo pass in
                            // FilterCourseInfoByTcIds can only bring back rows from this same
                            // list. Rows of other teaching classes are not added here.
                            _listBusy = FilterCourseInfoByTcIds(_listBusy, new List<string> { tcid });

                            // FilterInsertCoursesByWeek removes rows from the list it gets, so it
                            // is given a copy. The removal then cannot reach _listBusy.
                            invalidLit = FilterInsertCoursesByWeek(_listBusy.ToList(), copyWeek, W);
                            if (invalidLit != null && invalidLit.Count >= 1)
                            {
                                // Passes this week's existing rows and the teaching-class view.
                                // The returned rows are the ones to be inserted, and rows
                                // collected into listNewInsert are deleted after all weeks are
                                // queued.
                                invalidLit = ms.SearchInsertCourse_BatchAutocopy2(invalidLit, _ori, W, ViewLevelEnum.TeachClass, tcid, ref listNewInsert).ToList();
                                // Rows with more than one child in CouserInfos are replaced by
                                // those children before deduplication, so the dedup key is built
                                // from child rows.
                                invalidLit = GetCompletelyPendingCourses(invalidLit);
                                if (invalidLit.Count > 0)
                                {
                                    string combineKey = @"{0}-{1}-{2}-{3},{4}";
                                    for (int k = 0; k < invalidLit.Count; k++)
                                    {
                                        CourseInfo ifo = invalidLit[k];
                                        // Only rows shared by two or more administrative classes
                                        // are deduplicated. For example, W=5, WeekDay 3, Section 2
                                        // and TimeType 1 for teaching class TC1 give the key
                                        // "5-3-2-1,TC1". A second row with that key is removed,
                                        // and k-- keeps the loop on the element that moved into
                                        // position k.
                                        if (ifo.AdminClassIds.Count >= 2)
                                        {
                                            string combinestr = string.Format(combineKey, W, ifo.WeekDay, ifo.Section, (int)ifo.TimeType, ifo.TeachClassId);
                                            if (dictTempCache.ContainsKey(combinestr)) { invalidLit.RemoveAt(k); k--; continue; }
                                            else { dictTempCache.Add(combinestr, ifo); }
                                        }
                                    }
                                }
                                // Queued even when deduplication left the list empty. The list is
                                // cleared afterwards so the next target week starts with a fresh
                                // candidate list.
                                daoServiceMiddleTool.BeginCopyArrangesOneWeek(invalidLit, W);
                                if (invalidLit != null) { invalidLit.Clear(); }
                            }
                        }
                    }
                }
            }
            // Read before EndCopyArrangesOneWeek and used only for the closing log line.
            copyCons = daoServiceMiddleTool.GetCopySQL().Count();

            // Called once after every teaching class and week has been queued. This method closes
            // the batch before deleting the reserved rows.
            daoServiceMiddleTool.EndCopyArrangesOneWeek(null);
            //删除预定数据
            if (listNewInsert.Count > 0)
            {
                var batchList = listNewInsert.Select(c =>
                    {
                        return c.ScheduleResultId;
                    }).ToList();
                bool isSucReadd = false;
                // Deletes the reserved rows by ScheduleResultId. A failure is only logged, and the
                // method still returns true.
                isSucReadd = GlobalModule.DeleteCourseByLits(batchList, true, false);
                if (!isSucReadd)
                {
                    Log.SaveAs(this.GetType(), "错误》》》按班级批量复制课表,删除预定数据失败。行：333");
                }
            }
            Log.SaveAs(this.GetType(), " 批量復制课表End，数据条数=" + copyCons + ",时间=" + CommonConst.StrTimeNow);
            blresult = true;
            // Clears the local collections. CollectCoursesByweek shares the same CourseInfo
            // objects, so the rows themselves are not changed.
            _listCourses.Clear();
            if (_dictCourseArrange != null) { _dictCourseArrange.Clear(); _dictCourseArrange = null; }
            return blresult;
        }
        /// <summary>
        /// 按班级统一调课
        /// </summary>
        /// <param name="termId">学期Id</param>
        /// <param name="classItems">要复制的班级</param>
        /// <param name="copyWeek">要复制的周</param>
        /// <param name="toWeekItems">要排的周</param>
        /// <returns></returns>
        public bool BatchCopySchool(string termId, List<string> classItems, int copyWeek, List<int> toWeekItems)
        {
            bool blresult = false;
            if (classItems == null || classItems.Count == 0)
            {
                return true;
            }
            if (toWeekItems == null || toWeekItems.Count == 0)
            {
                return true;
            }
            Log.SaveAs(this.GetType(), "###218BatchCopySchool#时间= " + CommonConst.StrTimeNow);
            
            //获取当前学期的课表安排：
            List<CourseInfo> listCoursesAll = daoMiddleGrid.QueryMainGridKnobsTerm(termId, null).Where(M => M.isAdjust == 0).ToList();
            int iTotalRowCount = listCoursesAll.Count;

            List<CourseInfo> _listCourses = new List<CourseInfo>();
            for (int i = 0; i < iTotalRowCount; i++)
            {
                CourseInfo cinfo = listCoursesAll[i];
                PkSubsection psubsec = CommonDataHelper.GetSubsection(cinfo.TeachClassId, cinfo.Week);
                if (psubsec != null)
                {
                    cinfo.WeekBegin = psubsec.WEEK_BEGIN;
                    cinfo.WeekEnd = psubsec.WEEK_END;
                    cinfo.Week_Type = psubsec.WEEK_TYPE;
                    int x = 0;
                    Int32.TryParse(psubsec.WEEK_HOUR, out x);
                    cinfo.WeekHour = x;
                }
                _listCourses.Add(cinfo);
            }
            //1.分周收集课表记录：weekKey : 周次；weekValue : CourseInfo List
            Dictionary<int, List<CourseInfo>> _dictCourseArrange = CollectCoursesByweek(_listCourses);
            // As in CourseCopySchool, only source-week rows whose TeachClassId is a key of
            // DomainDic are copied.
            List<CourseInfo> _srcCourseList = _listCourses.Where(c => c.Week == copyWeek && CommonConst.DomainDic.ContainsKey(c.TeachClassId)).ToList();
            if (_srcCourseList == null || _srcCourseList.Count() < 1)
            {
                return true;
            }
            // Deduplication state shared across all classes and weeks. A teaching class that
            // serves several administrative classes would otherwise be queued again for each of
            // those classes in the same slot.
            Dictionary<string, CourseInfo> dictTempCache = new Dictionary<string, CourseInfo>();
            List<CourseInfo> listNewInsert = new List<CourseInfo>();

            int copyCons = 0;
            foreach (string classid in classItems)
            {
                if (_srcCourseList != null && _srcCourseList.Count() >= 1)
                {
                    foreach (int itW in toWeekItems)
                    {
                        List<CourseInfo> invalidLit = null;
                        int W = itW; //1.获取到要复制到的周
                        //2.拿到这个要复制周的课表记录list
                        List<CourseInfo> _ori = new List<CourseInfo>();
                        if (_dictCourseArrange.ContainsKey(W))
                        {
                            _ori = _dictCourseArrange[W];
                        }

                        //获取所有的要复制班级的行  
                        List<CourseInfo> _listBusy = _srcCourseList.Where(c => CommonDataHelper.ViewLevelObject(classid, ViewLevelEnum.Class, c)).ToList();
                        if (_listBusy.Count >= 1)
                        {
                            //需要过滤行政班的数据-->即过滤相关的教学班
                            List<string> waitFiterTcIds = _listBusy.Select(c => c.TeachClassId).Distinct().ToList();
                            _listBusy = FilterCourseInfoByTcIds(_listBusy, waitFiterTcIds);

                            // Given a copy because the week filter removes rows in place.
                            // _listBusy is rebuilt for every target week anyway.
                            invalidLit = FilterInsertCoursesByWeek(_listBusy.ToList(), copyWeek, W);
                            if (invalidLit != null && invalidLit.Count >= 1)
                            {
                                // The only difference from CourseCopySchool here is the class view
                                // level and the class id passed to the placement search.
                                invalidLit = ms.SearchInsertCourse_BatchAutocopy2(invalidLit, _ori, W, ViewLevelEnum.Class, classid, ref listNewInsert).ToList();
                                invalidLit = GetCompletelyPendingCourses(invalidLit);
                                if (invalidLit.Count > 0)
                                {
                                    string combineKey = @"{0}-{1}-{2}-{3},{4}";
                                    for (int k = 0; k < invalidLit.Count; k++)
                                    {
                                        CourseInfo ifo = invalidLit[k];
                                        // Same key as in CourseCopySchool. The key holds the
                                        // TeachClassId and not classid, so two administrative
                                        // classes that share one teaching-class row in a slot
                                        // produce one key. Only the first class's copy is kept.
                                        if (ifo.AdminClassIds.Count >= 2)
                                        {
                                            string combinestr = string.Format(combineKey, W, ifo.WeekDay, ifo.Section, (int)ifo.TimeType, ifo.TeachClassId);
                                            if (dictTempCache.ContainsKey(combinestr)) { invalidLit.RemoveAt(k); k--; continue; }
                                            else { dictTempCache.Add(combinestr, ifo); }
                                        }
                                    }
                                }
                                daoServiceMiddleTool.BeginCopyArrangesOneWeek(invalidLit, W);
                                if (invalidLit != null) { invalidLit.Clear(); }
                            }
                        }
                    }
                }
            }

            // Counted before the batch is closed, for the closing log line only.
            copyCons = daoServiceMiddleTool.GetCopySQL().Count();

            daoServiceMiddleTool.EndCopyArrangesOneWeek(null);
            //删除预定数据
            if (listNewInsert.Count > 0)
            {
                var batchList = listNewInsert.Select(c =>
                    {
                        return c.ScheduleResultId;
                    }).ToList();
                bool isSucReadd = false;
                // A failed deletion of the reserved rows is only logged and does not change the
                // true result.
                isSucReadd = GlobalModule.DeleteCourseByLits(batchList, true, false);
                if (!isSucReadd)
                {
                    Log.SaveAs(this.GetType(), "错误》》》按班级批量复制课表,删除预定数据失败。行：333");
                }
            }
            Log.SaveAs(this.GetType(), " 批量復制课表End，数据条数=" + copyCons + ",时间=" + CommonConst.StrTimeNow);
            blresult = true;
            _listCourses.Clear();
            if (_dictCourseArrange != null) { _dictCourseArrange.Clear(); _dictCourseArrange = null; }
            return blresult;
        }
        /// <summary>
        /// 收集课表记录 按周进行收集
        /// </summary>
        /// <param name="lists"></param>
        /// <returns></returns>
        private Dictionary<int, List<CourseInfo>> CollectCoursesByweek(List<CourseInfo> lists)
        {
            // A null input gives an empty dictionary. Rows keep their input order inside each
            // week's list.
            Dictionary<int, List<CourseInfo>> dictResult = new Dictionary<int, List<CourseInfo>>();
            if (lists != null)
            {
                foreach (var rowlist in lists)
                {
                    int WeekKey = rowlist.Week;
                    if (!dictResult.ContainsKey(WeekKey))
                    {
                        List<CourseInfo> tmplist = new List<CourseInfo>();
                        dictResult.Add(WeekKey, tmplist);
                    }
                    var tempvalue = dictResult[WeekKey];
                    tempvalue.Add(rowlist);
                }
            }
            return dictResult;
        }
        /// <summary>
        /// 获取到当前周次的要复制的内容
        /// </summary>
        /// <param name="week">要复制的周</param>
        /// <param name="viewLevel">视图的类型</param>
        /// <param name="itemId">传过来的某个视图的ID如TeachClassId ,TeacherId,ClassId ...</param>
        /// <returns></returns>
        public IEnumerable<CourseInfo> GetCourseInfoByWeek(string termId, int week,
                                              ViewLevelEnum viewLevel, string itemId)
        {
            // Uses the term, week, view level and item to get unscheduled courses from
            // ManualScheduleService.
            List<CourseInfo> resultList = new List<CourseInfo>();
            List<CourseInfo> lists = new List<CourseInfo>();
            IEnumerable<CourseInfo> _multiOrBatch = ms.SearchNotScheduleCourse(termId, week.ToString(), itemId, viewLevel);
            if (_multiOrBatch != null)
            {
                foreach (CourseInfo itemC in _multiOrBatch)
                {
                    // Multi and Batch entries are replaced by their child rows and Single entries
                    // are kept as they are. Entries of any other TeachClassType are dropped.
                    if (itemC.TeachClassType == TeachClassTypeEnum.Multi || itemC.TeachClassType == TeachClassTypeEnum.Batch)
                    {
                        lists.AddRange(itemC.CouserInfos);
                    }
                    else if (itemC.TeachClassType == TeachClassTypeEnum.Single)
                    {
                        lists.Add(itemC);
                    }
                }
            }
            // Keeps rows that have a TeachClassId listed in CommonConst.AdminDomainTeachClassId
            // and whose isAdjust is not 1.
            lists = lists.Where(c => !string.IsNullOrEmpty(c.TeachClassId) &&
                        CommonConst.AdminDomainTeachClassId.Contains(c.TeachClassId) && c.isAdjust != 1).ToList();
            {
                // Returns one row per teaching class, the first in list order. For example, rows
                // TC1(a), TC2, TC1(b) give TC1(a) and TC2.
                List<string> hasAppendTeachClass = lists.Select(c => c.TeachClassId).Distinct().ToList();
                if (hasAppendTeachClass != null && hasAppendTeachClass.Count > 0)
                {
                    foreach (string courseId in hasAppendTeachClass)
                    {
                        CourseInfo updateCourse = lists.FirstOrDefault(c => c.TeachClassId == courseId);
                        if (updateCourse != null)
                        {
                            resultList.Add(updateCourse);
                        }
                    }
                }
                lists.Clear();
                return resultList;
            }
        }
        /// <summary>
        /// 复制后续周课表
        /// </summary>
        /// <param name="termId">学期Id</param>
        /// <param name="week">复制的周次</param>
        /// <param name="viewLevel">当前是哪个视图上的 班级视图还是教师视图</param>
        /// <param name="itemId">班级Id or 教师Id</param>
        /// <param name="tcItems">复制的教学班集合</param>
        /// <param name="toWeekItems">要复制到周次</param>
        /// <returns></returns>
        public bool CopySchoolByWeek(string termId, int week,
            ViewLevelEnum viewLevel, string itemId, List<string> tcItems, List<int> toWeekItems)
        {
            if (tcItems == null || tcItems.Count == 0)
            {
                return true;
            }
            if (toWeekItems == null || toWeekItems.Count == 0)
            {
                return true;
            }
            try
            {
                Log.SaveAs(this.GetType(), "####552CopySchoolByWeek#，时间=" + CommonConst.StrTimeNow);
                // This overload loads the term without the second argument used by the other two
                // copy methods, and it also keeps only unadjusted rows.
                List<CourseInfo> listCoursesAll = daoMiddleGrid.QueryMainGridKnobsTerm(termId).Where(M => M.isAdjust == 0).ToList();
                List<CourseInfo> _srcCopys = listCoursesAll.Where(c => c.Week == week).ToList();

                // Narrows the source week to the rows that belong to itemId in the given view,
                // such as a class or a teacher.
                _srcCopys = ManualScheduleService.FilterRowsByTCDimensionId2(_srcCopys, viewLevel, itemId);
                //为这些记录添加 WeekBegin、WeekEnd、Week_Type 信息
                foreach (CourseInfo tempCi in _srcCopys)
                {
                    // Unlike the other copy methods, only the source rows get subsection data
                    // here. The rows grouped into _classCourseArrange are the same objects, so
                    // these source rows show the updated values there as well.
                    PkSubsection _psJX01PK = CommonDataHelper.GetSubsection(tempCi.TeachClassId, tempCi.Week);
                    if (_psJX01PK != null)
                    {
                        tempCi.WeekBegin = _psJX01PK.WEEK_BEGIN;
                        tempCi.WeekEnd = _psJX01PK.WEEK_END;
                        tempCi.Week_Type = _psJX01PK.WEEK_TYPE;
                        int ii = 0;
                        Int32.TryParse(_psJX01PK.WEEK_HOUR, out ii);
                        tempCi.WeekHour = ii;
                    }
                }
                //1.分周收集课表记录：weekKey : 周次；weekValue : CourseInfo List
                Dictionary<int, List<CourseInfo>> _classCourseArrange = CollectCoursesByweek(listCoursesAll);
                // Keeps rows of the requested teaching classes plus any source row that shares
                // their GroupNo, done once before the week loop.
                _srcCopys = FilterCourseInfoByTcIds(_srcCopys, tcItems);
                List<CourseInfo> listNewInsert = new List<CourseInfo>();
                foreach (int _toWeek in toWeekItems)
                {
                    int W = _toWeek; //1.获取到要复制到的周
                    List<CourseInfo> invalidLit = null;
                    //2.拿到这个要复制周的课表记录list
                    List<CourseInfo> _ori = new List<CourseInfo>();
                    if (_classCourseArrange.ContainsKey(W))
                    {
                        _ori = _classCourseArrange[W];
                    }
                    // A fresh copy for every target week. The week filter removes rows in place,
                    // so without this copy rows dropped for one week would also be missing for the
                    // weeks after it.
                    List<CourseInfo> _copys = _srcCopys.ToList();
                    invalidLit = FilterInsertCoursesByWeek(_copys, week, W); //将将与要复制到的周冲突的记录筛选掉                   
                    //3.将源课表记录中包含到要复制的周次中的行挑选出来进行复制
                    invalidLit = ms.SearchInsertCourse_BatchAutocopy(invalidLit, _ori, W, ref listNewInsert).ToList();
                    invalidLit = GetCompletelyPendingCourses(invalidLit);
                    daoServiceMiddleTool.BeginCopyArrangesOneWeek(invalidLit, W);
                    if (invalidLit != null) { invalidLit.Clear(); }
                }

                //删除预定数据
                if (listNewInsert.Count > 0)
                {
                    var batchList = listNewInsert.Select(c =>
                    {
                        return c.ScheduleResultId;
                    }).ToList();
                    bool isSucReadd = false;
                    // Here the reserved rows are deleted before EndCopyArrangesOneWeek is called,
                    // which is the opposite order from the other two copy methods.
                    isSucReadd = GlobalModule.DeleteCourseByLits(batchList, true, false);
                    if (!isSucReadd)
                    {
                        Log.SaveAs(this.GetType(), "错误》》》按周复制课表，删除预定记录失败！行：614");
                    }
                }
                daoServiceMiddleTool.EndCopyArrangesOneWeek(null);
            }
            catch (Exception ex)
            {
                // Any exception in loading, filtering, queuing or deleting is logged and reported
                // as false.
                Log.SaveAs(this.GetType(), "按周复制异常", ex);
                return false;
            }
            Log.SaveAs(this.GetType(), "####624CopySchoolByWeek#，时间=" + CommonConst.StrTimeNow);

            return true;
        }
        #region  过滤班级
        /// <summary>
        /// Flattens the placement result. A null input gives an empty list and null rows are
        /// dropped. A row with more than one child in CouserInfos is replaced by all its children,
        /// while a row with zero or one child is kept as itself. For example, a parent with 3
        /// children yields 3 rows, but a parent with exactly 1 child yields the parent.
        /// </summary>
        private static List<CourseInfo> GetCompletelyPendingCourses(List<CourseInfo> listPendingCopys)
        {
            List<CourseInfo> result = new List<CourseInfo>();
            if (listPendingCopys == null) { return result; }
            foreach (CourseInfo c in listPendingCopys)
            {
                if (c != null)
                {
                    if (c.CouserInfos != null && c.CouserInfos.Count > 1)
                    {
                        result.AddRange(c.CouserInfos);
                    }
                    else
                    {
                        result.Add(c);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// 遍历listpending，将他们的周次属性（即是否是单双周等等）考虑进来，将与insert目标周冲突的courseInfo删掉
        /// </summary>
        /// <param name="listPending"></param>
        /// <param name="insertWeek"></param>
        /// <returns></returns>
        private static List<CourseInfo> FilterInsertCoursesByWeek(List<CourseInfo> listPending,
            int startWeek, int insertWeek)
        {
            // Changes and returns the same list. Null or empty input is returned as it is, and
            // null items are left in place.
            if (listPending == null || listPending.Count == 0)
            {
                return listPending;
            }
            for (int i = 0; i < listPending.Count; i++)
            {
                CourseInfo item = listPending[i];
                if (item != null)
                {
                    int WeekType = item.Week_Type;
                    // Week type 2 keeps a row only for odd target weeks. Week type 3, below, keeps
                    // it only for even target weeks.
                    if (WeekType == 2)
                    {
                        if (insertWeek % 2 != 1)
                        {
                            listPending.Remove(item);
                            i--;
                            continue;
                        }
                    }
                    else if (WeekType == 3)
                    {
                        if (insertWeek % 2 != 0)
                        {
                            listPending.Remove(item);
                            i--;
                            continue;
                        }
                    }
                    else if (WeekType == 4)
                    {
                        // Week type 4 keeps a row only when the target week has the same parity as
                        // the source week. For example, with startWeek 3 a target week of 8 is
                        // dropped and a target week of 7 is kept. Other week types have no parity
                        // rule.
                        if (insertWeek % 2 != startWeek % 2)
                        {
                            listPending.Remove(item);
                            i--;
                            continue;
                        }
                    }
                    // The week range is inclusive. With WeekBegin 1 and WeekEnd 16, target weeks 1
                    // to 16 pass and week 17 is removed. After a removal, i-- keeps the loop on
                    // the element that moved into position i.
                    if (insertWeek > item.WeekEnd || insertWeek < item.WeekBegin)
                    {
                        listPending.Remove(item);
                        i--;
                    }
                }
            }
            return listPending;
        }
        #endregion
        /// <summary>
        /// 过滤数据
        /// </summary>
        /// <param name="listCopys"></param>
        /// <param name="tcIds"></param>
        /// <returns></returns>
        private List<CourseInfo> FilterCourseInfoByTcIds(List<CourseInfo> listCopys, List<string> tcIds)
        {
            // Builds a new list and never changes listCopys. A null or empty tcIds gives an empty
            // result.
            List<CourseInfo> returnList = new List<CourseInfo>();
            if (tcIds == null || tcIds.Count == 0) { return returnList; }
            foreach (CourseInfo _copyItem in listCopys)
            {
                if (_copyItem != null)
                {
                    string teachClassId = _copyItem.TeachClassId;
                    // Matching uses string Equals, which is exact and case-sensitive. A row with a
                    // null TeachClassId never matches.
                    string filter = tcIds.FirstOrDefault(c => c.Equals(teachClassId));
                    if (!string.IsNullOrEmpty(filter))
                    {
                        returnList.Add(_copyItem);
                    }
                }
            }
            //把课统一的老师班级复制
            {
                // Collects the non-empty group numbers of the rows selected so far. A row from
                // anywhere in listCopys that shares one of them is added too, so rows of other
                // teaching classes in the same group are copied along. For example, tcIds {TC1}
                // with TC1 and TC9 both in group G7 returns both rows.
                List<string> listGroupCourseIds = returnList.Where(c => !string.IsNullOrEmpty(c.GroupNo))
                      .Select(c => c.GroupNo).Distinct().ToList();
                if (listGroupCourseIds != null && listGroupCourseIds.Count > 0)
                {
                    foreach (CourseInfo _copyItem in listCopys)
                    {
                        if (_copyItem != null)
                        {
                            string groupNo = _copyItem.GroupNo;
                            string filter = listGroupCourseIds.FirstOrDefault(c => !string.IsNullOrEmpty(c)
                                 && c.Equals(groupNo));
                            if (!string.IsNullOrEmpty(filter))
                            {
                                returnList.Add(_copyItem);
                            }
                        }
                    }
                    listGroupCourseIds.Clear();
                }
                // The group pass re-adds rows the first pass already chose, and Distinct removes
                // those repeats using CourseInfo equality before the list is returned.
                returnList = returnList.Distinct().ToList();
                return returnList;
            }
        }
    }
}
