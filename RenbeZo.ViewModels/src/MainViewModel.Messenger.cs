/*
 * Wires the messages that drive one schedule grid. Messages meant for a single grid arrive under
 * the grid's token plus a suffix such as ClearCourse, LockSingle, AssignCourse or SelectedChanged.
 * Shared tokens are filtered by comparing a carried level with Level, or by IsCurrentView, so only
 * the matching grid reacts. Most handlers end in Search, directly or through Run, which re-queries
 * the grid. GoTo keeps a pending jump in the static sGoTo so that a grid loaded later can finish
 * it in ViewLoad.
 */
using GalaSoft.MvvmLight.Messaging;
using RenbeZo.Models;
using RenbeZo.Models.Courses;
using RenbeZo.Models.Enums;
using RenbeZo.Models.View;
using RenbeZo.Services;
using Schedule.EventArgs;

namespace RenbeZo.ViewModels
{
    public partial class MainViewModel
    {
        /// <summary>
        /// 跳转到还没加载的视图时记下，该视图加载后再跳
        /// </summary>
        private static CourseItemGoToParm sGoTo;

        /// <summary>
        /// 是否 Shell 当前显示的课表
        /// </summary>
        private bool IsCurrentView
        {
            // True only after ViewLoad has set a level whose int value equals
            // CommonConst.ViewLevel. The null check keeps an unloaded grid, whose Level is None,
            // from ever matching.
            get { return ViewObject.ViewLevel != null && (int)Level == CommonConst.ViewLevel; }
        }

        /// <summary>
        /// 格子、关联课表和窗口发给本课表的消息：按 ToKen（格子的 MainToKen）或级别值（CommonConst.ViewLevel）收
        /// </summary>
        private void RegisterMessenger(string toKen)
        {
            // Clearing goes through Run, so a failure is logged and the grid is re-queried either
            // way.
            Messenger.Default.Register<CourseItemEntity>(this, toKen + "ClearCourse", o => Run(() => mScheduleService.CleanCourse(CommonConst.TermId, o, CommonConst.IsAutoCopy)));
            // LockAction true calls LockSeciton and false calls PreLockSection; both pass o.Value
            // as the lock flag and refresh through Run.
            Messenger.Default.Register<LockCurrentWeekPar>(this, toKen + "LockSingle", o =>
            {
                // Declared outside the lambda because an out argument needs a variable to write
                // to.
                string insertId;
                if (o.LockAction)
                    Run(() => mScheduleService.LockSeciton(o.ItemEntity, o.Value, ViewObject.ObjectId, Level));
                else
                    Run(() => mScheduleService.PreLockSection(o.ItemEntity, o.Value, ViewObject.ObjectId, Level, out insertId));
            });
            // The bool chooses between assigning a course and changing the existing one (the
            // right-click path).
            Messenger.Default.Register<CourseItemEntity>(this, toKen + "AssignCourse", o => OpenAssignCourse(o, false));
            Messenger.Default.Register<CourseItemEntity>(this, toKen + "RightKeyChangeCourse", o => OpenAssignCourse(o, true));
            Messenger.Default.Register<AssignCourse>(this, toKen + "AssignCourseCompleted", AssignCourseCompleted);
            // EndDrag follows the insert, so any held course is released and the grid is
            // re-queried even if the insert fails.
            Messenger.Default.Register<AssignCourse>(this, toKen + "InsertCourse", o =>
            {
                Insert(o);
                EndDrag();
            });
            // 拿着课时点中的格子就是放下的地方
            Messenger.Default.Register<SellSelectedChangedEventArgs>(this, toKen + "SelectedChanged", o =>
            {
                // A click drops only while a course is held and the clicked cell carries a course
                // item; otherwise the selection has no effect here.
                if (mDragItem != null && o.CourseItem != null) Drop(o.CourseItem.ItemsSource);
            });
            // Keyed by the level number rather than the grid token; CancelDrag does nothing when
            // nothing is held.
            Messenger.Default.Register<bool?>(this, (int)Level + "CheckThisPoint", o => CancelDrag());
            // When this level becomes active, Prepare copies its week, object and auto-copy
            // setting into the globals without re-querying.
            Messenger.Default.Register<ViewLevelEnum>(this, "ViewLevelChanged", o =>
            {
                if (o == Level) Prepare();
            });

            // Four tokens share one handler, so a jump request from any of them goes through GoTo.
            foreach (var token in new[] { MessengerTokenEnum.GoToOther, MessengerTokenEnum.CourseItemGoTo, MessengerTokenEnum.Course_To_Week_Num, MessengerTokenEnum.CourseItemGoToParm })
                Messenger.Default.Register<CourseItemGoToParm>(this, token, GoTo);
            // Only the grid currently shown forwards the request, and only when the target is
            // another level; the switch itself is left to whoever handles SetViewLevel.
            foreach (var token in new[] { MessengerTokenEnum.JumpToView, MessengerTokenEnum.Course_To_Level_View, MessengerTokenEnum.CollectionJump, MessengerTokenEnum.RecycleLevel })
                Messenger.Default.Register<ViewLevelEnum>(this, token, o =>
                {
                    if (IsCurrentView && o != Level) Messenger.Default.Send(o, MessengerTokenEnum.SetViewLevel);
                });

            // 换教室／教师
            Messenger.Default.Register<AssignCourse>(this, MessengerTokenEnum.AssignCourseToClassRoom, o =>
            {
                // Only the shown grid performs the change, so it runs once instead of once per
                // loaded grid.
                if (!IsCurrentView) return;
                new ClassRoomService().ChangeClassRoomAndTeacher(o.CourseInfo);
                Search();
            });
            Messenger.Default.Register<AssignCourse>(this, MessengerTokenEnum.AssignClassRoom, o =>
            {
                if (IsCurrentView) Search();
            });
            Messenger.Default.Register<ViewLevelEnum>(this, MessengerTokenEnum.BackProgressView, o =>
            {
                if (o == Level) Search();
            });

            // 同步、更新、清除、复制之后刷新课表
            Messenger.Default.Register<int>(this, MessengerTokenEnum.RefreshMainSchedule, o => { if (o == (int)Level) Search(); });
            // Refresh requests carry a level, as an int or as ViewLevelEnum, and only the grid of
            // that level re-queries.
            foreach (var token in new[] { MessengerTokenEnum.LoadSchedule, MessengerTokenEnum.ReSetAll })
                Messenger.Default.Register<ViewLevelEnum>(this, token, o => { if (o == Level) Search(); });
            // Not filtered by level, so every loaded grid re-queries; Search returns early for a
            // grid with no object chosen.
            Messenger.Default.Register<string>(this, MessengerTokenEnum.UpdateMainCourse, o => Search());
            // 收藏夹里删了收藏：收藏框跟着
            Messenger.Default.Register<string>(this, MessengerTokenEnum.CollectionChanged, o =>
            {
                // A null lookup becomes empty, which turns IsCollection off; CollectionCommand
                // also sends this message after its own change.
                ViewObject.CollectionId = CollectionService.Search(Level, ViewObject.ObjectId) ?? string.Empty;
                ViewObject.IsCollection = !string.IsNullOrEmpty(ViewObject.CollectionId);
            });
            Messenger.Default.Register<bool>(this, MessengerTokenEnum.InitMainCurriculumGridEx, o => Search());
            // Either copy notification re-queries the grid, whichever weeks its list names.
            foreach (var token in new[] { MessengerTokenEnum.IsReLoadCopySchoolByWeek, MessengerTokenEnum.NotifyCopyScheduled })
                Messenger.Default.Register<System.Collections.Generic.List<int>>(this, token, o => Search());
        }

        /// <summary>
        /// 跳到某对象某周的课表：Shell 当前课表负责切换视图，目标级别的课表选周、选树节点
        /// </summary>
        private void GoTo(CourseItemGoToParm parm)
        {
            // The request is stored first. If this grid has no level yet, or another level is the
            // target, it stays pending for the target grid's ViewLoad.
            sGoTo = parm;
            if (parm == null || ViewObject.ViewLevel == null) return;
            // The shown grid asks for the view switch; a target grid that is already loaded
            // handles the same message below.
            if (IsCurrentView && parm.JumpToView != Level)
                Messenger.Default.Send(parm.JumpToView, MessengerTokenEnum.SetViewLevel);
            // Grids of other levels stop here and leave sGoTo set.
            if (parm.JumpToView != Level) return;
            // Cleared once the target grid handles it, so a later ViewLoad does not replay it.
            sGoTo = null;
            // If no week's KeyId matches, the current week stays selected.
            foreach (var week in ViewObject.Weeklys)
                if (week.KeyId == parm.Week) ViewObject.SelectedWeeklyInfo = week;
            // For the same object only a re-query is needed; otherwise the tree is asked to select
            // the target node.
            if (ViewObject.ObjectId == parm.KeyId)
                Search();
            else
                ViewObject.TreeVm.SetSelectedItem(parm.KeyId, true);
        }
    }
}
