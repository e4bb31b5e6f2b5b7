/*
 * Clears scheduled lessons in bulk and reports, for each dimension (administrative class, teacher,
 * classroom, course), how many lessons were cleared and which locked lessons were kept. LoadData
 * must run first. It caches the term's schedule rows from locked batches, plus the subset whose
 * teaching class is in CommonConst.AdminDomainTeachClassId, and GetItemsIds, GetItemObjectValues
 * and GetScheduleData all read that adminCourseItems cache; ClearData empties it again.
 * ClearSchool is the entry point: in the all-items case it first batch-deletes by week through
 * ServiceV8, then MainClearSchool narrows the cache by week, weekday and class group, splits the
 * rows into locked and unlocked, deletes the unlocked rows with SQL and drops them from the cache.
 * Per-dimension helpers turn locked rows into hint strings and counts, and the DataTable-based
 * helpers build the same kind of result from table rows.
 */
using CommonHelper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text;
using RenbeZo.Dao;
using RenbeZo.Dao.DBModels;
using RenbeZo.Global;
using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.Models.ClearSchool;
using RenbeZo.Models.Enums;
using RenbeZo.Models.System;
using RenbeZo.Models.View;
using RenbeZo.ServiceClient;

namespace RenbeZo.Services
{
    /// <summary>
    /// 封装清除课表相关方法
    /// </summary>
    public class ClearSchoolService : IClearSchoolService
    {
        private ServiceLeftTree slt = new ServiceLeftTree();
        /// <summary>
        /// Grid DAO asked in GetScheduleData whether operation records exist before the clear is
        /// committed; the second constructor can replace it.
        /// </summary>
        private ServiceMiddleCourseGridDao daoMiddleCourseGrid = new ServiceMiddleCourseGridDao();
        private InsertBatchDao daoBatch = new InsertBatchDao();
        private TermDao daoTerm = new TermDao();
        /// <summary>
        /// Every schedule row of the current term that LoadData read from locked batches; LoadData
        /// and ClearData reset it.
        /// </summary>
        private List<CourseInfo> allCourseItems;
        /// <summary>
        /// Rows of allCourseItems whose ClassId is in CommonConst.AdminDomainTeachClassId.
        /// GetItemsIds, GetItemObjectValues and GetScheduleData work on this cache, and
        /// GetScheduleData removes cleared rows from it, so it is null before LoadData and after
        /// ClearData.
        /// </summary>
        private List<CourseInfo> adminCourseItems;
        ShellService mShellService = new ShellService();

        /// <summary>
        /// 清除课表结果提示文本
        /// </summary>
        string returnStr = "{0}，第{1}周，{2}{3}第{4}节课被锁定，无法清除！";

        public ClearSchoolService() { }
        /// <summary>
        /// Lets a caller inject the grid DAO and the batch DAO instead of the default instances
        /// created by the field initializers, which run first and are then overwritten.
        /// </summary>
        public ClearSchoolService(ServiceMiddleCourseGridDao newMainGrid, InsertBatchDao newInsertBatch) 
        { 
            daoMiddleCourseGrid = newMainGrid;
            daoBatch = newInsertBatch;
        }

        /// <summary>
        /// Builds a fixed sample tree: an "all classes" node, then two intake nodes with major
        /// nodes under them, and class leaves tagged with the requested type. For
        /// TreeItemType.Teacher the same nodes are wrapped under two dimension roots, so the result
        /// has two top-level items instead of three.
        /// </summary>
        private IEnumerable<TreeItem> GetItemDataTest(TreeItemType type)
        {

            ObservableCollection<TreeItem> treeData = new ObservableCollection<TreeItem>();
            TreeItem tia = new TreeItem { TreeItemType = TreeItemType.AllItem, Display = "全部班级" };
            treeData.Add(tia);
            TreeItem ti1 = new TreeItem { Display = "2015春季招生", Children = new ObservableCollection<TreeItem>() };
            treeData.Add(ti1);
            TreeItem ti2 = new TreeItem { Display = "2014秋季招生", Children = new ObservableCollection<TreeItem>() };
            treeData.Add(ti2);
            TreeItem ti11 = new TreeItem { Display = "计算机基础", Children = new ObservableCollection<TreeItem>() };
            ti1.Children.Add(ti11);
            TreeItem ti111 = new TreeItem { Display = "交通系2013-1", TreeItemType = type, Children = new ObservableCollection<TreeItem>() };
            ti11.Children.Add(ti111);

            TreeItem ti114 = new TreeItem { Display = "java行政班1班", TreeItemType = type, Children = new ObservableCollection<TreeItem>() };
            ti11.Children.Add(ti114);
            TreeItem ti12 = new TreeItem { Display = "动漫设计", Children = new ObservableCollection<TreeItem>() };
            ti1.Children.Add(ti12);
            TreeItem ti121 = new TreeItem { Display = "2015动漫-1", TreeItemType = type, Children = new ObservableCollection<TreeItem>() };
            ti12.Children.Add(ti121);
            TreeItem ti122 = new TreeItem { Display = "2015动漫-2", TreeItemType = type, Children = new ObservableCollection<TreeItem>() };
            ti12.Children.Add(ti122);
            TreeItem ti21 = new TreeItem { Display = "计算机基础", Children = new ObservableCollection<TreeItem>() };
            ti2.Children.Add(ti21);
            TreeItem ti211 = new TreeItem { Display = "交通系2013-1", TreeItemType = type, Children = new ObservableCollection<TreeItem>() };
            ti21.Children.Add(ti211);

            if (type == TreeItemType.Teacher)
            {
                ObservableCollection<TreeItem> treeData2 = new ObservableCollection<TreeItem>();
                TreeItem ti0 = new TreeItem { Display = "行政线维度", Children = new ObservableCollection<TreeItem>() };
                treeData2.Add(ti0);
                TreeItem ti01 = new TreeItem { Display = "教学线维度", Children = new ObservableCollection<TreeItem>() };
                treeData2.Add(ti01);

                foreach (TreeItem item in treeData)
                {
                    // Each dimension root gets its own clone of every top-level node, including
                    // the "all classes" node, so the two subtrees hold separate objects.
                    ti0.Children.Add(item.Clone());
                    ti01.Children.Add(item.Clone());
                }
                return treeData2;
            }
            else
            {
                return treeData;
            }

        }

        /// <summary>
        /// Returns canned results from Get: AllItem yields four entries in the order class,
        /// classroom, teacher, course, and any other type yields a single entry for that type.
        /// </summary>
        private IEnumerable<ClearSchoolResultInfo> ClearSchoolTest(ClearSchoolParamInfo param)
        {
            if (param.ItemType == TreeItemType.AllItem)
            {
                return new List<ClearSchoolResultInfo>()
                {
                   Get(TreeItemType.AdminClass),
                   Get(TreeItemType.ClassRoom),
                   Get(TreeItemType.Teacher),
                   Get(TreeItemType.Course),
                };
            }

            return new List<ClearSchoolResultInfo>() { Get(param.ItemType) };
        }

        /// <summary>
        /// Fixed result of 1000 total, 120 cleared and 13 errors for any type; only the four known
        /// dimensions get three hint strings each, and any other type leaves ErrorHints empty.
        /// </summary>
        private ClearSchoolResultInfo Get(TreeItemType type)
        {
            ClearSchoolResultInfo info = new ClearSchoolResultInfo()
            {
                ErrorCount = 13,
                ItemType = type,
                TotalCount = 1000,
                TotalClearCount = 120,
            };

            info.ErrorHints = new List<string>();
            switch (type)
            {
                case TreeItemType.AdminClass:
                    info.ErrorHints.Add("123");
                    info.ErrorHints.Add("456");
                    info.ErrorHints.Add("789");
                    break;
                case TreeItemType.ClassRoom:
                    info.ErrorHints.Add("1234");
                    info.ErrorHints.Add("4567");
                    info.ErrorHints.Add("7890");
                    break;
                case TreeItemType.Teacher:
                    info.ErrorHints.Add("12345");
                    info.ErrorHints.Add("45678");
                    info.ErrorHints.Add("78901");
                    break;
                case TreeItemType.Course:
                    info.ErrorHints.Add("123456");
                    info.ErrorHints.Add("456789");
                    info.ErrorHints.Add("789012");
                    break;
                default:
                    break;
            }
            return info;
        }

        /// <summary>
        /// Entry point for a clear. Only the all-items case deletes rows through ServiceV8 for the
        /// selected weeks before the in-memory pass; if that delete reports failure, the method
        /// logs and returns null, so callers must handle null. Any other type goes straight to
        /// MainClearSchool.
        /// </summary>
        public IEnumerable<ClearSchoolResultInfo> ClearSchool(ClearSchoolParamInfo param)
        {
            IEnumerable<ClearSchoolResultInfo> results = null;
            if (param.ItemType == TreeItemType.AllItem)//删除数据库记录
            {
                bool isDeleteOK = new ServiceV8().BatchDeleteScheduleResults(param.ClearWeekItems);
                if (!isDeleteOK)
                {
                    Log.SaveAs(this.GetType(), "#237#一键清除课表操作 失败#");
                    // Returning here skips MainClearSchool, so the adminCourseItems cache and the
                    // client table stay untouched when the batch delete fails.
                    return null;
                }
            }

            // MainClearSchool rethrows any exception, so a failure here propagates to the caller
            // without the end log being written.
            results = MainClearSchool(param);

            // The logged delCount is the number of result entries, which GetScheduleData always
            // returns as four, not the number of deleted lessons; GetScheduleData writes the
            // number of deleted ids to its own log.
            Log.SaveAs(this.GetType(), "#242#一键清除课表操作 end#, delCount=" + results.Count() + ", clearIDs=" + DataHelper.ConcatListData(param.ClearIdItems) + "");

            return results;
        }

        /// <summary>
        /// Reads the teaching-to-administrative class mapping straight from ServiceLeftTreeDao on
        /// every call; nothing is cached here.
        /// </summary>
        public IEnumerable<PkTeachingAdminClassMiddle> GetAdminClassData()
        {
            ServiceLeftTreeDao instance = new ServiceLeftTreeDao();            
            return instance.GetPkTeachingAdminClassMiddle();
        }

        /// <summary>
        /// Fills the two caches for CommonConst.TermId. Both lists are first reset to empty, so an
        /// empty query result or an exception leaves empty lists rather than null or stale data.
        /// </summary>
        public void LoadData()
        {
            try
            {
                allCourseItems = new List<CourseInfo>();
                adminCourseItems = new List<CourseInfo>();

                List<CourseInfo> lock2 = ScheduleResultDao.GetScheduleResultByBatchLock(CommonConst.TermId);

                // Null or empty results keep both caches as the empty lists created above.
                if (lock2 == null || !lock2.Any())
                    return;

                allCourseItems = lock2;
                // Restricts the working set to rows whose teaching class id is listed in
                // CommonConst.AdminDomainTeachClassId; all later lookups and clears see only these
                // rows.
                var result = lock2.Where(item => CommonConst.AdminDomainTeachClassId.Contains(item.ClassId)).ToList();
                adminCourseItems = result;

            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a failed load looks to callers like a term
                // with nothing to clear.
                Log.SaveAs(this.GetType(), "###打开批量清除时加载数据出错###", ex);
            }

        }

        /// <summary>
        /// Empties and nulls both caches; after this, GetItemsIds returns an empty list, while
        /// GetItemObjectValues with null ids and GetScheduleData need LoadData to run again.
        /// </summary>
        public void ClearData()
        {
            if (allCourseItems != null)
            {
                allCourseItems.Clear(); allCourseItems = null;
            }
            if (adminCourseItems != null)
            {
                adminCourseItems.Clear(); adminCourseItems = null;
            }

        }

        /// <summary>
        /// Collects every id of one dimension referenced by the cached rows, for example all
        /// teacher ids. A row with teachers {T1,T2} and another with {T2,""} give [T1,T2] once
        /// blanks are removed and duplicates merged. Other types, or a null cache, give an empty
        /// list.
        /// </summary>
        public List<string> GetItemsIds(TreeItemType type)
        {
            List<string> itemIds = new List<string>();
            if (adminCourseItems != null)
            {
                foreach (CourseInfo info in adminCourseItems)
                {
                    switch (type)
                    {
                        case TreeItemType.AdminClass:
                            itemIds.AddRange(info.AdminClassIds);
                            break;
                        case TreeItemType.ClassRoom:
                            itemIds.AddRange(info.ClassRoomId);
                            break;
                        case TreeItemType.Course:
                            // A course is a single id per row, unlike the other dimensions, which
                            // carry id collections.
                            itemIds.Add(info.CourseId);
                            break;
                        case TreeItemType.Teacher:
                            itemIds.AddRange(info.TeacherId);
                            break;
                        default:
                            break;
                    }
                }

                if (itemIds.Any())
                {
                    // Blank and whitespace ids are dropped before Distinct, so an empty id never
                    // appears as a selectable item.
                    itemIds.RemoveAll(string.IsNullOrWhiteSpace);
                    itemIds = itemIds.Distinct().ToList();
                }
            }
            return itemIds;
        }

        /// <summary>
        /// Produces one display item per (dimension object, teaching class) pair, with names
        /// resolved through CommonDataHelper. Because itemIds is a params array, calling with no
        /// ids passes an empty array and takes the else branch, returning an empty list; only an
        /// explicit null lists every object found in the cache.
        /// </summary>
        public IEnumerable<ClearSchoolItemInfo> GetItemObjectValues(TreeItemType itemType, params string[] itemIds)
        {
            List<ClearSchoolItemInfo> clearSchoolItems = new List<ClearSchoolItemInfo>();
            // This branch reads adminCourseItems without a null check, so LoadData must have run.
            if (itemIds == null)
            {
                List<CourseInfo> allData = new List<CourseInfo>();
                // Rows are cloned once per id they reference, so a lesson shared by classes A and
                // B appears once under A and once under B after grouping; ViewObjectId carries the
                // id being grouped on.
                foreach (CourseInfo info in adminCourseItems)
                {
                    switch (itemType)
                    {
                        case TreeItemType.AdminClass:
                            foreach (string key in info.AdminClassIds)
                            {
                                CourseInfo m = info.Clone();
                                m.ViewObjectId = key;
                                allData.Add(m);
                            }
                            break;
                        case TreeItemType.ClassRoom:
                            foreach (string key in info.ClassRoomId)
                            {
                                CourseInfo m = info.Clone();
                                m.ViewObjectId = key;
                                allData.Add(m);
                            }
                            break;
                        case TreeItemType.Course:
                            CourseInfo m2 = info.Clone();
                            m2.ViewObjectId = info.CourseId;
                            allData.Add(m2);
                            break;
                        case TreeItemType.Teacher:
                            foreach (string key in info.TeacherId)
                            {
                                CourseInfo m = info.Clone();
                                m.ViewObjectId = key;
                                allData.Add(m);
                            }
                            break;
                        default:
                            break;
                    }
                }

                // Groups the expanded rows by dimension id; each group's name is looked up once
                // and reused for all of its teaching classes.
                List<IGrouping<string, CourseInfo>> lstIgroup = allData.ToLookup(m => m.ViewObjectId).ToList();

                foreach (IGrouping<string, CourseInfo> m in lstIgroup) //每一维选项Group
                {
                    string id = m.Key;
                    string name = string.Empty;
                    switch (itemType)
                    {
                        case TreeItemType.AdminClass:
                            name = CommonDataHelper.GetAdminClassName(id);
                            break;
                        case TreeItemType.ClassRoom:
                            name = CommonDataHelper.GetClassRoomName(id, true);
                            break;
                        case TreeItemType.Teacher:
                            name = CommonDataHelper.GetTeacherName(id);
                            break;
                        case TreeItemType.Course:
                            name = CommonDataHelper.GetCourseName(id);
                            break;
                        default:
                            break;
                    }

                    // A second grouping by ClassId gives one item per teaching class: with A's
                    // rows in classes C1, C1 and C2, two items are produced for A.
                    List<IGrouping<string, CourseInfo>> lgByClsId = m.ToLookup(n => n.ClassId).ToList();  //根据班级Group

                    foreach (IGrouping<string, CourseInfo> m2 in lgByClsId) //每个班级出数据
                    {
                        ClearSchoolItemInfo item = new ClearSchoolItemInfo();
                        item.ItemType = itemType;
                        item.ItemId = id;
                        item.ItemName = name;

                        // Only the first row of a class group supplies the class name and id; the
                        // remaining rows of that group add nothing to the item.
                        CourseInfo cI = m2.First();

                        item.AdminClassName = cI.TeachingClassName;
                        item.TeachClassId = cI.ClassId;

                        clearSchoolItems.Add(item);
                    }


                }
            }
            else
            {
                // Duplicate requested ids are merged so each object is listed once.
                itemIds = itemIds.Distinct().ToArray();
                foreach (var itemId in itemIds)
                {
                    List<CourseInfo> schedules = new List<CourseInfo>();
                    string name = string.Empty;
                    switch (itemType)
                    {
                        case TreeItemType.AdminClass:
                            name = CommonDataHelper.GetAdminClassName(itemId);
                            // Teaching-class membership is tested against each row's id
                            // collection, so a row serving several administrative classes matches
                            // each of them.
                            schedules = adminCourseItems.Where(item => item.AdminClassIds.Contains(itemId)).ToList();
                            break;
                        case TreeItemType.ClassRoom:
                            name = CommonDataHelper.GetClassRoomName(itemId, true);
                            schedules = adminCourseItems.Where(item => item.ClassRoomId.Contains(itemId)).ToList();
                            break;
                        case TreeItemType.Teacher:
                            name = CommonDataHelper.GetTeacherName(itemId);
                            schedules = adminCourseItems.Where(item => item.TeacherId.Contains(itemId)).ToList();
                            break;
                        case TreeItemType.Course:
                            name = CommonDataHelper.GetCourseName(itemId);
                            // Courses match by exact id because each row holds one course id.
                            schedules = adminCourseItems.Where(item => item.CourseId == itemId).ToList();
                            break;
                        default:
                            // For an unknown type, schedules stays empty and nothing is added for
                            // that id.
                            break;
                    }

                    List<IGrouping<string, CourseInfo>> lgByClsId = schedules.ToLookup(n => n.ClassId).ToList();  //根据班级Group

                    foreach (IGrouping<string, CourseInfo> m2 in lgByClsId) //每个班级出数据
                    {
                        ClearSchoolItemInfo item = new ClearSchoolItemInfo();
                        item.ItemType = itemType;
                        item.ItemId = itemId;
                        item.ItemName = name;

                        CourseInfo cI = m2.First();

                        item.AdminClassName = cI.TeachingClassName;
                        item.TeachClassId = cI.ClassId;

                        clearSchoolItems.Add(item);
                    }
                }
            }

            return clearSchoolItems;
        }

        /// <summary>
        /// Thin wrapper over GetScheduleData; exceptions are rethrown to ClearSchool.
        /// </summary>
        public IEnumerable<ClearSchoolResultInfo> MainClearSchool(ClearSchoolParamInfo param)
        {
            try
            {
                return GetScheduleData(param);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /*获取批量清除课表的界面上显示的数据*/
        private List<ClearSchoolResultInfo> GetScheduleData(ClearSchoolParamInfo param)
        {
            // Always returns these four result objects in the order class, teacher, classroom,
            // course; only the ones chosen by param.ItemType get filled, and the others keep their
            // constructor defaults.
            List<ClearSchoolResultInfo> lst = new List<ClearSchoolResultInfo>();

            /*批量清除课表时的结果数据结构*/
            ClearSchoolResultInfo infoClass = new ClearSchoolResultInfo();
            infoClass.ItemType = TreeItemType.AdminClass;
            lst.Add(infoClass);
            ClearSchoolResultInfo infoTeacher = new ClearSchoolResultInfo();
            infoTeacher.ItemType = TreeItemType.Teacher;
            lst.Add(infoTeacher);

            ClearSchoolResultInfo infoClassRoom = new ClearSchoolResultInfo();
            infoClassRoom.ItemType = TreeItemType.ClassRoom;
            lst.Add(infoClassRoom);

            ClearSchoolResultInfo infoCourse = new ClearSchoolResultInfo();
            infoCourse.ItemType = TreeItemType.Course;
            lst.Add(infoCourse);


            // Filtering produces a new list, so adminCourseItems itself changes only in the
            // RemoveAll step below. ClearWeekItems and ClearWeekDays must be non-null, and a row
            // must match both a week and a weekday, e.g. week 3 with weekdays {1,2} keeps only
            // Monday and Tuesday lessons of week 3.
            List<CourseInfo> allData = adminCourseItems;
            allData = allData.Where(item => param.ClearWeekItems.Contains(item.Week) && param.ClearWeekDays.Contains(item.WeekDay)).ToList();
            if (param.ItemType != TreeItemType.AllItem)
            {
                // 目前只有在右侧菜单"班级"，右击菜单清除课表时 param.ItemType == TreeItemType.AdminClass
                //重要：如果班级有分班，则清除思想、英语、小班课时，需要清除该班级下所有课表

                List<string> allClassIds = new List<string>();
                List<string> clearIds = param.ClearIdItems;
                clearIds = clearIds.Distinct().ToList();
                // Each requested teaching class is expanded to its whole group: if T1 has
                // PK_GROUP_ID G and T2 and T3 share G in DicTeachClass, clearing T1 clears T1, T2
                // and T3. Ids unknown to GetTeachClass are kept as given.
                foreach (string item in clearIds)
                {
                    PkTeachClass info = CommonDataHelper.GetTeachClass(item);

                    if (info != null)
                    {
                        if (string.IsNullOrEmpty(info.PK_GROUP_ID))
                        {
                            allClassIds.Add(item);
                        }
                        else
                        {
                            allClassIds.AddRange(
                                CommonDataHelper.DicTeachClass.Select(n => n.Value)
                                .Where(cl => cl.PK_GROUP_ID == info.PK_GROUP_ID).Select(cl => cl.ID));
                        }
                    }
                    else
                    {
                        allClassIds.Add(item);
                    }
                }

                // Groups can overlap with ids that were also requested directly, so duplicates are
                // merged before matching rows.
                allClassIds = allClassIds.Distinct().ToList();


                allData = allData.Where(item => allClassIds.Contains(item.ClassId)).ToList();
            }

            List<CourseInfo> lockItems = new List<CourseInfo>();
            List<CourseInfo> unlockItems = new List<CourseInfo>();

            // Rows with LockType greater than 1 are kept and reported; LockType 0 or 1 counts as
            // unlocked and is deleted below.
            foreach (CourseInfo item in allData)
            {
                if (item.LockType > 1)
                {
                    lockItems.Add(item);
                }
                else
                {
                    unlockItems.Add(item);
                }
            }

            // An ItemType outside these five cases fills none of the result objects, but the
            // unlocked rows are still deleted below.
            switch (param.ItemType)
            {
                case TreeItemType.AllItem: //清除全部班级、老师、教室、课程课表时，处理
                    GetClassClearData(infoClass, lockItems, unlockItems);
                    GetTeacherClearData(infoTeacher, lockItems, unlockItems);
                    GetClassRoomClearData(infoClassRoom, lockItems, unlockItems);
                    GetCourseClearData(infoCourse, lockItems, unlockItems);
                    break;
                case TreeItemType.AdminClass:
                    GetClassClearData(infoClass, lockItems, unlockItems);
                    break;
                case TreeItemType.Teacher:
                    GetTeacherClearData(infoTeacher, lockItems, unlockItems);
                    break;
                case TreeItemType.ClassRoom:
                    GetClassRoomClearData(infoClassRoom, lockItems, unlockItems);
                    break;
                case TreeItemType.Course:
                    GetCourseClearData(infoCourse, lockItems, unlockItems);
                    break;
            }

            // A lesson can appear in several rows, so ids are made distinct to issue one delete
            // per schedule result.
            List<string> lstIds = unlockItems.Select(item => item.ScheduleResultId).Distinct().ToList();

            string sqlDelStr = "delete from PK_SCHEDULE_RESULTS_CLIENT where ID = '{0}' ";// 客户端的课

            List<string> lstSql = new List<string>();
            foreach (string item in lstIds)
            {
                // Single quotes in the id are doubled to keep the string literal intact, and a
                // null id becomes an empty string.
                lstSql.Add(string.Format(sqlDelStr, (item ?? string.Empty).Replace("'", "''")));
            }
            // The statements go out as one batch through GlobalModule at below-normal thread
            // priority.
            GlobalModule.ExecuteArrayCourseByLits(lstSql, true, System.Threading.ThreadPriority.BelowNormal);

          
            // The check runs before the commit below, and its answer is only written to the log.
            bool b = daoMiddleCourseGrid.QueryOperateHasRecord(null);//清除课表之前，是否可以记录

            ScheduleResultDao dao = new ScheduleResultDao();
            // The operation commit is skipped in the all-items case, which ClearSchool has already
            // handled through the ServiceV8 batch delete.
            if (param.ItemType != TreeItemType.AllItem)
            {
                dao.CommitScheduleOperate(lstIds, ScheduleResultOperateType.ClearScheduleResult);
            }

            // Cleared rows leave the cache so later calls to GetItemsIds, GetItemObjectValues and
            // this method no longer see them; locked rows stay.
            adminCourseItems.RemoveAll(item => lstIds.Contains(item.ScheduleResultId));

            Log.SaveAs(this.GetType(), " 清除课表，count=" + lstIds.Count + " ,清除前是否还有记录？" + b);
          
            return lst;
        }
        /// <summary>
        /// 获取批量清除课表时，按班级维度返回的结果
        /// </summary>
        /// <param name="infoClass"></param>
        /// <param name="lockItems"></param>
        /// <param name="unlockItems"></param>
        private void GetClassClearData(ClearSchoolResultInfo infoClass, List<CourseInfo> lockItems, List<CourseInfo> unlockItems)
        {
            // Reports locked lessons per administrative class. A locked row shared by classes A
            // and B yields a hint for each class, and hints are sorted by class, week, weekday,
            // time of day and section.
            List<string> lstClassId = new List<string>();
            List<CourseInfo> lstInfos = new List<CourseInfo>();
            foreach (CourseInfo item in lockItems)
            {
                foreach (string id in item.AdminClassIds)
                {
                    CourseInfo info = item.Clone();
                    info.ViewObjectId = id;
                    lstInfos.Add(info);
                }
            }

            //排序
            lstInfos = lstInfos.OrderBy(item => item.ViewObjectId).ThenBy(item => item.Week).ThenBy(item => item.WeekDay).ThenBy(item => item.TimeType).ThenBy(item => item.Section).ToList();

            foreach (CourseInfo item in lstInfos)
            {
                string name = CommonDataHelper.GetAdminClassName(item.ViewObjectId);
                // Placeholders in returnStr, in order: class name, week number, weekday text,
                // time-of-day text, section number.
                infoClass.ErrorHints.Add(string.Format(returnStr, name, item.Week, DataHelper.GetWeekDayStr(item.WeekDay), GetTimeTypeDescription((int)item.TimeType), item.Section));
                lstClassId.Add(item.ViewObjectId);
            }
            // ErrorCount counts distinct classes with at least one locked lesson, not locked rows.
            lstClassId = lstClassId.Distinct().ToList();

            infoClass.ErrorHints = infoClass.ErrorHints.Distinct().ToList();
            // TotalClearCount counts unlocked rows, so TotalCount mixes units: 10 unlocked rows
            // with locked lessons in classes A and B gives 10 + 2 = 12.
            infoClass.TotalClearCount = unlockItems.Count;
            infoClass.ErrorCount = lstClassId.Count;
            infoClass.TotalCount = infoClass.TotalClearCount + infoClass.ErrorCount;
        }
        /// <summary>
        /// 获取批量清除课表时，按老师维度返回的结果
        /// </summary>
        /// <param name="infoTeacher"></param>
        /// <param name="lockItems"></param>
        /// <param name="unlockItems"></param>
        private void GetTeacherClearData(ClearSchoolResultInfo infoTeacher, List<CourseInfo> lockItems, List<CourseInfo> unlockItems)
        {
            // Same counting rule as GetClassClearData, keyed by every teacher id on a locked row.
            List<string> lstTeacherId = new List<string>();

            ManualScheduleService mss = new ManualScheduleService();
            // Teacher names come from one query for the whole term; a null answer becomes an empty
            // list so the lookups below still run.
            ObservableCollection<KeyValueEntity> lstAll = mss.SearchAllTeacherInfo(CommonConst.TermId);

            if (lstAll == null) lstAll = new ObservableCollection<KeyValueEntity>();

            List<CourseInfo> lstInfos = new List<CourseInfo>();
            foreach (CourseInfo item in lockItems)
            {
                foreach (string id in item.TeacherId)
                {
                    CourseInfo info = item.Clone();
                    info.ViewObjectId = id;
                    lstInfos.Add(info);
                }
            }
            //排序
            lstInfos = lstInfos.OrderBy(item => item.ViewObjectId).ThenBy(item => item.Week).ThenBy(item => item.WeekDay).ThenBy(item => item.TimeType).ThenBy(item => item.Section).ToList();

            foreach (CourseInfo item in lstInfos)
            {
                string id = item.ViewObjectId;
                string name = string.Empty;
                // A teacher missing from that list produces a hint with an empty name instead of
                // failing.
                KeyValueEntity t = lstAll.FirstOrDefault(m => m.KeyId == id);
                if (t != null)
                {
                    name = t.DisplayName;
                }

                infoTeacher.ErrorHints.Add(string.Format(returnStr, name, item.Week, DataHelper.GetWeekDayStr(item.WeekDay), GetTimeTypeDescription((int)item.TimeType), item.Section));
                lstTeacherId.Add(id);
            }
            // ErrorCount is the number of distinct teachers, for example 3 locked rows all taught
            // by T1 count as 1.
            lstTeacherId = lstTeacherId.Distinct().ToList();


            infoTeacher.ErrorHints = infoTeacher.ErrorHints.Distinct().ToList();
            infoTeacher.TotalClearCount = unlockItems.Count;
            infoTeacher.ErrorCount = lstTeacherId.Count;
            infoTeacher.TotalCount = infoTeacher.TotalClearCount + infoTeacher.ErrorCount;
        }
        /// <summary>
        /// 获取批量清除课表时，按教室维度返回的结果
        /// </summary>
        /// <param name="infoClassRoom"></param>
        /// <param name="lockItems"></param>
        /// <param name="unlockItems"></param>
        private void GetClassRoomClearData(ClearSchoolResultInfo infoClassRoom, List<CourseInfo> lockItems, List<CourseInfo> unlockItems)
        {
            // Same counting rule as the class and teacher helpers, keyed by every classroom id on
            // a locked row.
            List<string> lstClassRoomId = new List<string>();

            // All classrooms are loaded once per call and searched linearly for each hint; a null
            // answer becomes an empty list.
            List<ClassRoomInfo> lstAll = ScheduleResultDao.GetAllClassrooms();

            if (lstAll == null) lstAll = new List<ClassRoomInfo>();

            List<CourseInfo> lstInfos = new List<CourseInfo>();
            foreach (CourseInfo item in lockItems)
            {
                foreach (string id in item.ClassRoomId)
                {
                    CourseInfo info = item.Clone();
                    info.ViewObjectId = id;
                    lstInfos.Add(info);
                }
            }
            //排序
            lstInfos = lstInfos.OrderBy(item => item.ViewObjectId).ThenBy(item => item.Week).ThenBy(item => item.WeekDay).ThenBy(item => item.TimeType).ThenBy(item => item.Section).ToList();

            foreach (CourseInfo item in lstInfos)
            {
                string id = item.ViewObjectId;
                string name = string.Empty;
                // An unmatched classroom id gives a hint with an empty name.
                ClassRoomInfo t = lstAll.FirstOrDefault(m => m.KeyId == id);
                if (t != null)
                {
                    name = t.Name;
                }

                infoClassRoom.ErrorHints.Add(string.Format(returnStr, name, item.Week, DataHelper.GetWeekDayStr(item.WeekDay), GetTimeTypeDescription((int)item.TimeType), item.Section));
                lstClassRoomId.Add(id);
            }
            lstClassRoomId = lstClassRoomId.Distinct().ToList();


            infoClassRoom.ErrorHints = infoClassRoom.ErrorHints.Distinct().ToList();
            infoClassRoom.TotalClearCount = unlockItems.Count;
            infoClassRoom.ErrorCount = lstClassRoomId.Count;
            infoClassRoom.TotalCount = infoClassRoom.TotalClearCount + infoClassRoom.ErrorCount;
        }
        /// <summary>
        /// 获取批量清除课表时，按课程维度返回的结果
        /// </summary>
        /// <param name="infoCourse"></param>
        /// <param name="lockItems"></param>
        /// <param name="unlockItems"></param>
        private void GetCourseClearData(ClearSchoolResultInfo infoCourse, List<CourseInfo> lockItems, List<CourseInfo> unlockItems)
        {
            // Uses each locked row once, with no cloning, because a row has a single course id;
            // the name comes from the row's own CourseName.
            List<string> lstCourseId = new List<string>();

            List<CourseInfo> lstInfos = lockItems;
            //排序
            lstInfos = lstInfos.OrderBy(item => item.CourseId).ThenBy(item => item.Week).ThenBy(item => item.WeekDay).ThenBy(item => item.TimeType).ThenBy(item => item.Section).ToList();

            foreach (CourseInfo item in lstInfos)
            {
                infoCourse.ErrorHints.Add(string.Format(returnStr, item.CourseName, item.Week, DataHelper.GetWeekDayStr(item.WeekDay), GetTimeTypeDescription((int)item.TimeType), item.Section));
                lstCourseId.Add(item.CourseId);
            }
            lstCourseId = lstCourseId.Distinct().ToList();


            // Identical hints, such as two locked rows of one course in the same slot, collapse
            // into one.
            infoCourse.ErrorHints = infoCourse.ErrorHints.Distinct().ToList();
            // ErrorCount is the number of distinct courses with locked rows; TotalCount adds the
            // unlocked row count.
            infoCourse.TotalClearCount = unlockItems.Count;
            infoCourse.ErrorCount = lstCourseId.Count;
            infoCourse.TotalCount = infoCourse.TotalClearCount + infoCourse.ErrorCount;
        }
        /// <summary>
        /// 获取课表基本辅助数据接口
        /// </summary>
        /// <param name="srcTable"></param>
        /// <returns></returns>
        private KeyValuePair<TreeItemType, string[]> GetOneDimensionTotalField(DataTable srcTable, TreeItemType type)
        {
            // Gathers the distinct ids of one dimension from a DataTable's comma-separated id
            // column. Rows "a,b" and "b,c" give {a,b,c}. For teachers the AdjuvantTeacherIds
            // column is appended to MajorTeacherIds, so assistants count too.
            string totalFieldName = "";
            switch (type)
            {
                case TreeItemType.AdminClass:
                    totalFieldName = "AdminClassId";
                    break;

                case TreeItemType.ClassRoom:
                    totalFieldName = "ClassRoomIds";
                    break;

                case TreeItemType.Course:
                    totalFieldName = "CourseId";
                    break;

                case TreeItemType.Teacher:
                    totalFieldName = "MajorTeacherIds";
                    break;
            }

            // A missing column throws ArgumentException instead of silently returning no ids; the
            // table needs the column chosen by the switch above.
            if (!srcTable.Columns.Contains(totalFieldName))
            {
                throw new ArgumentException("表对象srcTable不存在列'" + totalFieldName + "'!!");
            }

            StringBuilder totalData = new StringBuilder();
            string TotalData = "";
            foreach (DataRow dr in srcTable.Rows)
            {
                if (dr != null)
                {
                    object value = dr[totalFieldName];
                    if (value != DBNull.Value)
                    {
                        var values = value.ToString();
                        if (type == TreeItemType.Teacher)
                        {
                            // String concatenation turns a DBNull assistant value into an empty
                            // string, leaving an empty segment that the split below discards.
                            values = values + "," + dr["AdjuvantTeacherIds"];
                        }

                        totalData.Append($"{values},");
                    }
                }
            }
            TotalData = totalData.ToString();
            // RemoveEmptyEntries drops the trailing comma added after each row and any empty
            // segments; Distinct merges ids shared by several rows.
            var totalArry = TotalData.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries).Distinct();

            return new KeyValuePair<TreeItemType, string[]>(type, totalArry.ToArray());
        }

        /// <summary>
        /// Builds a result from a filtered view of locked rows. TotalCount comes from the first
        /// entry of the pair's id array, ErrorCount from the distinct ids found in the view, and
        /// TotalClearCount is their difference, so a first entry "a,b,c" with locked ids {a} gives
        /// 3, 1 and 2.
        /// </summary>
        private ClearSchoolResultInfo GetClearResultInfo(DataView dv, KeyValuePair<TreeItemType, string[]> onePair)
        {
            ClearSchoolResultInfo info = new ClearSchoolResultInfo();
            int totalclass = 0;

            // With an empty id array the total stays 0; otherwise only the comma-separated parts
            // of Value[0] are counted.
            if (onePair.Value.Length > 0)
            {
                totalclass = onePair.Value[0].Split(',').AsEnumerable().Count();
            }
            int timerclass = 0;
            string Adminclass = "";
            // Column names mirror GetOneDimensionTotalField so both sides count ids from the same
            // fields.
            switch (onePair.Key)
            {
                case TreeItemType.AdminClass:
                    Adminclass = "AdminClassId";
                    break;

                case TreeItemType.ClassRoom:
                    Adminclass = "ClassRoomIds";
                    break;

                case TreeItemType.Course:
                    Adminclass = "CourseId";
                    break;

                case TreeItemType.Teacher:
                    Adminclass = "MajorTeacherIds";
                    break;
            }

            StringBuilder totalData = new StringBuilder();
            string TotalData;
            string[] totalArry = null;
            List<string> errorClasslist = new List<string>();
            foreach (DataRowView drv in dv)
            {
                if (drv != null)
                {
                    // Rows whose id column is DBNull are skipped entirely, so they add neither an
                    // id nor a hint.
                    if (drv[Adminclass] != DBNull.Value)
                    {
                        var erroclass = drv[Adminclass].ToString();
                        if (onePair.Key == TreeItemType.Teacher)
                        {
                            erroclass = erroclass + "," + drv["AdjuvantTeacherIds"];
                        }
                        totalData.Append($"{erroclass},");
                        // One hint per qualifying row, without deduplication, unlike the
                        // CourseInfo helpers.
                        string a = GetOneKnobErrorHint(drv, onePair.Key);
                        errorClasslist.Add(a);
                    }

                }
            }

            TotalData = totalData.ToString();

            // Ids repeated across rows are counted once toward ErrorCount.
            totalArry = TotalData.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries).Distinct().ToArray();


            timerclass = totalArry.Length;

            info.TotalCount = totalclass;
            info.ErrorCount = timerclass;
            info.TotalClearCount = totalclass - timerclass;
            info.ItemType = onePair.Key;
            info.ErrorHints = errorClasslist;
            return info;
        }

        /// <summary>
        /// Formats one hint from a DataRowView, taking the object name from a column chosen by type
        /// and the week, section and time-of-day numbers from the WEEK, KNOB and TIME_TYPE columns.
        /// </summary>
        private string GetOneKnobErrorHint(DataRowView drv, TreeItemType type)
        {
            // 如：“一年级计算机1班，上午第6节课已被锁定，无法清除”；
            string hint = "{0}，第{1}周，'{2}'第{3}节课被锁定，无法清除！";
            string className = "";
            switch(type)
            {
                case TreeItemType.AdminClass:
                    className = "AdminClassName";
                    break;

                case TreeItemType.ClassRoom:
                    className = "ClassroomName";
                    break;

                case TreeItemType.Course:
                    className = "CourseName";
                    break;

                case TreeItemType.Teacher:
                    className = "TeacherName";
                    break;
            }
            string gradeDepartment = "";
            int week = 0;
            int day = 0;
            int knob = 0;
            int knobTime = 0;
            gradeDepartment = drv[className].ToString();
            // Convert.ToInt32 throws on DBNull, so these columns must hold values in every row
            // passed in.
            week = Convert.ToInt32(drv["WEEK"]);
            day = Convert.ToInt32(drv["DAY"]);
            knob = Convert.ToInt32(drv["KNOB"]);
            knobTime = Convert.ToInt32(drv["TIME_TYPE"]);
            string SFtime = GetTimeTypeDescription(knobTime);
            hint = string.Format(hint, gradeDepartment, week, SFtime, knob);
            return hint;
        }


        /// <summary>
        /// Maps a time-of-day code to its text: 1 is morning, 2 afternoon, 3 evening, and any other
        /// value gives an empty string, which leaves that slot of the hint blank.
        /// </summary>
        private string GetTimeTypeDescription(int timeType)
        {
            string strGetQuANTUM = "";
            if (timeType == 1)
            {
                strGetQuANTUM = "上午";
            }
            else if (timeType == 2)
            {
                strGetQuANTUM = "下午";
            }
            else if (timeType == 3)
            {
                strGetQuANTUM = "晚上";
            }
            return strGetQuANTUM;
        }
    }
}
