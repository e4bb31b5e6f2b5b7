/*
 * Builds and caches the left-hand navigation trees (admin classes, teachers, venues,
 * teaching-class courses) from node data fetched through the service client, and also loads grade
 * and dimension lists. Each tree search returns its static cache when that cache is filled and no
 * refresh is asked for. Otherwise it fetches TNode roots, turns them into a linked TreeItem
 * hierarchy with GetTreeItems, flattens it with GetAllTreeItems, and tags the leaves with a type
 * and related ids before caching the roots. The tree caches are static and shared across
 * instances, and Clear empties them, including when a "ClearBaseData" messenger message arrives.
 * GetScheduledByCondition reads those caches, so the matching search must run before it does.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RenbeZo.Models.Enums;
using RenbeZo.Models.System;
using RenbeZo.Models.View;
using System.Text;
using System.Data;
using RenbeZo.Dao;
using RenbeZo.ServiceClient;
using System.Collections.ObjectModel;
using CommonHelper;
using RenbeZo.Models;
using System.Linq;

namespace RenbeZo.Services
{
    /// <summary>
    /// Turns service-side TNode trees into TreeItem collections for the UI and keeps them in static
    /// fields, so every instance sees the same cached trees.
    /// </summary>
    public class TreeService : IServices.ITreeService
    {
        /// <summary>
        /// Backing field for Instance, created on first access.
        /// </summary>
        private static TreeService Thisobj;
        /// <summary>
        /// Lazily creates one shared TreeService on first read and returns that same object on
        /// later reads.
        /// </summary>
        public static TreeService Instance
        {
            get
            {
                if (Thisobj == null)
                {
                    Thisobj = new TreeService();
                }
                return Thisobj;
            }
        }

        /// <summary>
        /// 清除缓存数据
        /// </summary>
        public  void Clear()
        {
            // Nulling these caches makes the next SearchClassInfo, SearchCourse, SearchMainCourse
            // or SearchClassRoom call fetch again. The dimension caches are not reset here.
            adminClassTree = null ;
            courseTree = null;
            mainCourseTree = null;
            classRoomTree =null;
            // Replacing the dictionary drops the cached teacher trees for every dimension at once.
            TeacherTrees = new System.Collections.Generic.Dictionary<string, ObservableCollection<TreeItem>>();

        }

        private ServiceLeftTreeDao daoSlt = new ServiceLeftTreeDao();
        /// <summary>
        /// Service client that supplies the root TNode arrays for each tree dimension.
        /// </summary>
        private ServiceClient.ServiceLeftTree slt = new ServiceClient.ServiceLeftTree();


        /// <summary>
        /// Each new instance subscribes to the "ClearBaseData" string token on the default MVVM
        /// Light messenger. Because the caches are static, a message received by any instance
        /// clears them for all.
        /// </summary>
        public TreeService()
        {
            //基础数据 缓存
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<string>(this, "ClearBaseData", (string o) =>
            {
                // The log line is written only when the class tree was already loaded, so it
                // records that a query ran before the clear arrived.
                if (adminClassTree != null && adminClassTree.Count > 0)
                {
                    Log.SaveAs(this.GetType(), "-----------------#1111111111111#-----------------先执行查询再选择清除");
                }
                 Clear();

            });
        }

        /// <summary>
        /// 按班级维度查询
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<TreeItem> SearchClassInfo(string termId, string[] adminDomain, bool isRefresh = false)
        {
            // The cache is reused only when it holds more than one root, so a tree with zero or
            // one root is fetched again on every call.
            if (!isRefresh && adminClassTree != null && adminClassTree.Count > 1)
            {
                return adminClassTree;
            }

            #region 从服务端获取数据
            // The leaves are tagged below, so the roots must be fetched and converted first.
            // GetTreeItems returns an empty array for null roots.
            CommonHelper.TNode[] roots = slt.GetNodesByClass(termId, adminDomain);
           
            TreeItem[] items = GetTreeItems(roots);
            TreeItem[] nodes = GetAllTreeItems(items);
            // Only leaf items represent admin classes; group nodes with children are skipped.
            nodes = nodes.Cast<TreeItem>().Where(item => item.Children == null || item.Children.Count == 0).ToArray();
            if (nodes != null)
            {
                TNode node;
                DataRow dr;
                // Loaded once per search and then filtered for each leaf, so it is not queried
                // once per class.
                var middle = PkConditionDao.GetPkClassMiddle().ToList();
                foreach (TreeItem ni in nodes)
                {
                    node = ni.TagTNode as CommonHelper.TNode;
                    if (node != null)
                    {
                        dr = node.CacheDataRow as DataRow;
                        // Leaves whose cached row lacks a GradeId column keep their default type
                        // and receive no GradeId or teaching-class ids.
                        if (dr != null && dr.Table.Columns.Contains("GradeId"))
                        {
                            ni.GradeId = dr["GradeId"].ToString();
                            ni.TreeItemType = TreeItemType.班级;
                            // The class's teaching classes, which the batch windows read.
                            ni.TeachClassIds = middle.Where(m => m.COURSE_PLAN_TEACHING_ADMIN_CLASS_ID == ni.ObjectId).Select(m => m.PK_TEACH_CLASS_ID).ToList();
                        }
                    }
                }
            }
            // Only the roots go into the result; their Children links carry the rest of the tree.
            ObservableCollection<TreeItem> result = new ObservableCollection<TreeItem>();
            foreach (TreeItem item in items)
            {
                result.Add(item);
            }
            adminClassTree = result;
            #endregion
            return result;

        }


        /// <summary>
        /// 按老师维度查询
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<TreeItem> SearchTeacher(string dimenstion = "1", bool isRefresh = false)
        {
            // The dictionary can be missing here, so it is recreated before any lookup.
            if (TeacherTrees == null) {
                TeacherTrees = new System.Collections.Generic.Dictionary<string, ObservableCollection<TreeItem>>();
            }

            // The cache is keyed by dimension, so each dimension value has its own tree, and an
            // empty cached tree is fetched again.
            if (!isRefresh && TeacherTrees.ContainsKey(dimenstion) && TeacherTrees[dimenstion].Count > 0)
            {
                return TeacherTrees[dimenstion];
            }

            ObservableCollection<TreeItem> result = new ObservableCollection<TreeItem>();

            try
            {
                // Everything up to the cache write is inside the try. If an exception is thrown,
                // the cache entry is left untouched and the partly filled or empty result is
                // returned.
                TNode[] roots = slt.GetNodesByTeacher(dimenstion);


                // With null roots the empty result is still stored, but the Count check above
                // makes the next call fetch again.
                if (roots != null)
                {
                    TreeItem[] items = GetTreeItems(roots);

                    TreeItem[] nodes = GetAllTreeItems(items);
                    nodes = nodes.Cast<TreeItem>().Where(item => item.Children == null || item.Children.Count == 0).ToArray();
                    if (nodes != null)
                    {
                        TNode node;
                        foreach (TreeItem ni in nodes)
                        {
                            node = ni.TagTNode as CommonHelper.TNode;
                            // Only leaves keyed by "teacherId" are marked as teachers; other
                            // leaves keep the type set during conversion.
                            if (node != null && node.KeyField == "teacherId")
                            {
                                ni.TreeItemType = TreeItemType.教师;
                            }
                        }
                    }

                    foreach (TreeItem item in items)
                    {
                        result.Add(item);
                    }
                }
               
                TeacherTrees[dimenstion] = result;
            }
            catch (Exception ex) {
                // The exception is logged and swallowed, so callers get an empty collection rather
                // than an error.
                Log.SaveAs(this.GetType(), "#163 查询教师信息Error#" + ex.ToString());
            }
            return result;
        }


        /// <summary>
        /// 按教室维度查询
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<TreeItem> SearchClassRoom(bool isRefresh = false)
        {
            // A cached classroom tree with at least one root is reused unless a refresh is
            // requested.
            if (!isRefresh && classRoomTree != null && classRoomTree.Count > 0)
            {
                return classRoomTree;
            }

            TNode[] rootsClass = slt.GetNodesByPlace();
            // A null fetch returns a new empty collection and leaves classRoomTree as it was, so
            // an earlier cached tree is kept.
            if (rootsClass == null)
            {
                return new ObservableCollection<TreeItem>();
            }
            TreeItem[] items = GetTreeItems(rootsClass);

            TreeItem[] nodes = GetAllTreeItems(items);
            nodes = nodes.Cast<TreeItem>().Where(item => item.Children == null || item.Children.Count == 0).ToArray();
            if (nodes != null)
            {
                TNode node;
                foreach (TreeItem ni in nodes)
                {
                    node = ni.TagTNode as CommonHelper.TNode;
                    if (node != null)
                    {
                        // Every leaf that carries its source TNode is marked as a venue.
                        ni.TreeItemType = TreeItemType.场地;
                    }
                }
            }
            ObservableCollection<TreeItem> result = new ObservableCollection<TreeItem>();
            foreach (TreeItem item in items)
            {
                result.Add(item);
            }
            classRoomTree = result;
            return result;

        }
        /// <summary>
        /// 按科目维度查询
        /// </summary>
        /// <returns></returns>

        public ObservableCollection<TreeItem> SearchCourse()
        {
            // There is no refresh parameter here, so a filled course cache is only rebuilt after
            // Clear.
            if (courseTree != null && courseTree.Count > 0)
            {
                return courseTree;
            }
            // A null result becomes an empty array in GetTreeItems, and an empty cache triggers a
            // fetch on the next call.
            TNode[] rootsCourse = slt.GetBatchRemoveNodesByCourse(false);
            TreeItem[] items = GetTreeItems(rootsCourse);
            TreeItem[] nodes = GetAllTreeItems(items);
            nodes = nodes.Cast<TreeItem>().Where(item => item.Children == null || item.Children.Count == 0).ToArray();
            if (nodes != null)
            {
                TNode node;
                foreach (TreeItem ni in nodes)
                {
                    node = ni.TagTNode as CommonHelper.TNode;
                    if (node != null)
                    {
                        ni.TreeItemType = TreeItemType.教学班;
                        // The leaf TNode's TagOne holds the teaching-class ids, which SpliteData
                        // splits into a list.
                        ni.TeachClassIds = CommonHelper.DataHelper.SpliteData(node.TagOne);
                    }
                }
            }
            ObservableCollection<TreeItem> result = new ObservableCollection<TreeItem>();
            foreach (TreeItem item in items)
            {
                result.Add(item);
            }
            courseTree = result;
            return result;
        }

        public ObservableCollection<TreeItem> SearchMainCourse(bool isInit = false)
        {
            // The cache object is created here, so the check below only needs to test its count.
            if (mainCourseTree == null)
            {
                mainCourseTree = new ObservableCollection<TreeItem>();
            }
            // isInit forces a rebuild; otherwise a non-empty cache is returned.
            if (!isInit && mainCourseTree != null && mainCourseTree.Count > 0)
            {
                return mainCourseTree;
            }

            // The tree is built from the shared list of unset teaching-class ids, with the second
            // argument set to "-1".
            TNode[] rootsCourse = slt.GetBatchRemoveNodesByCourseTree(CommonDataHelper.allUnSettingTeachClassIds, "-1");
            TreeItem[] items = GetTreeItems(rootsCourse);
            TreeItem[] nodes = GetAllTreeItems(items);
            nodes = nodes.Cast<TreeItem>().Where(item => item.Children == null || item.Children.Count == 0).ToArray();
            if (nodes != null)
            {
                TNode node;
                foreach (TreeItem ni in nodes)
                {
                    node = ni.TagTNode as CommonHelper.TNode;
                    if (node != null)
                    {
                        ni.TreeItemType = TreeItemType.教学班;
                        ni.TeachClassIds = CommonHelper.DataHelper.SpliteData(node.TagOne);
                    }
                }
            }
            ObservableCollection<TreeItem> result = new ObservableCollection<TreeItem>();
            foreach (TreeItem item in items)
            {
                result.Add(item);
            }
            mainCourseTree = result;
            return result;
        }

        /// <summary>
        /// 按年级维度查询
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<SysGrade> SearchGrade()
        {
            // Grades are not cached; each call queries again and copies the rows into a new
            // collection.
            IEnumerable<SysGrade> dbResult = GradeDao.Search();
            ObservableCollection<SysGrade> result = new ObservableCollection<SysGrade>();
            foreach (SysGrade model in dbResult)
            {
                result.Add(model);
            }
            return result;
        }

        public ObservableCollection<TeacherDimensionInfo> SearchTeacherDimension()
        {
            // Once loaded, the list is reused even when it is empty, and Clear does not reset it.
            if (TeacherDimensionInfos != null)
            {
                return TeacherDimensionInfos;
            }
            IEnumerable<TeacherDimensionInfo> dbResult = TeacherDimensionDao.GetDimension();
            ObservableCollection<TeacherDimensionInfo> result = new ObservableCollection<TeacherDimensionInfo>();
            if (dbResult != null && dbResult.Any())
            {
                foreach (TeacherDimensionInfo model in dbResult)
                {
                    result.Add(model);
                }
            }
            TeacherDimensionInfos = result;
            return result;

        }

        public ObservableCollection<TeacherDimensionInfo> SearchCourseDimension()
        {
            // Same load-once caching as SearchTeacherDimension, but filled from the
            // course-dimension source into its own field.
            if (CourseDimensionInfos != null)
            {
                return CourseDimensionInfos;
            }
            IEnumerable<TeacherDimensionInfo> dbResult = CourseDimensionDao.GetDimension();
            ObservableCollection<TeacherDimensionInfo> result = new ObservableCollection<TeacherDimensionInfo>();
            if (dbResult != null && dbResult.Any())
            {
                foreach (TeacherDimensionInfo model in dbResult)
                {
                    result.Add(model);
                }
            }
            CourseDimensionInfos = result;
            return result;

        }

        /// <summary>
        /// Returns the items of the chosen level's cached tree whose ObjectId appears in the
        /// scheduling-status search result. It returns null when that search yields null.
        /// </summary>
        public ObservableCollection<TreeItem> GetScheduledByCondition(string termId, ViewLevelEnum level, TreeItemState state, string dimension = "1", TreeItemState pkType = TreeItemState.Original)
        {

            #region 左侧列表不分页，以内存为主，查询左侧树应该是服从右侧的查询结果来查询的

            List<string> ids = null;
            List<string> admids = new List<string>();
            // Collects the ObjectIds from every level of the cached class tree. A null cache gives
            // an empty list.
            admids = GetChildMainIds(adminClassTree);

            // All of these availability lists and lookup tables are assigned on the shared DAO
            // instance before the status search runs.
            ServiceLeftTreeDao2.Instance.ListAvailableAdminids = admids;

            ServiceLeftTreeDao2.Instance.ListAvailableCourseids = CommonConst.AdminDomainTeachClassId.ToList();


            List<string> classroomids = new List<string>();
            classroomids = GetChildMainIds(classRoomTree);
            ServiceLeftTreeDao2.Instance.ListAvailableClassroomids = classroomids;

            List<string> teacherids = new List<string>();
            // This may fetch the teacher tree for the dimension if it is not cached yet, and the
            // same cached collection is read again below.
            teacherids = GetChildMainIds(SearchTeacher(dimension));
            ServiceLeftTreeDao2.Instance.ListAvailableTeacherids = teacherids;
            ServiceLeftTreeDao2.Instance.PkAdminTeachclassMiddle = PkConditionService.Instance.PkClassMiddle;
            ServiceLeftTreeDao2.Instance.DictTeachclass = PkConditionDao.GetPkTeachclass();
            // The list can contain repeats, which are removed before filtering.
            ids = PkResultStatusService.Search(level, state, pkType);
            // Null is returned as is, rather than as an empty collection.
            if (ids == null) return null;


            List<TreeItem> listTrItems = new List<TreeItem>();
            // The class, venue and teaching-class levels read their caches directly; ToList throws
            // ArgumentNullException if that cache is still null. Any other level leaves the list
            // empty, so the result is empty.
            if (level == ViewLevelEnum.班级)
            {
                listTrItems = adminClassTree.ToList();
            }
            else if (level == ViewLevelEnum.教师)
            {
                listTrItems = SearchTeacher(dimension).ToList();
            }
            else if (level == ViewLevelEnum.场地)
            {
                listTrItems = classRoomTree.ToList();
            }
            else if (level == ViewLevelEnum.教学班)
            {
                listTrItems = mainCourseTree.ToList();
            }
            ids = ids.Distinct().ToList();

            ObservableCollection<TreeItem> resultTreeItems = new ObservableCollection<TreeItem>();
            // The predicate is true only for items whose ObjectId is in ids. Group nodes carry a
            // null ObjectId from GetTreeItems.
            var queryList = listTrItems.FilterExtend((TreeItem m) =>
            {
                if (ids.Contains(m.ObjectId))
                {
                    return true;
                }
                return false;
            });
            foreach (var item in queryList)
            {
                resultTreeItems.Add(item);
            }
            return resultTreeItems;
            #endregion

        }

        /// <summary>
        /// Walks the tree level by level and gathers every non-empty ObjectId, keeping repeats. For
        /// example, root R (null id) with leaves x and y gives [x, y] after three rounds, and the
        /// third round is empty.
        /// </summary>
        public static List<string> GetChildMainIds(ObservableCollection<TreeItem> listTrItems)
        {
            List<string> ids = new List<string>();
            if (listTrItems == null)
            {
                return ids;
            }
            List<TreeItem> listNewResults = listTrItems.ToList();

            // Each round scans one depth of the tree. Lists are never null inside the loop, so the
            // empty-level check below is what ends it.
            while (listNewResults != null)
            {
                IEnumerable<string> queryStrs = listNewResults.Where(c => !string.IsNullOrEmpty(c.ObjectId)).Select(c => c.ObjectId);
                if (queryStrs != null)
                {
                    ids.AddRange(queryStrs);
                }

                // Ids from an empty level add nothing, so returning here loses none.
                if (listNewResults.Count == 0)
                {
                    return ids;
                }
                List<TreeItem> listTrItemsTemp = new List<TreeItem>();
                foreach (var item in listNewResults)
                {
                    if (item.Children != null)
                    {
                        listTrItemsTemp.AddRange(item.Children.ToList());
                    }
                }

                listNewResults = null;
                listNewResults = listTrItemsTemp;
            }
            return ids;
        }

        /// <summary>
        /// Removes statistic rows with no teacher or venue key from the list in place. Null entries
        /// are left in the list.
        /// </summary>
        private void FilterEmptyTeacherOrClassroomStatistics(List<PkArrangeStatisticEntity> listStatistics, TreeItemType type)
        {
            if (listStatistics != null)
            {
                for (int i = 0; i < listStatistics.Count; i++)
                {
                    PkArrangeStatisticEntity item = listStatistics[i];
                    if (item != null)
                    {
                        string ids = "";
                        // The teacher key joins MajorId and AdjId, so a row is kept when either
                        // part has text. For any type other than teacher or venue the key stays
                        // "", so every non-null row is removed.
                        if (type == TreeItemType.教师)
                        {
                            ids = item.MajorId + item.AdjId;
                        }
                        else if (type == TreeItemType.场地)
                        {
                            //场地口径：教学班场地ID
                            ids = item.ClassroomId;
                        }
                        ids = ids.Trim();
                        if (string.IsNullOrEmpty(ids))
                        {
                            listStatistics.RemoveAt(i);
                            // Stepping back after RemoveAt makes the loop examine the row that
                            // shifted into index i.
                            i--;
                            item = null;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Records one start week per (teaching class, subsection) pair, taken from rows with week
        /// type "4" that have a teaching-class id and a start week other than "0".
        /// </summary>
        private void LoadWeeks_TwoChooseOne(Dictionary<Hashtable, int> dict, DataTable dtStatistics)
        {
            if (dtStatistics != null && dict != null)
            {
                string weekType = "";
                string startArrangeWeek = "";
                string teachClassId = "";
                string subsectionId = "";
                foreach (DataRow dr in dtStatistics.Rows)
                {
                    weekType = dr["WeekType"] == DBNull.Value ? string.Empty : dr["WeekType"].ToString().Trim();
                    startArrangeWeek = dr["StartArrangeWeek"] == DBNull.Value ? string.Empty : dr["StartArrangeWeek"].ToString();
                    subsectionId = dr["SubsectionId"] == DBNull.Value ? string.Empty : dr["SubsectionId"].ToString().Trim();
                    teachClassId = dr["TeachClassId"] == DBNull.Value ? string.Empty : dr["TeachClassId"].ToString().Trim();
                    // StartArrangeWeek is compared untrimmed. A null start week becomes "", which
                    // passes this check and is stored as 0 because TryParse fails.
                    if (weekType == "4" && startArrangeWeek != "0" && !string.IsNullOrEmpty(teachClassId))
                    {
                        bool isMatch = true;

                        // Hashtable keys compare by reference in a Dictionary, so pairs are
                        // matched by value through ContainHashtableKey rather than by Dictionary
                        // lookup.
                        Hashtable compareHt = new Hashtable();
                        compareHt.Add("TcId", teachClassId);
                        compareHt.Add("SubId", subsectionId);

                        // The first row for a pair wins. For rows (tc1, s1, week 3) and then (tc1,
                        // s1, week 5), the dictionary keeps 3.
                        if (!ContainHashtableKey(dict, compareHt))
                        {
                            int iStartArrangeWeek = 0;
                            // A start week that is not an integer is stored as 0.
                            int.TryParse(startArrangeWeek, out iStartArrangeWeek);

                            dict.Add(compareHt, iStartArrangeWeek);
                            isMatch = false;
                        }
                        if (isMatch && compareHt != null)
                        {
                            compareHt.Clear();
                            compareHt = null;
                        }
                    }
                    weekType = null;
                    startArrangeWeek = null;
                    teachClassId = null;
                }
            }

        }

        /// <summary>
        /// Looks up the stored start week for the row's (TeachClassId, SubsectionId) pair. It
        /// returns 0 when the row, dictionary or match is missing, or the week type is not "4",
        /// which reads the same as a stored 0.
        /// </summary>
        private int LoadPreparedWeek_TwoChooseOne(Dictionary<Hashtable, int> dict, DataRow rItem)
        {
            int result = 0;
            if (rItem != null && dict != null && dict.Count > 0)
            {
                //如果该科目包含预先设置的次数，填充之。
                string weekType = rItem["WeekType"] == DBNull.Value ? string.Empty : rItem["WeekType"].ToString().Trim();
                string startArrangeWeek = rItem["StartArrangeWeek"] == DBNull.Value ? string.Empty : rItem["StartArrangeWeek"].ToString();
                string subsectionId = rItem["SubsectionId"] == DBNull.Value ? string.Empty : rItem["SubsectionId"].ToString().Trim();
                string teachClassId = rItem["TeachClassId"] == DBNull.Value ? string.Empty : rItem["TeachClassId"].ToString().Trim();
                Hashtable compareHt = new Hashtable();
                compareHt.Add("TcId", teachClassId);
                compareHt.Add("SubId", subsectionId);

                // The row must have the same four columns that LoadWeeks_TwoChooseOne reads.
                if (weekType == "4" && ContainHashtableKey(dict, compareHt))
                {
                    result = GetHashtableWeek(dict, compareHt);
                }
                weekType = null;
                teachClassId = null;
                subsectionId = null;
                if (compareHt != null)
                {
                    compareHt.Clear();
                    compareHt = null;
                }
            }
            return result;
        }
        /// <summary>
        /// Scans every key in turn, comparing the TcId and SubId string values, because the
        /// Dictionary's own lookup would match by Hashtable reference. Both keys must be present in
        /// every Hashtable, since ToString is called on them.
        /// </summary>
        private bool ContainHashtableKey(Dictionary<Hashtable, int> dict, Hashtable compareHt)
        {
            bool result = false;
            if (compareHt == null)
            {
                return result;
            }
            string tcId = compareHt["TcId"].ToString();
            string subId = compareHt["SubId"].ToString();

            Hashtable loopHt;
            // The scan is linear in the number of stored pairs, and it stops at the first match.
            foreach (KeyValuePair<Hashtable, int> tt in dict)
            {
                loopHt = tt.Key;
                if (loopHt != null && loopHt["TcId"].ToString() == tcId
                    && loopHt["SubId"].ToString() == subId
                    )
                {
                    result = true;
                    break;
                }
            }
            tcId = null;
            subId = null;
            return result;
        }
        /// <summary>
        /// Uses the same value match as ContainHashtableKey and returns the week of the first
        /// matching key, or 0 when nothing matches.
        /// </summary>
        private int GetHashtableWeek(Dictionary<Hashtable, int> dict, Hashtable compareHt)
        {
            int result = 0;
            if (compareHt == null)
            {
                return result;
            }
            string tcId = compareHt["TcId"].ToString();
            string subId = compareHt["SubId"].ToString();

            Hashtable loopHt;
            foreach (KeyValuePair<Hashtable, int> tt in dict)
            {
                loopHt = tt.Key;
                if (loopHt != null && loopHt["TcId"].ToString() == tcId
                    && loopHt["SubId"].ToString() == subId
                    )
                {
                    // Stored weeks can themselves be 0, so callers check ContainHashtableKey first
                    // to tell the two cases apart.
                    result = tt.Value;
                    break;
                }
            }
            tcId = null;
            subId = null;
            return result;
        }
        /// <summary>
        /// Returns the index of the first row whose ArrangeCount is above zero. For counts [0, 0,
        /// 2, 1] it returns 2.
        /// </summary>
        private int GetValueItemIndex(List<DataRow> lists)
        {
            int result = 0;
            if (lists != null)
            {
                int arrangeCount = 0;

                bool isMatchValue = false;
                foreach (DataRow dr in lists)
                {
                    // A null count reads as 0. Text that is not numeric makes int.Parse throw
                    // FormatException.
                    arrangeCount = dr["ArrangeCount"] == DBNull.Value ? 0 : int.Parse(dr["ArrangeCount"].ToString().Trim());
                    if (arrangeCount > 0)
                    {
                        isMatchValue = true;
                        break;
                    }
                    result++;
                }
                // With no positive count the index is reset to 0, so "none found" cannot be told
                // apart from "first row".
                if (!isMatchValue )
                {
                    result = 0;
                }
            }
            return result;
        }


        /// <summary>
        /// Creates a new ConfigService on every call and returns the setting stored under key.
        /// </summary>
        public string GetNodeValue(string key)
        {
            var configSer = new ConfigService();
            return configSer.ReadSetting(key); ;
        }
       /// <summary>
        /// 将TNode 转换成 attachobj 对象
        /// </summary>
        /// <param name="tCurr"></param>
        /// <returns></returns>
        static TreeItem ConvertTNodeToTreeItem(CommonHelper.TNode tCurr)
        {
            // Returns null for a null node. Otherwise it builds an item with the display text, its
            // full pinyin and its first-letter pinyin, and keeps the source node in TagTNode.
            TreeItem item = null;
            if (tCurr == null)
                return item;
            item = new TreeItem();{
                item.Display = tCurr.NodeDisplayName;
                //处理拼音
                try
                {
                    //全拼现实
                    item.EnDisplay = CommonHelper.Hz2PyHelper.Convert(item.Display);
                    //简拼
                    item.FristEnDisplay = CommonHelper.Hz2PyHelper.Convert(item.Display,CommonHelper.OutType.FirstPinyin);
                }
                catch(Exception ex) {
                    // A pinyin conversion failure is only logged, and the item is still returned
                    // with whatever display values were set.
                    Log.SaveAs(item.GetType(), "##TreeService #390##", ex);
                }
            } ;

            // Only a Tag that already is a TreeItemType is used. Parsing its name back gives the
            // same enum value.
            if (tCurr.Tag != null && tCurr.Tag is TreeItemType)
            {
                item.TreeItemType = (TreeItemType)Enum.Parse(typeof(TreeItemType), tCurr.Tag.ToString());
            }
            item.TagTNode = tCurr;
            return item;
        }

       /// <summary>
       /// 设置对象的初始值。
       /// </summary>
       /// <param name="item"></param>
       /// <param name="childTNode"></param>
       /// <returns></returns>
        static string ValueObjectId(TreeItem item, TNode childTNode)
        {
            // Returns the node's Values as the ObjectId only for the six recognised
            // RowDisplayField names; any other field gives "". GetTreeItems calls it on a new item
            // before any children are added.
            string result = "";
            if (item.Children == null || item.Children.Count == 0)
            {
                if (childTNode.RowDisplayField == "AdminClassName")
                {
                    result = childTNode.Values;
                }
                else if (childTNode.RowDisplayField == "teacherName")
                {
                    result =childTNode.Values;
                }
                else if (childTNode.RowDisplayField == "cName")
                {
                    //场地Ujson
                    result = childTNode.Values;
                }
                else if (childTNode.RowDisplayField == "CourseName")
                {
                    //科目节点
                    result = childTNode.Values;
                }
                else if (childTNode.RowDisplayField == "adminName")
                {
                    //体检考生特殊节点系统设定
                    result = childTNode.Values;
                }
                else if (childTNode.RowDisplayField == "ClassName")
                {
                    //场地节点--场地树项目
                    result = childTNode.Values;
                }
            }
            return result;
        }

        #region new Method for Create left tree node of teachClass
        /// <summary>
        ///获取所有树的对象
        /// </summary>
        /// <param name="rootNodes"></param>
        /// <returns></returns>
        public static TreeItem[] GetTreeItems(CommonHelper.TNode[] roots)
        {
            // Null roots give an empty array, not null.
            List<TreeItem> items = new List<TreeItem>();
            if (roots == null)
            {
                return items.ToArray();
            }
            List<CommonHelper.TNode> listNodes = new List<CommonHelper.TNode>();
            foreach (CommonHelper.TNode rootNode in roots)
            {
                listNodes.Add(rootNode);
            }

            TreeItem itm;
            foreach (TNode tItem in listNodes)
            {
                itm = new TreeItem();
                itm = ConvertTNodeToTreeItem(tItem);
                items.Add(itm);
            }
            // Breadth-first build: each round processes the TNodes queued by the previous round
            // and queues their SubNodes. The loop ends when a round queues nothing.
            while (true)
            {
                CommonHelper.TNode[] tItems = listNodes.ToArray();
                if (tItems == null || tItems.Length == 0) break;

                listNodes.Clear();

                foreach (CommonHelper.TNode tItem in tItems)
                {
                    CommonHelper.TNode[] childTNodes = tItem.SubNodes;

                    // Finds the TreeItem built for this TNode by reference, searching every item
                    // built so far, so the cost grows with tree size.
                    TreeItem item = items.Cast<TreeItem>().Where((nodeItem) => (nodeItem.TagTNode as TNode) == tItem)
                        .FirstOrDefault();

                    // Every queued TNode got its TreeItem in an earlier round, so a miss means the
                    // input tree could not be mapped.
                    if (item == null)
                    {
                        throw new ArgumentException("树节点未生成，参数错误！！！");
                    }

                    if (childTNodes != null && childTNodes.Length > 0)
                    {
                        foreach (CommonHelper.TNode childItem in childTNodes)
                        {
                            TreeItem childItemAttach = new TreeItem();

                            childItemAttach.Display = childItem.NodeDisplayName;
                            childItemAttach.EnDisplay = CommonHelper.Hz2PyHelper.Convert(childItemAttach.Display);
                            childItemAttach.FristEnDisplay = CommonHelper.Hz2PyHelper.Convert(childItemAttach.Display,
                                  CommonHelper.OutType.FirstPinyin);
                            childItemAttach.ObjectId = "";
                            // The child item's ObjectId comes from its node's Values when
                            // RowDisplayField is recognised. Unlike the root conversion, a pinyin
                            // failure a few lines up is not caught and propagates out of this
                            // method.
                            childItemAttach.ObjectId = TreeService.ValueObjectId(childItemAttach, childItem);

                            if (childItem.Tag != null && childItem.Tag is TreeItemType)
                            {
                                childItemAttach.TreeItemType = (TreeItemType)Enum.Parse(typeof(TreeItemType), childItem.Tag.ToString());
                            }

                            childItemAttach.TagTNode = childItem;

                            // A node that has children loses its ObjectId, so only leaves keep
                            // ids. For R with children A and B, and A with child a1, R and A end
                            // with null ids.
                            item.ObjectId = null;
                            childItemAttach.Parent = item;
                            item.Children.Add(childItemAttach);

                            items.Add(childItemAttach);
                        }
                        listNodes.AddRange(childTNodes);
                    }
                }
            }
            // Items with no Parent are the roots, so callers get the roots in input order with
            // their subtrees linked beneath them.
            return items.Cast<TreeItem>().Where(item => item.Parent == null).ToArray();
        }
        /// <summary>
        /// 根据树根节点获取该树所有节点
        /// </summary>
        /// <param name="root"></param>
        /// <returns></returns>

        public static TreeItem[] GetAllTreeItems(TreeItem[] roots)
        {

            List<TreeItem> treeItems = new List<TreeItem>();
            // Flattens the trees in level order, roots first. For root R with children A and B,
            // and A with child a1, it returns [R, A, B, a1]. Roots must not be null, and each
            // item's Children must be non-null for AddRange.
            List<TreeItem> temp = roots.ToList();
            while (true)
            {
                if (temp.Count == 0)
                    break;
                treeItems.AddRange(temp);
                TreeItem[] items = temp.ToArray();
                temp.Clear();

                foreach (TreeItem item in items)
                {
                    // The next round reads exactly the children of the items just added.
                    temp.AddRange(item.Children);
                }
            }
            // The search methods then keep only the items without children to find the leaves.
            return treeItems.ToArray();
        }
        #endregion

        //统计
        private List<PkArrangeStatisticEntity> GetGroupedStatisEntity(List<PkArrangeStatisticEntity> singleLists)
        {
            List<PkArrangeStatisticEntity> queryItems = new List<PkArrangeStatisticEntity>();
            if (singleLists == null)
            {
                return queryItems;
            }
            return queryItems;
        }

        /// <summary>
        /// Passes the view level straight to SubsectionDao.SearchByRelevant and returns its
        /// dictionary unchanged.
        /// </summary>
        public static Dictionary<String, String> Relevant(ViewLevelEnum viewLevel)
        {
            return SubsectionDao.SearchByRelevant(viewLevel);
        }
        /// <summary>
        /// Static tree caches shared by every instance. The search methods fill them, Clear nulls
        /// them, and other code can read them directly.
        /// </summary>
        public static ObservableCollection<TreeItem> adminClassTree = null;
        public static ObservableCollection<TreeItem> mainCourseTree = null;
        public static ObservableCollection<TreeItem> courseTree = null;
        /// <summary>
        /// Load-once caches for the dimension lists; only a process restart or direct assignment
        /// clears them.
        /// </summary>
        private static ObservableCollection<TeacherDimensionInfo> TeacherDimensionInfos = null;
        private static ObservableCollection<TeacherDimensionInfo> CourseDimensionInfos = null;
        /// <summary>
        /// Teacher trees keyed by dimension value. Clear replaces the whole dictionary.
        /// </summary>
        private static Dictionary<String, ObservableCollection<TreeItem>> TeacherTrees = new Dictionary<string, ObservableCollection<TreeItem>>();
        private static Dictionary<String, ObservableCollection<TreeItem>> CourseTree = new Dictionary<string, ObservableCollection<TreeItem>>();
      
        /// <summary>
        /// Classroom tree cache. A null fetch in SearchClassRoom leaves the previous value in
        /// place.
        /// </summary>
        public static ObservableCollection<TreeItem> classRoomTree = null;

        
    }
}
