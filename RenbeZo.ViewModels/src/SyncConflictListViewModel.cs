/*
 * Lists same-time timetable conflicts for the admin domain in three groups (class, teacher,
 * classroom) and reloads them when a command or messenger message asks. A refresh empties the
 * three sources on the calling thread, queries ConflictService on a background task, flattens each
 * keyed group of SyncConflictInfo into ConflictCourseInfo rows and hands them back on the UI
 * dispatcher. The isLoading flag is shared by every refresh path and is reset only in that
 * dispatcher callback. The view model also tells a notification sender whether the admin domain
 * has conflicts. After the user confirms, it can clear all adjusted-course sessions and ask the
 * main schedule to reload.
 */
using CommonHelper;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.Models.Conflict;
using RenbeZo.Models.Courses;
using RenbeZo.Models.Enums;
using RenbeZo.Services;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using RenbeZo.Dao;
using RenbeZo.Global;

namespace RenbeZo.ViewModels
{
    /// <summary>
    /// Sync-conflict variant of ConflictListViewModel; it also overrides SetIsHaveConflict to
    /// broadcast the result, and IsUpload to always return false.
    /// </summary>
    public class SyncConflictListViewModel : ConflictListViewModel
    {
        #region 调课

        /// <summary>
        /// 刷新
        /// </summary>
        public ICommand RefreshCommand { get; set; }

        /// <summary>
        /// 调课
        /// </summary>
        public ICommand ShowAdjustCourseCommand { get; set; }

        /// <summary>
        /// 清除调课
        /// </summary>
        public ICommand ClearAdjectCourseCommand { get; set; }

        /// <summary>
        /// 是否显示调课
        /// </summary>
        public bool IsShowAdjustCourse { get; set; }

        /// <summary>
        /// Toggled by ShowAdjustCourseCommand and passed as the second argument to RefreshConflict,
        /// which forwards it to the service query; UpdateSource receives IsShowAdjustCourse
        /// instead.
        /// </summary>
        public bool IsShowIsAdjust = false;
        #endregion 调课

        #region 查询

        private ConflictService service = new ConflictService();
        /// <summary>
        /// Guards RefreshConflict: set when a refresh starts and cleared only after the UI update
        /// finishes.
        /// </summary>
        private bool isLoading;
        /// <summary>
        /// Filled only by the SyncConflictSelectWeek message and read only by
        /// GetAdminDomainIsConflict; null until that message arrives.
        /// </summary>
        private List<int> SearchWeeks { get; set; }
        #endregion 查询

        public SyncConflictListViewModel()
        {
            isSyncConflictType = true;
            Messenger.Default.Register<List<int>>(this, RenbeZo.Models.Enums.MessengerTokenEnum.SyncConflictSelectWeek, val =>
                {
                    this.SearchWeeks = val;
                });

            #region 管理员域冲突查询

            // The answer goes back through the message's own callback on the sender's thread, so
            // the service query runs synchronously there; other notification texts are ignored.
            Messenger.Default.Register<GalaSoft.MvvmLight.Messaging.NotificationMessageAction<bool>>(this, (msg) =>
            {
                if (msg.Notification == "SearchAdminDomian")
                {
                    msg.Execute(GetAdminDomainIsConflict());
                }
            });

            #endregion 管理员域冲突查询

            #region 只刷新树控件

            // Tree-only refresh for the weeks in the message, with the adjust flag off.
            Messenger.Default.Register<List<int>>(this, MessengerTokenEnum.RightTeacherSyncConflict, m =>
            {
                this.RefreshConflict(false, m);
            });

            #endregion 只刷新树控件


            #region 调课

            // Re-queries with the current adjust toggle and no week filter.
            RefreshCommand = new RelayCommand(() =>
            {
                RefreshConflict(IsShowIsAdjust);
            });

            ShowAdjustCourseCommand = new RelayCommand(() =>
            {
                IsShowIsAdjust = !IsShowIsAdjust;
                RefreshConflict(IsShowIsAdjust);

            });

            ClearAdjectCourseCommand = new RelayCommand(() =>
            {
                ClearAdjustCourse(true);
            });


            #endregion 调课
        }

        /// <summary>
        /// 管理员域中是否由冲突
        /// </summary>
        /// <returns></returns>
        private bool GetAdminDomainIsConflict()
        {
            var sameTimeConflicts = service.SearchSameTimeConflict(CommonConst.TermId, CommonConst.AdminDomainTeachClassId, false, false, true, SearchWeeks);

            // True whenever the returned dictionary has at least one view-level key, even if that
            // key's inner lists are empty; null or empty gives false.
            if (sameTimeConflicts != null && sameTimeConflicts.Count > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 刷新冲突
        /// </summary>
        private void RefreshConflict(bool obj, List<int> weeks = null)
        {
            // A call made while a load is pending is dropped, not queued; for example the refresh
            // after clearing adjusted courses does nothing if a load is still running.
            if (isLoading) return;
            isLoading = true;
            IsDection = true;

            try
            {
                // Emptying the sources before the background query means the lists stay blank
                // until the new results are posted.
                UpdateSource(this.classObject, null, false);
                UpdateSource(this.teacherObject, null, false);
                UpdateSource(this.classRoomObject, null, false);
            }
            catch (Exception ex)
            {
                Log.SaveAs(GetType(), "加载同步冲突失败1：", ex);
            }

            Task.Factory.StartNew(() =>
            {
                List<ConflictCourseInfo> classConflictItems = new List<ConflictCourseInfo>();
                List<ConflictCourseInfo> teacherConflictItems = new List<ConflictCourseInfo>();
                List<ConflictCourseInfo> classRoomConflictItems = new List<ConflictCourseInfo>();
                try
                {
                    // If the service throws or returns null, the catch below logs it and the three
                    // empty lists are still published, so the UI shows no conflicts.
                    var sameTimeConflicts = service.SearchSameTimeConflict(CommonConst.TermId, CommonConst.AdminDomainTeachClassId, obj, false, false, weeks);

                    // A view level missing from the result leaves its list empty, which clears
                    // that source.
                    if (sameTimeConflicts.ContainsKey(ViewLevelEnum.Class))
                    {
                        var classDict = sameTimeConflicts[ViewLevelEnum.Class];
                        var classConflicts = GetConflict(classDict).ToList();
                        if (classConflicts.Any())
                        {
                            classConflictItems.AddRange(classConflicts);
                        }
                    }
                    if (sameTimeConflicts.ContainsKey(ViewLevelEnum.Teacher))
                    {
                        var teacherDict = sameTimeConflicts[ViewLevelEnum.Teacher];
                        var teacherConflicts = GetConflict(teacherDict).ToList();
                        if (teacherConflicts.Any())
                        {
                            teacherConflictItems.AddRange(teacherConflicts);
                        }
                    }
                    if (sameTimeConflicts.ContainsKey(ViewLevelEnum.ClassRoom))
                    {
                        var classRoomDict = sameTimeConflicts[ViewLevelEnum.ClassRoom];
                        var classRoomConflicts = GetConflict(classRoomDict).ToList();
                        if (classRoomConflicts.Any())
                        {
                            classRoomConflictItems.AddRange(classRoomConflicts);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.SaveAs(GetType(), "查询同步冲突失败:", ex);
                }

                // Runs on the UI thread; the finally block resets both flags even if UpdateSource
                // throws, otherwise every later refresh would be blocked.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    try
                    {
                        UpdateSource(this.ClassObject, classConflictItems, IsShowAdjustCourse);
                        UpdateSource(this.TeacherObject, teacherConflictItems, IsShowAdjustCourse);
                        UpdateSource(this.ClassRoomObject, classRoomConflictItems, IsShowAdjustCourse);
                    }
                    catch (Exception ex)
                    {
                        Log.SaveAs(GetType(), "加载同步冲突失败：", ex);
                    }
                    finally
                    {
                        IsDection = false;
                        isLoading = false;
                    }
                });
            });

        }

        /// <summary>
        /// 获得节点课程信息列表
        /// </summary>
        /// <param name="dict">同步冲突集合</param>
        /// <returns></returns>
        private IEnumerable<ConflictCourseInfo> GetConflict(Dictionary<string, List<SyncConflictInfo>> dict)
        {
            // A lazy iterator; callers force it with ToList inside their try block, so mapping
            // errors are caught there. Example: key "A" with two items and key "B" with one gives
            // three rows, two of them with ConflictId "A".
            foreach (var conflict in dict)
            {
                foreach (var item in conflict.Value)
                {
                    var conflictInfo = GetCourseInfo(item, conflict.Key);

                    yield return conflictInfo;
                }
            }
        }

        /// <summary>
        /// GetCourseInfo
        /// </summary>
        /// <param name="con"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private ConflictCourseInfo GetCourseInfo(SyncConflictInfo con, string key)
        {
            // The dictionary key becomes ConflictId, the int TimeType is cast to TimeTypeEnum, and
            // IsSolve always starts false.
            return new ConflictCourseInfo
            {
                ConflictId = key,
                CourseName = con.CourseName,
                Week = con.Week,
                Section = con.Section,
                WeekDay = con.WeekDay,
                TimeType = (TimeTypeEnum)con.TimeType,
                Reason = con.Reson,
                isAdjust = con.IsAdjust,
                IsSolve = false,
                thisCourseName = con.thisCourseName
            };
        }

        /// <summary>
        /// 刷新调课
        /// </summary>
        /// <param name="obj"></param>
        private void ShowAdjustCourse(bool obj)
        {
            Console.WriteLine("IsShowAdjustCourse=" + IsShowAdjustCourse + "####");
            UpdateSource(classObject, null, IsShowAdjustCourse);
            UpdateSource(teacherObject, null, IsShowAdjustCourse);
            UpdateSource(classRoomObject, null, IsShowAdjustCourse);
        }

        /// <summary>
        /// 清除所有调课
        /// </summary>
        /// <param name="obj"></param>
        private void ClearAdjustCourse(bool obj)
        {
            // Only the Ok result does anything; Cancel closes the dialog and nothing changes.
            MessageBoxExControl.Default.ShowDialog(
                 "提示", "确定要清除所有调课冲突的节次吗？\n   1.只能清除自己有排课权限的节次\n   2.清除后无法恢复，请谨慎操作", MessageType.Ask, MessageBoxButtonType.OkCancel, 350, 200, dialogResult =>
                {
                    if (dialogResult == MessageBoxResultType.Ok)
                    {
                        // Queries every week (null filter) with its own flag combination,
                        // different from the refresh and admin-check queries.
                        var conflicts = service.SearchSameTimeConflict(CommonConst.TermId, CommonConst.AdminDomainTeachClassId, true, true, false, null);

                        // If the dictionary is empty, there is nothing to clear and the handler
                        // returns.
                        if (conflicts.Count() <= 0) return;//无校验调课信息则结束

                        List<string> result = new List<string>();

                        // Three levels: view level, then conflict key, then the list of conflict
                        // infos; every info's ResultIds are collected as they are, so an id
                        // reported under several view levels appears more than once.
                        foreach (var viewConflict in conflicts)
                        {
                            foreach (var conflictItem in viewConflict.Value)
                            {
                                foreach (var resultItem in conflictItem.Value)
                                {
                                    result.AddRange(resultItem.ResultIds);
                                }
                            }
                        }

                        // Cleaning happens before the refresh, so the reloaded list reflects the
                        // removed sessions.
                        service.CleanCourseByConflictInfo(result);

                        RefreshConflict(true);

                        // The bubble shows while a background task sends the stop and reload
                        // messages, then hides.
                        BubbleEx.Show("正在刷新", 0, 2000);
                        Task.Factory.StartNew(() =>
                        {
                            // The token is the current view level followed by "StopMainSchedule",
                            // so only receivers registered for that view level react.
                            Messenger.Default.Send<object>(null, CommonConst.ViewLevel + "StopMainSchedule");
                            Messenger.Default.Send((ViewLevelEnum)CommonConst.ViewLevel, MessengerTokenEnum.LoadSchedule);
                            BubbleEx.Hide();
                        });
                    }
                }, false, 3000, "确定", false
            );
        }

        /// <summary>
        /// Whatever the base method returns is also broadcast on ShowImage before it is returned.
        /// </summary>
        internal override bool SetIsHaveConflict(TreeItemType type, bool isHaveConflict)
        {
            var result = base.SetIsHaveConflict(type, isHaveConflict);
            Messenger.Default.Send(result,MessengerTokenEnum.ShowImage);
            return result;
        }

        public override bool IsUpload()
        {
            return false;
        }
    }
}
