/*
 * Holds one collapsible group of saved collection entries for a single ViewLevelEnum. Search
 * resets the group to loading and then, on a worker task, fetches the entries from
 * CollectionService and points each entry's DeleteAction at this group's Delete. It then publishes
 * the list and a title with the count, and fills in each entry's completion status from a second
 * service query. Delete removes an entry in the service first, then locally, and broadcasts the
 * removed entry's ViewLevelId on CollectionChanged. Clear only empties the local list.
 */
using CommonHelper;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Models.System;
using RenbeZo.Services;

namespace RenbeZo.ViewModels
{
    /// <summary>
    /// 收藏内容ViewModel
    /// </summary>
    public class CollectionItemViewModel : ViewModelBase
    {
        /// <summary>
        /// Search replaces this collection with a new instance, while Delete and Clear change the
        /// existing instance in place.
        /// </summary>
        private ObservableCollection<CollectionInfo> mCollections;
        /// <summary>
        /// 收藏集合
        /// </summary>
        public ObservableCollection<CollectionInfo> Collections
        {
            get
            {
                return mCollections;
            }
            set
            {
                if (mCollections == value)
                {
                    return;
                }
                mCollections = value;
                RaisePropertyChanged("Collections");
            }
        }

        /// <summary>
        /// 0加载中
        /// 1没有数据
        /// 2有数据
        /// </summary>
        private int mStatus;
        public int Status
        {
            get
            {
                return mStatus;
            }
            set
            {
                if (mStatus == value)
                {
                    return;
                }
                mStatus = value;
                RaisePropertyChanged("Status");
            }
        }

        private string mTitle;
        public string Title
        {
            get { return mTitle; }
            set
            {
                if (mTitle == value)
                {
                    return;
                }
                mTitle = value;
                RaisePropertyChanged("Title");
            }
        }

        private string mFullTitle;
        /// <summary>
        /// 一级标题（带收藏数量的那个）
        /// </summary>
        public string FullTitle
        {
            get { return mFullTitle; }
            set
            {
                if (mFullTitle == value)
                {
                    return;
                }
                mFullTitle = value;
                RaisePropertyChanged("FullTitle");
            }
        }

        /// <summary>
        /// The group starts expanded, and every Search forces it open again.
        /// </summary>
        private bool mIsExpanded = true;
        public bool IsExpanded
        {
            get { return mIsExpanded; }
            set
            {
                if (mIsExpanded == value)
                {
                    return;
                }
                mIsExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }

        private ViewLevelEnum mViewLevel;
        /// <summary>
        /// 视图级别
        /// </summary>
        public ViewLevelEnum ViewLevel
        {
            get { return mViewLevel; }
            set
            {
                if (mViewLevel == value)
                {
                    return;
                }
                mViewLevel = value;
                RaisePropertyChanged("ViewLevel");
            }
        }

        public ICommand ExpandCommand { get; set; }

        /// <summary>
        /// FullTitle starts as the bare title with no count; Search or Clear appends the count
        /// later.
        /// </summary>
        public CollectionItemViewModel(ViewLevelEnum viewLevel, string title)
        {
            Title = title;
            FullTitle = title;
            ViewLevel = viewLevel;
            // Each invocation flips the expanded state.
            ExpandCommand = new RelayCommand(() =>
            {
                IsExpanded = !IsExpanded;
            });
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        public void Search()
        {
            // Resets the group before the background query; for a title "Notes", FullTitle becomes
            // "Notes(0)" and Status becomes loading.
            Status = 0;
            IsExpanded = true;
            FullTitle = Title + String.Format("({0})", 0);
            Task.Factory.StartNew(() =>
            {
                var cls = CollectionService.Search(ViewLevel);
                // On a null or empty result, Collections keeps its previous value, the title keeps
                // "(0)", and only Status moves to empty.
                if (cls == null || cls.Count == 0)
                {
                    Status = 1;
                    return;
                }
                var newCls = new ObservableCollection<CollectionInfo>();
                foreach (var model in cls)
                {
                    // Each entry's delete action calls this group's Delete with that entry's key.
                    model.DeleteAction = this.Delete;
                    newCls.Add(model);
                }
                // A new collection is assigned instead of refilling the old one, and the setter
                // raises the change.
                Collections = newCls;
                // For example, with 3 entries the title becomes "Notes(3)".
                FullTitle = Title + String.Format("({0})", newCls.Count);
                Status = 2;
                //查询排课完成情况
                try
                {
                    // The status query runs after Status is set to 2, so the entries are published
                    // before their completion state is known. Each returned key is matched to an
                    // entry's ViewLevelId, and keys with no match are ignored. A failure is logged
                    // and leaves the entries and Status unchanged.
                    foreach (var item in CollectionService.SearchStatus(ViewLevel, cls.Select(n => n.ViewLevelId).ToList()))
                    {
                        var model = cls.FirstOrDefault(n => n.ViewLevelId == item.Key);
                        if (model != null)
                        {
                            model.Status = item.Value;
                        }
                    }
                }
                catch (Exception exc)
                {
                    Log.SaveAs(GetType(), "查询排课完成情况异常", exc);
                }
            });
        }

        /// <summary>
        /// Makes no service call. If Collections is null, only the title and Status are reset.
        /// </summary>
        public void Clear()
        {
            if (this.Collections != null)
            {
                this.Collections.Clear();
            }
            this.FullTitle = Title + String.Format("({0})", 0);
            this.Status = 1;
        }

        /// <summary>
        /// Nothing changes locally when the service delete returns false. The first entry with a
        /// matching ID is removed. Deleting the last of 1 entry sets Status to empty and the title
        /// to "Notes(0)".
        /// </summary>
        private void Delete(string keyId)
        {
            if (CollectionService.Delete(keyId))
            {
                //删除单个
                var cur = Collections.FirstOrDefault(n => n.ID == keyId);
                Collections.Remove(cur);
                if (Collections == null || Collections.Count == 0)
                {
                    Status = 1;
                }
                this.FullTitle = Title + String.Format("({0})", this.Collections.Count);
                Messenger.Default.Send<string>(cur.ViewLevelId, MessengerTokenEnum.CollectionChanged);
            }
        }
    }
}
