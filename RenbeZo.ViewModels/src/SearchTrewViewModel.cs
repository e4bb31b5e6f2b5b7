/*
 * Fills the search tree for one TreeItemType from TreeService and hands the result to the base
 * Load. LoadTree is the entry point: it stores isShowAll and builds the precite filter. It then
 * loads classes or classrooms directly, or, for courses or teachers, fills DimensionCollection and
 * loads the first dimension through CourseSelect or DimensionSelect. Those two methods reuse the
 * stored isShowAll and precite, so LoadTree must run before DimensionSelectCommand or CourseSelect
 * are used. Each path clears stale IsSelected flags, sets LeafCount from the filtered items and
 * passes them to Load, and the dimension paths raise TreeChange afterwards.
 */
using CommonHelper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Models.System;
using RenbeZo.Services;
using RenbeZo.ViewModels.Helper;

namespace RenbeZo.ViewModels
{
    public class SearchTrewViewModel : SearchTreeViewBaseModel
    {
        /// <summary>
        /// Items keyed by dimension Id. DimensionSelect and CourseSelect read this dictionary
        /// before asking TreeService.
        /// </summary>
        private Dictionary<string, IEnumerable<TreeItem>> dicTeacher;
        bool isTeacher = false;
        /// <summary>
        /// 是否显示老师
        /// </summary>
        public bool IsTeacher
        {
            get { return isTeacher; }
            set
            {
                if (isTeacher == value) return;
                isTeacher = value;
                RaisePropertyChanged(() => this.IsTeacher);
            }
        }

        TeacherDimensionInfo selectDimension = null;
        /// <summary>
        /// Setting this only raises change notification. Loading a dimension's tree happens through
        /// DimensionSelectCommand or the explicit calls in LoadTree.
        /// </summary>
        public TeacherDimensionInfo SelectDimension
        {
            get { return selectDimension; }
            set
            {
                if (selectDimension == value) return;
                selectDimension = value;
                RaisePropertyChanged(() => this.SelectDimension);
            }
        }
        /// <summary>
        /// 维度
        /// </summary>
        protected ObservableCollection<TeacherDimensionInfo> dimensionCollection;

        public ObservableCollection<TeacherDimensionInfo> DimensionCollection
        {
            get { return dimensionCollection; }
            set
            {
                if (dimensionCollection == value) return;
                dimensionCollection = value;
                RaisePropertyChanged(() => this.DimensionCollection);
            }
        }

        /// <summary>
        /// Runs DimensionSelect, which loads the teachers for the chosen dimension.
        /// </summary>
        public ICommand DimensionSelectCommand { get; set; }


        #region ctor
        public SearchTrewViewModel(TreeItemType type)
            : base(type)
        {
            // Set through the field, so no change notification is raised while constructing.
            this.isTeacher = type == TreeItemType.Teacher;
            dicTeacher = new Dictionary<string, IEnumerable<TreeItem>>();
            this.dimensionCollection = new ObservableCollection<TeacherDimensionInfo>();
            this.DimensionSelectCommand = new RelayCommand<TeacherDimensionInfo>(DimensionSelect);
        }
        #endregion

        #region 
        /// <summary>
        /// 是否是全部
        /// </summary>
        private bool isShowAll;

        /// <summary>
        /// 树数据的过滤条件
        /// </summary>
        private Func<TreeItem, bool> precite;

        /// <summary>
        /// 维度
        /// 
        /// </summary>
        /// <param name="item"></param>
        private void DimensionSelect(TeacherDimensionInfo item)
        {
            if (item != null)
            {
                //从缓存中取值
                var items = this.dicTeacher.FirstOrDefault(m => m.Key == item.Id).Value;
                // On a miss, teachers for item.Id are fetched and narrowed with precite, the
                // filter left by the last LoadTree call.
                if (items == null)
                {
                    //教师查找规则：搜索当前  班级 下的所有   教师
                    var datas = TreeService.Instance.SearchTeacher(item.Id, false);
                    //过滤树的数据
                    items = TreeItemExtend.FilterExtend(datas, precite);
                    // Clears IsSelected flags left on the fetched nodes, so that only the leaf
                    // chosen by Load ends up selected.
                    this.SetTreeIsSelectFalse(items);
                }
                //统计叶子节点个数
                this.LeafCount = this.GetTreeItemsCount(items, true);
                // LeafCount, set just above, counts each ObjectId once, so a teacher listed in two
                // groups counts as one. The All placeholder added by Load is not counted.
                base.Load(TreeItemExtend.FilterExtend(items, m => true), isShowAll, "所有教师");
            }
            else
            {
                // With no dimension, nothing is shown. Only the All entry, if requested, is kept
                // in the base data.
                base.Load(null, isShowAll, "所有教师");
            }
            // Raised on both branches so that listeners refresh after every dimension change.
            base.TreeChange();
        }

        /// <summary>
        /// Follows the same flow as DimensionSelect, but for courses. The data comes from
        /// SearchCourse whatever item.Id is, and leaves are counted without removing duplicate
        /// ObjectIds.
        /// </summary>
        public void CourseSelect(TeacherDimensionInfo item)
        {
            try
            {
                if (item != null)
                {
                    //从缓存中取值
                    var items = this.dicTeacher.FirstOrDefault(m => m.Key == item.Id).Value;
                    if (items == null)
                    {
                        var datas = TreeService.Instance.SearchCourse();
                        //过滤树的数据
                        items = TreeItemExtend.FilterExtend(datas, precite);
                        //设置树不选中
                        this.SetTreeIsSelectFalse(items);
                    }
                    //统计叶子节点个数
                    this.LeafCount = this.GetTreeItemsCount(items, false);
                    base.Load(TreeItemExtend.FilterExtend(items, m => true), isShowAll, "所有课程");
                }
                else
                {
                    base.Load(null, isShowAll, "所有课程");
                }
                base.TreeChange();
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed, so callers such as LoadTree carry on and
                // the tree may be left cleared or partly filled.
                Log.SaveAs(this.GetType(), "【课程维度CourseSelect】方法异常！###124行##，异常信息：" + ex);
            }

        }

        #endregion

        #region 过滤树上数据
        /// <summary>
        /// 设置树的选中为假
        /// </summary>
        /// <param name="items"></param>
        private void SetTreeIsSelectFalse(IEnumerable<TreeItem> items)
        {
            if (items == null) return;
            //拿到所有的选中数据
            var selected = TreeItemExtend.SelectItemExtend(items, m => true);
            // Every node returned by SelectItemExtend for an always-true predicate is reset, so a
            // selection from an earlier load does not persist.
            foreach (var item in selected)
            {
                item.IsSelected = false;
            }
        }

        /// <summary>
        /// 获取加载对象
        /// </summary>
        /// <param name="isLoadAbout"></param>
        /// <param name="ids"></param>
        /// <param name="teachClassIds"></param>
        /// <returns></returns>
        private Func<TreeItem, bool> GetPrecite(bool isLoadAbout,List<string> ids,List<string> teachClassIds=null)
        {
            //判断查找树节点
            precite = m =>
            {
                // The lambda captures the arguments, so the filter keeps this call's ids until
                // GetPrecite runs again. With filtering off, every node passes.
                if (!isLoadAbout)
                {
                    return true;//如果不按照条件加载
                }
                // With filtering on, a null or empty ids list rejects everything, even for courses
                // where teachClassIds are given.
                if (ids == null || !ids.Any())
                {
                    return false;
                }
                // A node passes when it has the tree's own type and its ObjectId is in ids.
                bool isRight = m.TreeItemType == type && ids.Contains(m.ObjectId);
                // For course trees with teachClassIds, this replaces the result above. A node
                // passes whenever its TeachClassIds share any value with teachClassIds, e.g. node
                // [t1, t2] against request [t2] passes whatever its type or ObjectId.
                if (type == TreeItemType.Course && teachClassIds != null)
                {
                    //如果内存中的交集数大于0且请求非空则返回真
                    isRight = m.TeachClassIds.Intersect(teachClassIds).Any();
                }
                return isRight;
            };
            // The field precite is also set here, and DimensionSelect and CourseSelect rely on it
            // later.
            return precite;
        }


        /// <summary>
        /// 加载树
        /// </summary>
        /// <param name="isShowAll"></param>
        public void LoadTree(bool isShowAll, bool isLoadAbout = false, List<string> ids = null, List<string> teachClassIds = null)
        {
            // Stored for DimensionSelect and CourseSelect, which pass it on to Load later.
            this.isShowAll = isShowAll;
            // Class and classroom data come from this new instance, while course and teacher data
            // use TreeService.Instance.
            TreeService service = new TreeService();

            // After this call, the local precite and the field precite hold the same delegate.
            Func<TreeItem, bool> precite = this.GetPrecite(isLoadAbout, ids, teachClassIds);

            switch (this.type)
            {
                case TreeItemType.Class:
                    var items2 = TreeItemExtend.FilterExtend(service.SearchClassInfo(CommonConst.TermId, CommonConst.AdminDomin, false), precite);
                    this.SetTreeIsSelectFalse(items2);
                    // Class and classroom trees count every leaf, duplicates included.
                    this.LeafCount = GetTreeItemsCount(items2);
                    base.Load(items2, isShowAll, "所有班级");
                    break;
                case TreeItemType.ClassRoom:
                    var items = TreeItemExtend.FilterExtend(service.SearchClassRoom(false), precite);
                    this.SetTreeIsSelectFalse(items);
                    this.LeafCount = this.GetTreeItemsCount(items);
                    base.Load(items, isShowAll, "所有教室");
                    break;
                case TreeItemType.Course:
                    this.dimensionCollection.Clear();
                    // Dimensions are reloaded each time and the first one is selected and loaded.
                    // CourseSelect(null) runs only when no dimensions come back, and it clears the
                    // tree.
                    var dimensionInfos2 = TreeService.Instance.SearchCourseDimension();
                    if (dimensionInfos2 != null)
                    {
                        foreach (var d in dimensionInfos2)
                        {
                            this.dimensionCollection.Add(d);
                        }
                        if (this.dimensionCollection.Count > 0)
                        {
                            this.SelectDimension = this.dimensionCollection.FirstOrDefault();
                            //查询高耗时
                            this.CourseSelect(this.SelectDimension);
                            break;
                        }
                    }
                    this.CourseSelect(null);
                    break;
                case TreeItemType.Teacher:
                    // Times the teacher load and prints the elapsed milliseconds to the console on
                    // both exits.
                    System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();
                    watch.Start();
                    this.dimensionCollection.Clear();
                    var dimensionInfos = TreeService.Instance.SearchTeacherDimension();
                    if (dimensionInfos != null)
                    {
                        foreach (var d in dimensionInfos)
                        {
                            this.dimensionCollection.Add(d);
                        }
                        if (this.dimensionCollection.Count > 0)
                        {
                            this.SelectDimension = this.dimensionCollection.FirstOrDefault();
                            this.DimensionSelect(selectDimension);
                            watch.Stop();
                            System.Console.WriteLine("是否帅选耗时：" + watch.ElapsedMilliseconds);
                            break;
                        }
                    }
                    // With no dimensions, DimensionSelect(null) clears the tree and still raises
                    // TreeChange.
                    this.DimensionSelect(null);
                    watch.Stop();
                    System.Console.WriteLine("是否帅选耗时：" + watch.ElapsedMilliseconds);
                    break;
                default:
                    break;
            }
        }

        public int LeafCount { get; set; }


        /// <summary>
        /// Walks each top-level item breadth-first, one level at a time. A node with an empty
        /// ObjectId is treated as a group and its children are queued. A node with an ObjectId is
        /// counted as a leaf, and its children are not visited.
        /// </summary>
        private int GetTreeItemsCount(IEnumerable<TreeItem> items, bool IsDistinct = false)
        {
            int count = 0;
            if (items == null) return count;
            //队列
            List<TreeItem> list = new List<TreeItem>();
            List<TreeItem> tmps = new List<TreeItem>();
            //去重的
            List<TreeItem> distincts = new List<TreeItem>();
            foreach (var item in items)
            {
                list.Add(item);
                while (true)
                {
                    tmps = list.ToList();
                    if (tmps.Count <= 0) break;
                    list.Clear();
                    foreach (var tItem in tmps)
                    {
                        // Null entries in a child list are skipped.
                        if (tItem != null)
                        {
                            if (string.IsNullOrEmpty(tItem.ObjectId))
                            {
                                if (tItem.Children != null)
                                {
                                    list.AddRange(tItem.Children.ToList());
                                }
                            }
                            else
                            {
                                if (IsDistinct)
                                {
                                    // distincts is shared across all top-level items and scanned
                                    // linearly, so with IsDistinct a repeated ObjectId counts
                                    // once. For example, groups G1{T1, T2} and G2{T1} give 2, or 3
                                    // without IsDistinct.
                                    if (distincts.FirstOrDefault(T => T.ObjectId == tItem.ObjectId) == null)
                                    {
                                        distincts.Add(tItem);
                                        count++;
                                    }
                                }
                                else
                                {
                                    count++;
                                }
                            }
                        }
                    }
                }
            }
            if (list != null)
            {
                list.Clear();
                list = null;
            }
            if (tmps != null)
            {
                tmps.Clear();
                tmps = null;
            }
            // The result is also written to LeafCount, so callers that assign the return value set
            // it twice to the same number.
            LeafCount = count;
            return count;
        }
        #endregion
    }
}
