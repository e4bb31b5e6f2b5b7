/*
 * Lists upload conflicts grouped by class, teacher and classroom, on top of ConflictListViewModel.
 * RefreshConflict is the common path: it stores the requested weeks in ConflictWeeks and, on a
 * worker task, asks the upload service to fetch conflicts from the server and searches them
 * through the conflict service. It then splits the results by ConflictType into the three sources
 * on the UI thread. It runs on LoadConflict messages, on the adjust-course command, after adjusted
 * lessons are cleared and after an item is handled, and each later call reuses the stored weeks.
 */
using CommonHelper;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.Models.Conflict;
using RenbeZo.Models.Enums;
using RenbeZo.Services;

namespace RenbeZo.ViewModels
{
    public class UploadConflictListViewModel : ConflictListViewModel
    {
        /// <summary>
        /// 调课冲突信息
        /// </summary>
        public ICommand AdjustCourseCommand { get; private set; }

        /// <summary>
        /// 清除调课冲突信息
        /// </summary>
        public ICommand UploadClearAdjectCourseCommand { get; private set; }

        private bool uploadIsShowAdjustCourse;
        /// <summary>
        /// 是不是显示调课Machers
        /// </summary>
        public bool UploadIsShowAdjustCourse
        {
            get { return uploadIsShowAdjustCourse; }
            set
            {
                if (uploadIsShowAdjustCourse == value)
                {
                    return;
                }

                uploadIsShowAdjustCourse = value;
                RaisePropertyChanged("UploadIsShowAdjustCourse");
            }
        }

        private List<ConflictCourseInfo> mConflictCourseInfos;
        private IConflictService cs = new ConflictService();

        private List<string> ConflictWeeks = new List<string>();

        public UploadConflictListViewModel()
            : base()
        {
            AdjustCourseCommand = new RelayCommand(() => { SearchAdjustCourseByValue(); });
            UploadClearAdjectCourseCommand = new RelayCommand(ClearAdjectCourse);
            // These flags mark the list as showing upload rather than sync conflicts.
            isSyncConflictType = false;
            IsUploadConflictType = true;
            // A LoadConflict message carrying a week list reloads the conflicts for those weeks
            // and keeps the list as ConflictWeeks for later refreshes.
            Messenger.Default.Register<List<string>>(this, MessengerTokenEnum.LoadConflict, RefreshConflict);
        }

        private void ClearAdjectCourse()
        {
            // This runs only when the user confirms. The query passes true for the adjust-course
            // flag and keeps the adjusted lessons only, even when UploadIsShowAdjustCourse is off.
            MessageBoxExControl.Default.ShowDialog("提示", "清除调课冲突的节次，只会清除自己有排课权限的课程。", MessageType.提示, MessageBoxButtonType.Ok_Cancel, 350, 200, delegate (MessageBoxResultType result)
            {
                if (result == MessageBoxResultType.Ok)
                {
                    // Both the Count check and the loop enumerate the filtered result. When
                    // nothing matches, no ids are cleared and no refresh or messages follow.
                    IEnumerable<ConflictCourseInfo> thisOrAllAdjustCourse = cs.SearchServerConfliCatByTermId(CommonConst.TermId, true, ConflictWeeks).Where(c => c.isAdjust == 1);
                    if (thisOrAllAdjustCourse.Count() > 0)
                    {
                        List<string> allIds = new List<string>();
                        foreach (ConflictCourseInfo item in thisOrAllAdjustCourse)
                        {
                            // Ids from every adjusted conflict are collected into one list, so
                            // CleanCourseByConflictInfo is called once for all of them.
                            allIds.AddRange(item.ScheduleResltIds);
                        }
                        cs.CleanCourseByConflictInfo(allIds);
                        // The conflict list is reloaded with the stored weeks right after
                        // cleaning. The main schedule is then told to stop and refresh on a worker
                        // task, and the bubble is hidden once both messages are sent.
                        RefreshConflict(ConflictWeeks);
                        BubbleEx.Show("正在刷新", 0, 2000);
                        Task.Factory.StartNew(() =>
                        {
                            Messenger.Default.Send<object>(null, CommonConst.ViewLevel + "StopMainSchedule");
                            Messenger.Default.Send(CommonConst.ViewLevel, MessengerTokenEnum.RefreshMainSchedule);
                            BubbleEx.Hide();
                        });
                    }
                }
            },false,3000,"确定",false);
        }

        private void SearchAdjustCourseByValue()
        {
            // Re-queries with the last stored weeks, so the current UploadIsShowAdjustCourse value
            // decides whether adjusted lessons are included.
            RefreshConflict(ConflictWeeks);
        }

        private void RefreshConflict(List<string> weeks = null )
        {
            // The argument replaces ConflictWeeks even when it is null (the default), and null is
            // then passed on to the search.
            ConflictWeeks = weeks;
            IsDection = true;
            List<ConflictCourseInfo> runInfos = new List<ConflictCourseInfo>();
            // The field points at the new, empty list at once; it gains items only when the UI
            // callback below fills it.
            mConflictCourseInfos = runInfos;
            Task.Factory.StartNew(() =>
            {
                IEnumerable<ConflictCourseInfo> conflictItems = null;
                try
                {
                    IUploadSchoolService uploadSchoolService = SimpleIoc.Default.GetInstance<IUploadSchoolService>();
                    // A failed server fetch is only logged and the local search still runs. An
                    // exception in either call leaves conflictItems null.
                    if (uploadSchoolService != null && !uploadSchoolService.GetServiceConflictCat(CommonConst.TermId, CommonConst.UserId))
                    {
                        Log.SaveAs(GetType(), "OpenConflict点击上传冲突Tab获取冲突信息异常！");
                    }
                    conflictItems = cs.SearchServerConfliCatByTermId(CommonConst.TermId, UploadIsShowAdjustCourse, weeks);
                }
                catch (Exception e)
                {
                    Log.SaveAs(GetType(), "查找上传冲突异常：", e);
                }
                // Runs on the UI thread. When conflictItems is null or empty, all three sources
                // are updated with empty sets, which clears the lists.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    try
                    {
                        if (conflictItems != null && conflictItems.Any())
                        {
                            foreach (ConflictCourseInfo item in conflictItems)
                            {
                                runInfos.Add(item);
                            }
                        }
                        UpdateSource(classObject, runInfos.Where(n => n.ConflictType == (int)ScheduleConflictTypeEnum.教班), false);
                        UpdateSource(teacherObject, runInfos.Where(n => n.ConflictType == (int)ScheduleConflictTypeEnum.教师), false);
                        UpdateSource(classRoomObject, runInfos.Where(n => n.ConflictType == (int)ScheduleConflictTypeEnum.教室), false);
                    }
                    catch (Exception e)
                    {
                        Log.SaveAs(GetType(), "加载上传冲突异常：", e);
                    }
                    finally
                    {
                        // Clears the busy flag even when updating a source throws.
                        IsDection = false;
                    }
                });
            });
        }

        internal override bool SetIsHaveConflict(TreeItemType type, bool isHaveConflict)
        {
            bool isSuccess = base.SetIsHaveConflict(type, isHaveConflict);
            // The base result is broadcast under RefreshUploadRichTabConflict before being
            // returned.
            Messenger.Default.Send(isSuccess, MessengerTokenEnum.RefreshUploadRichTabConflict);
            return isSuccess;
        }

        public override bool IsUpload()
        {
            return true;
        }

        public override void ItemHoved(ConflictCourseInfo info)
        {
            // The base handling runs first. Then the upload conflict for the item's schedule
            // result ids is cleared and the list is reloaded for the stored weeks.
            base.ItemHoved(info);
            cs.ClearUploadConfilct(info.ScheduleResltIds);
            RefreshConflict(ConflictWeeks);
        }
    }
}
