/*
 * Shows the schedule conflicts of one resource kind (teacher, class or head teacher) as a
 * searchable list, plus the courses of the chosen conflict. UpdateSource groups incoming
 * conflicting courses by conflict id and keeps the full result in a private list for Search. It
 * then shows the result in ConflictItems, loads the search tree with the ids and reports to the
 * owning ConflictListViewModel whether any conflict remains. Picking a tree node, changing the
 * selection or searching rebuilds CourseItems from the selected conflict. Hovering a course either
 * forwards it to the owner in upload mode or asks the user to confirm it as handled, and
 * ShowCourse broadcasts a jump to the course's week through the Messenger.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.Models.Conflict;
using RenbeZo.Models.Courses;
using RenbeZo.Models.Enums;
using RenbeZo.Models.System;
using RenbeZo.Services;

namespace RenbeZo.ViewModels.ViewObject
{
    public class ConflictItemObject : ViewModelBase
    {
        private  IConflictService service;
        /// <summary>
        /// Resource kind this list serves. Tree selections of any other kind are ignored, and this
        /// value is passed back with every conflict-state report to the owner.
        /// </summary>
        private TreeItemType type;
        private int totalCount;
        private string searchWateMark;
        private ConflictItemInfo selectConflictItem;

        /// <summary>
        /// Unfiltered conflicts from the last UpdateSource. Search always filters from this list,
        /// so ConflictItems can shrink and grow again without reloading data.
        /// </summary>
        private List<ConflictItemInfo> conflictCollection;

        public SearchTrewViewModel SearchTree
        {
            get { return searchTree; }
            set
            {
                if (searchTree == value) return;
                searchTree = value;
                RaisePropertyChanged("SearchTree");
            }
        }

        /// <summary>
        /// Set by LoadTree to the number of distinct conflict ids. Each change also updates
        /// HaveCount before TotalCount itself is announced, so 0 gives false and 3 gives true.
        /// </summary>
        public int TotalCount
        {
            get { return totalCount; }
            set
            {
                if (totalCount == value)
                {
                    return;
                }
                totalCount = value;
                HaveCount = value > 0;
                RaisePropertyChanged("TotalCount");
            }
        }

        private SearchTrewViewModel searchTree;

        private bool haveCount;

        public bool HaveCount
        {
            get { return haveCount; }
            set
            {
                if (haveCount == value)
                {
                    return;
                }
                haveCount = value;
                RaisePropertyChanged("HaveCount");
            }
        }

        public string SearchWateMark
        {
            get { return searchWateMark; }
            set
            {
                if (searchWateMark == value)
                {
                    return;
                }
                searchWateMark = value;
                RaisePropertyChanged("SearchWateMark");
            }
        }

        /// <summary>
        /// Runs Search with the bound text as parameter; null or empty text brings back the full
        /// list.
        /// </summary>
        public ICommand SearchCommand { get; set; }
        public ConflictItemInfo SelectConflictItem
        {
            get
            {
                return this.selectConflictItem;
            }
            set
            {
                if (this.selectConflictItem == value)
                {
                    return;
                }
                this.selectConflictItem = value;
                RaisePropertyChanged("SelectConflictItem");
            }
        }

        public ICommand SelectionChangedCommand { get; set; }
        public ICommand ShowCourseCommand { get; set; }
        public ICommand HovedCommand { get; set; }

        /// <summary>
        /// Conflicts currently shown. Search refills this instance in place, while UpdateSource
        /// swaps in a new instance through the property so bindings get a change notice.
        /// </summary>
        private ObservableCollection<ConflictItemInfo> conflictItems;
        /// <summary>
        /// Courses of the selected conflict. Every selection path clears this list first and then
        /// refills it from that conflict's ConflictItems.
        /// </summary>
        private ObservableCollection<ConflictCourseInfo> courseItems;

        ConflictListViewModel conflictModel;

        /// <summary>
        /// Fixed at construction from type. It is stamped onto each new ConflictItemInfo and sent
        /// with ShowCourse.
        /// </summary>
        private ViewLevelEnum viewLevel;

        public ObservableCollection<ConflictItemInfo> ConflictItems
        {
            get
            {
                return this.conflictItems;
            }
            set
            {
                if (this.conflictItems == value)
                {
                    return;
                }
                this.conflictItems = value;
                RaisePropertyChanged("ConflictItems");
            }
        }
        public ObservableCollection<ConflictCourseInfo> CourseItems
        {
            get
            {
                return this.courseItems;
            }
            set
            {
                if (this.courseItems == value)
                {
                    return;
                }
                this.courseItems = value;
                RaisePropertyChanged("CourseItems");
            }
        }
        
        /// <summary>
        /// Hooks the tree's selection event and creates every collection empty, so Load, Search and
        /// UpdateSource can run before any data has arrived.
        /// </summary>
        public ConflictItemObject(ConflictListViewModel conflictModel, TreeItemType type)
        {
            service = new ConflictService();
            this.conflictModel = conflictModel;
            this.type = type;
            viewLevel = ChangeType(type);
            searchTree = new SearchTrewViewModel(type);
            searchTree.SelectTreeItemChanged += SearchTreeOnSelectTreeItemChanged;
            conflictCollection = new List<ConflictItemInfo>();
            conflictItems = new ObservableCollection<ConflictItemInfo>() { };
            courseItems = new ObservableCollection<ConflictCourseInfo>() { };
            SearchCommand = new RelayCommand<string>(Search);
            SelectionChangedCommand = new RelayCommand<ConflictItemInfo>(SelectionChanged);
            ShowCourseCommand = new RelayCommand<ConflictCourseInfo>(ShowCourse);
            HovedCommand = new RelayCommand<ConflictCourseInfo>(Hoved);
        }

        private bool IsUpload()
        {
           return    conflictModel.IsUpload();
        }

        /// <summary>
        /// In upload mode the course goes only to the owner, and only when it carries
        /// ScheduleResltIds. Otherwise, when CommonConst.CollisionIsShow is set, a dialog lists
        /// ways to resolve the clash, and confirming it marks the course as solved.
        /// </summary>
        private void Hoved(ConflictCourseInfo info)
        {
            if (info == null)
            {
                return;
            }
            if (IsUpload())
            {
                if (info.ScheduleResltIds!=null)
                {
                    conflictModel.ItemHoved(info);
                }

                return;
            }

            if (CommonConst.CollisionIsShow)
            {
                MessageBoxExControl.Default.ShowDialog("提示", "您可以通过以下方式解决冲突问题\n"
                                                              + "   1.清除自己安排的课程\n"
                                                              + "   2.与其它排课员沟通解决", MessageType.Question, MessageBoxButtonType.YesCancel,
                                                       400, 200, o =>
                                                       {
                                                           if (o == MessageBoxResultType.OK)
                                                           {
                                                               // Marks this entry in the course list, then the
                                                               // entry of the selected conflict with the same
                                                               // ScheduleResultId. It then reports the current
                                                               // haveCount for this type; TotalCount is not changed
                                                               // here.
                                                               var newinfo = courseItems.FirstOrDefault(M => M == info);
                                                               if (newinfo != null)
                                                               {
                                                                   newinfo.IsSolve = true;
                                                               }
                                                               if (selectConflictItem != null && selectConflictItem.ConflictItems != null)
                                                               {
                                                                   var newcsinfo = selectConflictItem.ConflictItems.FirstOrDefault(M => M.ScheduleResultId == info.ScheduleResultId);
                                                                   if (newcsinfo != null)
                                                                   {
                                                                       newcsinfo.IsSolve = true;
                                                                   }
                                                                   conflictModel.SetIsHaveConflict(type, haveCount);
                                                               }
                                                           }
                                                       }, false, 0, "确定已处理", true);
            }
        }


        /// <summary>
        /// Nodes of another resource kind, or with no conflict of that id, leave the course list
        /// empty. The selection field is set directly, so no change notice for SelectConflictItem
        /// is raised.
        /// </summary>
        private void SearchTreeOnSelectTreeItemChanged(TreeItem item)
        {
            courseItems.Clear();
            if (item == null)
            {
                return;
            }
            if (item.TreeItemType!=type)
            {
                return;
            }
            ConflictItemInfo info = this.ConflictItems.FirstOrDefault(m => m.Id == item.ObjectId);
            if (info==null)
            {
                return;
            }
            selectConflictItem = info;
            if (info.ConflictItems!=null)
            {
                foreach (var infoConflictItem in info.ConflictItems)
                {
                    courseItems.Add(infoConflictItem);
                }
            }
        }

        /// <summary>
        /// Counts distinct ids, so ["a", "b", "a"] gives TotalCount 2. UpdateSource passes group
        /// keys, which are already distinct.
        /// </summary>
        public void LoadTree(List<string> ids)
        {
            searchTree.LoadTree(false,true,ids);

            TotalCount = ids.Distinct().Count();
        }

        /// <summary>
        /// Empties the full and the visible conflict lists but leaves CourseItems, TotalCount and
        /// the tree as they are.
        /// </summary>
        public void Load()
        {
            conflictCollection.Clear();
            conflictItems.Clear();
        }

        /// <summary>
        /// Needs both a course and a selected conflict. The view-level message is sent before the
        /// go-to message, which carries the selected conflict's id, this list's view level and the
        /// course's week.
        /// </summary>
        public void ShowCourse(ConflictCourseInfo obj)
        {
            if (obj == null || SelectConflictItem == null)
            {
                return;
            }
            CourseItemGoToParm parm = new CourseItemGoToParm();

            parm.KeyId = SelectConflictItem.Id;
            parm.JumpToView = viewLevel;
            parm.Week = obj.Week;
          
            Messenger.Default.Send<ViewLevelEnum>(viewLevel, MessengerTokenEnum.ViewLevelChanged);
            Messenger.Default.Send<CourseItemGoToParm>(parm, MessengerTokenEnum.CourseItemGoTo);

        }

        /// <summary>
        /// Any type other than the three listed falls through and yields the enum's zero value.
        /// </summary>
        private ViewLevelEnum ChangeType(TreeItemType type)
        {
            ViewLevelEnum viewlevel = 0;
            switch (type)
            {
                case TreeItemType.HeadTeacher:
                    viewlevel = ViewLevelEnum.HeadTeacher;
                    break;
                case TreeItemType.Teacher:
                    viewlevel = ViewLevelEnum.Teacher;
                    break;
                case TreeItemType.Class:
                    viewlevel = ViewLevelEnum.Class;
                    break;

            }
            return viewlevel;
        }

        /// <summary>
        /// The argument is not read. The course list is rebuilt from the selected conflict, so
        /// SelectConflictItem must already be set; Search sets it before calling this.
        /// </summary>
        private void SelectionChanged(ConflictItemInfo obj)
        {
            if (courseItems!=null)
            {
                courseItems.Clear();
            }
            if (selectConflictItem==null)
            {
                return;
            }
            if (selectConflictItem.ConflictItems!=null)
            {
                foreach (var conflictItem in selectConflictItem.ConflictItems)
                {
                    courseItems.Add(conflictItem);
                }
            }
        }

        /// <summary>
        /// 修改冲突资源数据源
        /// </summary>
        public void UpdateSource(IEnumerable<ConflictCourseInfo> courseInfos,bool isshowadjust=false)
        {
            List<string> ids = new List<string>();
            courseItems.Clear();
            conflictItems.Clear();
            if (courseInfos==null||!courseInfos.Any())
            {
                // HaveCount is reported after LoadTree updates it, so the value sent matches this
                // load.
                conflictCollection.Clear();
                LoadTree(ids);
                conflictModel.SetIsHaveConflict(type, haveCount);
                return;
            }
            ObservableCollection<ConflictItemInfo> infos = new ObservableCollection<ConflictItemInfo>();
            // Courses with conflict ids A, A, B give two conflicts, A holding two courses and B
            // one. The ids list becomes [A, B], so TotalCount ends at 2.
            foreach (var group in courseInfos.GroupBy(item => item.ConflictId).Select(g => new { g.Key, Values = g.AsEnumerable().ToList() }))
            {
                
                ConflictItemInfo info = new ConflictItemInfo();
                info.ViewLevel = viewLevel;
                info.Id = group.Key;
                info.ConflictItems = group.Values;
                infos.Add(info);
                ids.Add(group.Key);
            }

           
            // Copied into the search list before display, so later filtering starts from the whole
            // set.
            conflictCollection = infos.ToList();
            ConflictItems = infos;


            LoadTree(ids);
            conflictModel.SetIsHaveConflict(type, haveCount);
        }

        /// <summary>
        /// A match is a case-sensitive substring test on DisplayName. The first match becomes
        /// selected and its courses are shown; with no match, both the selection and the courses
        /// are cleared.
        /// </summary>
        private void Search(string text)
        {
            conflictItems.Clear();
            foreach (var info in conflictCollection)
            {
                if (string.IsNullOrEmpty(text))
                {
                    conflictItems.Add(info);
                    continue;
                }
                if (info.DisplayName.Contains(text))
                {
                    conflictItems.Add(info);
                }
            }
            if (conflictItems.Count>0)
            {
                SelectConflictItem = conflictItems[0];
                SelectionChanged(conflictItems[0]);
                return;
            }
           
            SelectConflictItem = null;
            SelectionChanged(null);
        }

        /// <summary>
        /// Same mapping as ChangeType but returned as the numeric enum value, and 0 for any other
        /// type.
        /// </summary>
        private int ChangeType1(TreeItemType type)
        {
            int lv = 0;
            switch (type)
            {
                case TreeItemType.Teacher:
                    lv = (int)ViewLevelEnum.Teacher;
                    break;
                case TreeItemType.Class:
                    lv = (int)ViewLevelEnum.Class;
                    break;
                case TreeItemType.HeadTeacher:
                    lv = (int)ViewLevelEnum.HeadTeacher;
                    break;
            }
            return lv;
        }
    }
}
