/*
 * Holds a searchable tree for one TreeItemType. Load copies the source items into treeItems and
 * the filtered result into ShowTree. Search rebuilds ShowTree from treeItems using the search
 * text. Because treeItems keeps the full loaded set, each search starts from all the data rather
 * than from the subset on screen. After a rebuild, the first leaf under the first top node is
 * marked selected, and Search also expands every node that has children. Selections from the view
 * are ignored until the first Load with data clears IsFirstLoad and reports its own first item
 * through SelectTreeItemChanged; TreeChanged lets listeners react after a rebuild.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Models.System;
using RenbeZo.ViewModels.Helper;

namespace RenbeZo.ViewModels
{
    /// <summary>
    /// 搜索树的基类
    /// </summary>
    public abstract class SearchTreeViewBaseModel : ViewModelBase
    {
        #region ctor
        /// <summary>
        /// type must be stored before SetSearchWateText runs, because the watermark is chosen from
        /// it. The collections are created here so that Load and Search can clear them without null
        /// checks.
        /// </summary>
        protected SearchTreeViewBaseModel(TreeItemType type)
        {
            this.type = type;
            this.treeItems = new List<TreeItem>();
            this.showTree = new ObservableCollection<TreeItem>();
            this.SetSearchWateText();
            // The bool parameter chooses the action: true expands and false collapses every node
            // in ShowTree that has children.
            this.IsExpandedAllCommand = new RelayCommand<bool>(IsExpandedAll);
            this.SearchCommand = new RelayCommand<string>(Search);
            // The view's selection arrives as object; ItemSelected1 casts it to TreeItem.
            this.ItemSelectedCommand = new RelayCommand<object>(ItemSelected1);
        }
        #endregion
        #region  属性
        //父节点类型
        protected TreeItemType type;
        /// <summary>
        /// This is the default prompt. SetSearchWateText replaces it for Class, ClassRoom, Teacher
        /// and Course trees, and any other type keeps it.
        /// </summary>
        private string searchWateMark = "搜索";
        public string SearchWateMark
        {
            get { return searchWateMark; }
            set
            {
                if (searchWateMark == value) return;
                searchWateMark = value;
                this.RaisePropertyChanged(() => this.SearchWateMark);
            }
        }

        /// <summary>
        /// 显示的树数据
        /// </summary>
        private ObservableCollection<TreeItem> showTree;

        /// <summary>
        /// Replacing the collection raises change notification. Load and Search instead clear and
        /// refill the same instance, so the view sees their changes through ObservableCollection's
        /// own notifications.
        /// </summary>
        public ObservableCollection<TreeItem> ShowTree
        {
            get { return showTree; }
            set
            {
                if (showTree == value) return;
                showTree = value;
                RaisePropertyChanged("ShowTree");
            }
        }
        /// <summary>
        /// 加载数据的初始化数据
        /// </summary>
        private List<TreeItem> treeItems;
        /// <summary>
        /// 选中的树的节点
        /// </summary>
        public TreeItem SelectItem;


        /// <summary>
        /// 是否第一次加载
        /// </summary>
        private bool isFirstLoad = true;

        /// <summary>
        /// Setting this back to true has two effects: ItemSelected ignores view selections again,
        /// and the next Load with data raises SelectTreeItemChanged once more.
        /// </summary>
        public bool IsFirstLoad
        {
            get { return isFirstLoad; }
            set { isFirstLoad = value; }
        }
        #endregion
        #region Command
        /// <summary>
        /// 搜索Command
        /// </summary>

        public ICommand SearchCommand { get; set; }

        /// <summary>
        /// 展开所有Command
        /// </summary>
        public ICommand IsExpandedAllCommand { get; set; }

        public ICommand ItemSelectedCommand { get; set; }
        #endregion
        #region 搜索搜索数据
        /// <summary>
        /// 搜索
        /// </summary>
        /// <param name="text"></param>
        private void Search(string text)
        {
            // Search always restarts from treeItems, the full loaded set, so both narrowing and
            // widening the text work.
            this.showTree.Clear();
            //找的数据
            var data = TreeItemExtend.FilterExtend(this.treeItems, _ =>
            {
                // Null or empty text keeps every node, so clearing the box restores the whole
                // tree.
                if (string.IsNullOrEmpty(text)) return true;
                // Only nodes of the tree's own type can match. Display, EnDisplay and
                // FristEnDisplay are checked with case-sensitive ordinal Contains, e.g. text "a"
                // does not match Display "A".
                if (_.TreeItemType == this.type)
                {
                    if (!string.IsNullOrEmpty(_.Display) && _.Display.Contains(text)) return true;
                    if (!string.IsNullOrEmpty(_.EnDisplay) && _.EnDisplay.Contains(text)) return true;
                    if (!string.IsNullOrEmpty(_.FristEnDisplay) && _.FristEnDisplay.Contains(text)) return true;
                    return false;
                }
                return false;
            });
            //过滤数据
            if (data != null && data.Any())
            {
                foreach (var item in data)
                {
                    this.showTree.Add(item);
                }
            }
            // Listeners are told before the first leaf is selected and before the tree is
            // expanded.
            this.TreeChange();
            var item1 = this.showTree.FirstOrDefault();
            //选中显示区域第一个数据
            this.ShowSelectItem(item1);
            //展开show数据
            this.SetTreeExpand(showTree, true);
        }

        /// <summary>
        /// 一些操作
        /// </summary>
        protected void TreeChange()
        {
            if (this.TreeChanged != null)
            {
                this.TreeChanged();
            }
        }
        #endregion

        #region 操作统计个数
        /// <summary>
        /// 全展开效果
        /// </summary>
        /// <param name="isExpand"></param>
        private void IsExpandedAll(bool isExpand)
        {
            if (showTree == null) return;
            SetTreeExpand(showTree, isExpand);
        }


        /// <summary>
        /// 设置树的展开
        /// </summary>
        /// <param name="trees"></param>
        private void SetTreeExpand(IEnumerable<TreeItem> trees, bool isExpand)
        {
            if (trees != null)
            {
                foreach (var item in trees)
                {
                    // Leaves are left untouched. The recursion still walks every level, and a null
                    // Children list ends it through the null check on trees.
                    if (item.Children != null && item.Children.Any())
                    {
                        item.IsExpanded = isExpand;
                    }
                    SetTreeExpand(item.Children, isExpand);
                }
            }
        }
        #endregion
        #region 树选中事件处理

        /// <summary>
        /// 树节点选中变改变的Handel
        /// </summary>
        /// <param name="item"></param>
        public delegate void SelectTreeItemChangedHandel(TreeItem item);
        /// <summary>
        /// 事件声明
        /// </summary>
        public event SelectTreeItemChangedHandel SelectTreeItemChanged;

        /// <summary>
        /// 树节点发生改变处理
        /// </summary>
        public delegate void TreeChangedHandel();
        /// <summary>
        /// 树节点改变事件声明
        /// </summary>
        public event TreeChangedHandel TreeChanged;


        private void ItemSelected1(object item)
        {
            // Anything that is not a TreeItem becomes null. That null still replaces SelectItem
            // and is passed to listeners unless the first load is pending.
            var item2 = item as TreeItem;
            this.ItemSelected(item2);
        }


        /// <summary>
        /// 树的操作事件
        /// </summary>
        /// <param name="obj"></param>
        private void ItemSelected(TreeItem obj)
        {
            // Selections raised by the view while the tree is first being filled are dropped. Load
            // sets isFirstLoad to false just before reporting its own choice.
            if (isFirstLoad) return;
            this.SelectItem = obj;
            if (this.SelectTreeItemChanged != null)
            {
                this.SelectTreeItemChanged(obj);
            }
        }

        #endregion

        #region 加载相关

        /// <summary>
        /// 家在查询数据
        /// </summary>
        /// <param name="searchData"></param>
        protected virtual void Load(IEnumerable<TreeItem> searchData, bool isAll, string allShow)
        {
            //先清空数据
            this.treeItems.Clear();
            this.showTree.Clear();
            //先添加所有
            if (isAll)
            {
                // The placeholder is added first so it leads the list, e.g. Display allShow with
                // type AllItem ahead of the real items. It is added even when searchData is empty;
                // in that case ShowTree stays empty while treeItems still holds the placeholder.
                this.treeItems.Add(new TreeItem() { Display = allShow, TreeItemType = TreeItemType.AllItem });

            }
            //后面添加数据
            if (searchData != null && searchData.Any())
            {
                //将查询的数据添加到待处理数据里
                foreach (var item in searchData)
                {
                    this.treeItems.Add(item);
                }
                //过滤数据
                foreach (var item2 in TreeItemExtend.FilterExtend(this.treeItems, _ => true))
                {
                    this.showTree.Add(item2);
                }
                // ShowSelectItem marks the first leaf under this item, but the first-load event
                // below reports the top-level item itself, not that leaf.
                var item1 = this.showTree.FirstOrDefault();
                this.ShowSelectItem(item1);
                if (this.isFirstLoad)
                {
                    this.isFirstLoad = false;
                    this.ItemSelected(item1);
                }
            }
        }

        /// <summary>
        /// 展示选中的节点
        /// </summary>
        /// <param name="item"></param>
        private void ShowSelectItem(TreeItem item)
        {
            if (item != null)
            {
                // Follows the first child down each level. For A with children [B, C] and B with
                // children [D], D is the node marked selected.
                if (item.Children != null && item.Children.Count() > 0)
                {
                    this.ShowSelectItem(item.Children[0]);
                    return;
                }
                item.IsSelected = true;
            }
        }

        /// <summary>
        /// 根据类型设置搜索框提示
        /// </summary>
        private void SetSearchWateText()
        {
            // Writes the field directly, so no change notification is raised. It is called only
            // from the constructor.
            switch (type)
            {
                case TreeItemType.Class:
                    searchWateMark = "搜索班级";
                    break;
                case TreeItemType.ClassRoom:
                    searchWateMark = "搜索教室";
                    break;
                case TreeItemType.Teacher:
                    searchWateMark = "搜索教师";
                    break;
                case TreeItemType.Course:
                    searchWateMark = "搜索课程";
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
