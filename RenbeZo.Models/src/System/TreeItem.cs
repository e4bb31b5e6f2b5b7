/*
 * Bindable tree-view node: each node holds its parent and a child collection, display text,
 * expansion, selection and check flags, and free-form tag objects. The constructor wires
 * OnItemClickCommand to toggle expansion, but only for nodes that have children, so clicking a
 * leaf does nothing. Clone builds a partial copy whose ancestor chain is duplicated while the
 * children themselves are shared with the original.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using RenbeZo.Models.Enums;
namespace RenbeZo.Models.System
{
    public class TreeItem : ViewModelBase
    {
        private const string IsFinished = "IsFinished";//已安排 
        private const string IsOptional = "IsOptional";//是否已选修
        private const string ArrangeStatusField = "ArrangeStatus";//排课状态

        private TreeItem mParent;

        private bool mIsExpanded;

        private bool mIsSelected;

        private bool mIsChecked;

        private bool mIsShowChecked;

        /// <summary>
        /// Starts as an empty collection so ItemClick can query it on a freshly built node.
        /// </summary>
        private ObservableCollection<TreeItem> mChildren = new ObservableCollection<TreeItem>();

        private string mDisplay = string.Empty;

        /// <summary>
        /// 构造函数
        /// </summary>
        public TreeItem()
        {
            // Created once per instance, so every node and every clone gets its own command bound
            // to its own ItemClick.
            OnItemClickCommand = new RelayCommand(ItemClick);
        }

        private void ItemClick()
        {
            // A node with no children is a leaf; toggling IsExpanded there would only flip a flag
            // with nothing to show.
            if (Children.Any())
            {
                IsExpanded = !IsExpanded;
            }
        }
        public string ObjectId{ get; set; }

        public TreeItem Parent
        {
            get
            {
                return mParent;
            }

            set
            {
                if(mParent == value) return;

                mParent = value;
                RaisePropertyChanged("Parent");
            }
        }

        public ObservableCollection<TreeItem> Children
        {
            get
            {
                return mChildren;
            }

            set
            {
                // Reassigning the same collection instance does not notify; changes inside it are
                // reported by the ObservableCollection.
                if(mChildren == value) return;

                mChildren = value;
                RaisePropertyChanged("Children");
            }

        }
        /// <summary>
        /// 显示名字
        /// </summary>
        public string Display
        {

            get
            {
                return mDisplay;
            }

            set
            {
                if(mDisplay == value) return;

                mDisplay= value;
                RaisePropertyChanged("Display");
            }
        }

        public bool IsExpanded
        {
            get
            {
                return mIsExpanded;
            }
            set
            {
                if(mIsExpanded == value) return;

                mIsExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }
        /// <summary>
        /// 是否选中,否则无法显示
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return mIsSelected;
            }

            set
            {
                if (mIsSelected == value) return;

                mIsSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
        /// <summary>
        /// 显示选中标记，在其他显示中需要进行特殊标记
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return mIsChecked;
            }

            set
            {
                if(mIsChecked == value) return;

                mIsChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }
        /// <summary>
        /// 是否显示Check状态
        /// </summary>
        public bool IsShowChecked
        {
            get
            {
                return mIsShowChecked;
            }

            set
            {
                if (mIsShowChecked == value) return;

                mIsShowChecked = value;
                RaisePropertyChanged("IsShowChecked");
            }
        }
        /// <summary>
        /// 英文格式显示
        /// </summary>
        public string EnDisplay { get; set;}

        public string FristEnDisplay { get; set; }

        /// <summary>
        /// 年级ID
        /// </summary>
        public string GradeId { get; set; }

        /// <summary>
        /// 鼠标单击和双击区分使用
        /// </summary>
        public object TagTNode { get; set; }
        /// <summary>
        /// 预替换判断带哦部分班级数据
        /// </summary>
        public object TagConflictList { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public TreeItemType TreeItemType { get; set; }

        /// <summary>
        /// 统计每个课程对应的班级Id
        /// </summary>
        public List<string> TeachClassIds { get; set; }

        /// <summary>
        /// 克隆节点
        /// </summary>
        /// <returns></returns>
        public TreeItem Clone()
        {
            // The copy goes through the public setters, which raise change notifications on the
            // new node before anything has bound to it.
            var c = new TreeItem();
            c.Display = Display;
            c.EnDisplay = EnDisplay;
            c.FristEnDisplay = FristEnDisplay;
            c.GradeId = GradeId;
            c.IsChecked = IsChecked;
            c.IsExpanded = IsExpanded;
            c.IsSelected = IsSelected;
            c.IsShowChecked = IsShowChecked;
            c.ObjectId = ObjectId;
            // Each call clones the parent, which in turn clones its own parent, so the copy gets a
            // fresh chain up to the root; a node with two ancestors produces two new ancestor
            // objects. Those ancestor copies list the original children, not this clone.
            c.Parent = Parent == null ? null :Parent.Clone();//循环父引用
            // Tags and TeachClassIds are copied by reference, so the clone and the original share
            // the same objects and list.
            c.TagConflictList = TagConflictList;
            c.TagTNode = TagTNode;
            c.TeachClassIds = TeachClassIds;
            c.TreeItemType = TreeItemType;
            if (Children != null)
            {
                // The new collection holds the same child nodes, and those children keep Parent
                // pointing at the original node, not at the clone. The null check covers a
                // Children property that was set to null.
                c.Children = new ObservableCollection<TreeItem>(Children);
            }
            return c;
        }
        public ICommand OnItemClickCommand { get; set; }
    }
}
