/*
 * A WPF templated control that draws one timetable cell for a course entity, colours it by
 * selection and scheduling state, offers right-click menus to assign, reserve, lock, change or
 * clear courses, and broadcasts selection and those actions as Messenger messages. Dependency
 * property changes go through static callbacks into instance Set methods. OnApplyTemplate finds
 * the named template parts, wires events and commands, and replays the current source, count and
 * selection, because callbacks that ran before the template existed found no parts. SetSource
 * rebuilds a CourseInfoControl child inside the container grid, binds several properties back to
 * the entity and recalculates the background. ToKen and MainToKen must be set for incoming and
 * outgoing messages to use the expected tokens.
 */
#region 引用
using Schedule.EventArgs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Data;
using CommonHelper;
using RenbeZo.Models;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Command;
using RenbeZo.Models.Enums;
using RenbeZo.Services;
using RenbeZo.Models.View;
using RenbeZo.Models.Courses;
using System.Diagnostics;
using System.Threading;
#endregion

namespace Schedule
{
    public class CourseItem : Control, IDisposable
    {
        /// <summary>
        /// The previous ItemsSource passed to SetSource. The right-click handler compares it with
        /// the current entity to decide whether an existing context menu still fits. It is
        /// overwritten on every SetSource call, and calls that pass no old entity (template replay,
        /// Lock, the entity Action) set it to null.
        /// </summary>
        private RenbeZo.Models.CourseItemEntity oldEntity;
        #region 依赖属性
        /// <summary>
        /// 课程信息
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(RenbeZo.Models.CourseItemEntity), typeof(CourseItem), new PropertyMetadata(OnItemsSourceChanged));

        /// <summary>
        /// Selection flag; a change recolours the cell, and becoming true broadcasts the selection
        /// through SetIsSelected.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
        "IsSelected", typeof(bool), typeof(CourseItem), new PropertyMetadata(OnIsSelectedChanged));

        /// <summary>
        /// Display options forwarded to the current CourseInfoControl child and to the tooltip by
        /// SetDisplays.
        /// </summary>
        public static readonly DependencyProperty DisplaysProperty = DependencyProperty.Register(
         "Displays", typeof(IEnumerable<DisplayEnum>), typeof(CourseItem), new PropertyMetadata(OnDisplayChanged));

        /// <summary>
        /// Message token prefix for this cell. Changing it re-registers the Messenger handlers for
        /// ToKen + "ChangedSize" and "ClearToolTip". It also prefixes the SelectedChanged message
        /// sent by relation cells and by the entity Action.
        /// </summary>
        public static readonly DependencyProperty ToKenProperty = DependencyProperty.Register(
                  "ToKen", typeof(string), typeof(CourseItem), new PropertyMetadata(OnToKenChanged));

        /// <summary>
        /// Prefix for most outgoing tokens: LockSingle, ClearCourse, AssignCourse, InsertCourse,
        /// RightKeyChangeCourse and, for ordinary cells, SelectedChanged. It has no callback, so it
        /// only needs to be set before those actions run.
        /// </summary>
        public static readonly DependencyProperty MainToKenProperty = DependencyProperty.Register(
          "MainToKen", typeof(string), typeof(CourseItem));

        /// <summary>
        /// Marks a cell shown in a related schedule. RegisterControl reads it once to shrink the
        /// icons, so a later change does not resize them. It also selects the jump-style context
        /// menu on right click and hides the adjust border and past-selection icon.
        /// </summary>
        public static readonly DependencyProperty IsRelationScheduleProperty = DependencyProperty.Register(
       "IsRelationSchedule", typeof(bool), typeof(CourseItem));


        /// <summary>
        /// Forwarded to the current CourseInfoControl child and copied into each newly built child.
        /// </summary>
        public static readonly DependencyProperty IsShortForProperty = DependencyProperty.Register(
              "IsShortFor", typeof(bool), typeof(CourseItem), new PropertyMetadata(OnIsShortForChanged));
        /// <summary>
        /// 对现有课表数据的占用
        /// </summary>
        public static readonly DependencyProperty IsNotScheduleProperty = DependencyProperty.Register(
             "IsNotSchedule", typeof(bool), typeof(CourseItem));

        /// <summary>
        /// The count is shown by the child control as a string; a change only reaches a child that
        /// already exists.
        /// </summary>
        public static readonly DependencyProperty CourseCountProperty = DependencyProperty.Register(
              "CourseCount", typeof(int), typeof(CourseItem), new PropertyMetadata(OnCourseCountChanged));

        /// <summary>
        /// When true, the lock, reserve, flag and invalid icons stay hidden and no tooltip is
        /// created for the child.
        /// </summary>
        public static readonly DependencyProperty IsAdornerProperty = DependencyProperty.Register(
             "IsAdorner", typeof(bool), typeof(CourseItem));

        /// <summary>
        /// IsUserLock and IsSysLock mirror the entity's ViewLock and SysLock; SetSource and the
        /// lock commands write them.
        /// </summary>
        public static readonly DependencyProperty IsUserLockProperty = DependencyProperty.Register(
            "IsUserLock", typeof(bool), typeof(CourseItem));
        public static readonly DependencyProperty IsSysLockProperty = DependencyProperty.Register(
          "IsSysLock", typeof(bool), typeof(CourseItem));

        /// <summary>
        /// The callback writes the same value back through SetIsASCourse; the value is already
        /// equal, so no second change is raised.
        /// </summary>
        public static readonly DependencyProperty IsASCourseProperty = DependencyProperty.Register(
            "IsASCourse", typeof(bool), typeof(CourseItem), new PropertyMetadata(OnIsASCourseChanged));

        public static readonly DependencyProperty IsViewLockProperty = DependencyProperty.Register(
            "IsViewLock", typeof(bool), typeof(CourseItem), new PropertyMetadata(OnViewLockChanged));

        /// <summary>
        /// Copied from the entity in SetSource; while true, a left click does not select the cell.
        /// </summary>
        public static readonly DependencyProperty IsForbidScheduleProperty = DependencyProperty.Register(
            "IsForbidSchedule", typeof(bool), typeof(CourseItem));

        /// <summary>
        /// Prefix for the CleanAllSelected broadcast and for the extra SelectedChanged message that
        /// cells with IsNotSchedule send.
        /// </summary>
        public static readonly DependencyProperty MesTokenStringProperty = DependencyProperty.Register(
            "MesTokenString", typeof(string), typeof(CourseItem));

        public static readonly DependencyProperty IsLimitScheduleProperty = DependencyProperty.Register(
            "IsLimitSchedule", typeof(bool), typeof(CourseItem));

        /// <summary>
        /// Tri-state result: null means no clash reasons, and true or false picks the background
        /// colour in SetBackground. A false value also makes AssignCourse(AssignCourse) drop the
        /// request.
        /// </summary>
        public static readonly DependencyProperty IsScheduleProperty = DependencyProperty.Register(
            "IsSchedule", typeof(bool?), typeof(CourseItem), new PropertyMetadata(OnIsSchedule));

        /// <summary>
        /// Bound to the entity's IsClash in SetSource, so it follows the entity rather than being
        /// set directly.
        /// </summary>
        public static readonly DependencyProperty IsClashProperty = DependencyProperty.Register(
            "IsClash", typeof(bool), typeof(CourseItem), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnIsClashChanged)));

        /// <summary>
        /// Bound to the entity's IsOccupy in SetSource; a change shows or hides the flag icon. When
        /// true, it blocks jumps and most menu actions.
        /// </summary>
        public static readonly DependencyProperty IsOccupyProperty = DependencyProperty.Register(
            "IsOccupy", typeof(bool), typeof(CourseItem), new PropertyMetadata(new PropertyChangedCallback(OnIsOccupyProperty)));

        /// <summary>
        /// 课程安排是否已经完成
        /// </summary>
        public static readonly DependencyProperty IsScheduleCompleteProperty = DependencyProperty.Register(
            "IsScheduleComplete", typeof(bool), typeof(CourseItem), new PropertyMetadata(OnIsScheduleComplete));

        /// <summary>
        /// 不符合排课原因
        /// </summary>
        public static readonly DependencyProperty ReasonsProperty = DependencyProperty.Register(
            "Reasons", typeof(IEnumerable<string>), typeof(CourseItem), new PropertyMetadata(OnReasonsChanged));

        /// <summary>
        /// Set by SetBackground: true only when a selected cell takes one of the branches that mark
        /// it, otherwise reset to false on each call.
        /// </summary>
        public static readonly DependencyProperty IsSyncProperty = DependencyProperty.Register(
    "IsSync", typeof(bool), typeof(CourseItem));

        /// <summary>
        /// Integer registered as "IsTKCourse" and exposed through IsV8Schedule; a value of 1 shows
        /// the bor_tkDom border on non-relation cells.
        /// </summary>
        public static readonly DependencyProperty IsTKCourseProperty = DependencyProperty.Register(
     "IsTKCourse", typeof(int), typeof(CourseItem), new PropertyMetadata(CourseTypeChanger));
        /// <summary>
        /// 过去周期是否选中
        /// </summary>
        public static readonly DependencyProperty IsPastSelectedProperty = DependencyProperty.Register(
            "IsPastSelected", typeof(bool), typeof(CourseItem), new PropertyMetadata(UpdatePastSelected));
        #endregion

        #region CourseProperty 课程字段
        /// <summary>
        /// Registered under the name "Courses" and bound to the entity's Courses in SetSource.
        /// Replacing that list on the entity therefore rebuilds the cell's child through
        /// CourseChanged.
        /// </summary>
        public static readonly DependencyProperty CourseProperty = DependencyProperty.Register(
            "Courses", typeof(List<CourseInfo>), typeof(CourseItem), new PropertyMetadata(CourseChanged));

        /// <summary>
        /// Rebuilds the child from the new list. A null list is ignored inside CreateCourseInfo, so
        /// the old child stays.
        /// </summary>
        private static void CourseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            var courseItem = d as CourseItem;
            if (courseItem == null) return;
            courseItem.CreateCourseInfo(e.NewValue as List<CourseInfo>);
        }
        #endregion

        #region 控件
        /// <summary>
        /// Template parts located by name in RegisterControl. Any of them can be null when the
        /// template lacks that part, so each use checks for null first.
        /// </summary>
        private Grid mInvalid;
        private Grid mContainer;
        private Image mLockImage;
        private Image mFlagImage;
        private Image mCourses;
        private Popup mPopResaon;
        private Image mReserveImage;
        private Image mPastSelect;
        private Border mTKBorder;
        private CourseInfoControl uiCourseInfoControl;
        #endregion

        /// <summary>
        /// The static callbacks below cast the owner, ignore anything that is not a CourseItem, and
        /// hand the new value to the matching instance method.
        /// </summary>
        private static void OnIsShortForChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue == e.NewValue) return;
            var item = d as CourseItem;
            if (item == null) return;
            item.SetIsShortFor(Convert.ToBoolean(e.NewValue));
        }

        private static void OnIsDragChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            var item = d as CourseItem;
            if (item == null) return;
            item.SetIsDrag(Convert.ToBoolean(e.NewValue));
        }

        private static void OnDisplayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            var item = d as CourseItem;
            if (item == null) return;
            item.SetDisplays(e.NewValue as IEnumerable<DisplayEnum>);
        }

        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue == e.NewValue) return;
            var item = d as CourseItem;
            if (item == null) return;
            item.SetIsSelected(Convert.ToBoolean(e.NewValue));
        }

        /// <summary>
        /// Only re-registers the Messenger handlers; RegisterMessenger itself skips a null token.
        /// </summary>
        private static void OnToKenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            var item = d as CourseItem;
            if (item == null) return;
            item.RegisterMessenger();
        }

        /// <summary>
        /// Both the new and the old entity are passed so SetSource can keep the old one in
        /// oldEntity for the right-click handler.
        /// </summary>
        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            var item = d as CourseItem;
            if (item == null) return;
            item.SetSource(e.NewValue as RenbeZo.Models.CourseItemEntity, e.OldValue as RenbeZo.Models.CourseItemEntity);
        }

        private static void OnViewLockChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            var item = d as CourseItem;
            if (item == null) return;
            item.SetCourseLock((bool)e.NewValue);
        }

        private static void OnIsASCourseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            var item = d as CourseItem;
            if (item == null) return;
            item.SetIsASCourse((bool)e.NewValue);
        }

        private static void OnCourseCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            var item = d as CourseItem;
            if (item == null) return;
            item.SetCourseCount(Convert.ToInt32(e.NewValue));
        }

        private static void ChangeViewLock(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            var item = d as CourseItem;
            if (item == null) return;
            item.SetCourseCount(Convert.ToInt32(e.NewValue));
        }

        private static void OnIsScheduleComplete(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            var item = d as CourseItem;
            if (item == null) return;
            item.SetIsScheduleComplete((bool)e.NewValue);
        }

        /// <summary>
        /// Only the background depends on IsSchedule, so only SetBackground runs.
        /// </summary>
        private static void OnIsSchedule(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            var item = d as CourseItem;
            if (item == null) return;
            item.SetBackground();
        }

        private static void UpdatePastSelected(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as CourseItem;
            if (item == null) return;
            item.SetPastSelected(Convert.ToBoolean(e.NewValue));
        }

        private static void OnReasonsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            var item = d as CourseItem;
            if (item == null) return;
            item.SetReasons(e.NewValue as IEnumerable<string>);
        }

        /// <summary>
        /// The value is unboxed as int, matching the int type of IsTKCourseProperty.
        /// </summary>
        private static void CourseTypeChanger(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            var item = d as CourseItem;
            if (item == null) return;
            item.SetTKBorder((int)e.NewValue);
        }
        
        private static void OnIsOccupyProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            var item = d as CourseItem;
            if (item == null) return;
            item.SetIsOccupy((bool)e.NewValue);
        }

        private static void OnIsClashChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            var item = d as CourseItem;
            if (item == null) return;
            item.SetIsClash((bool)e.NewValue);
        }
        #region  属性
        /// <summary>
        /// Created lazily as a new GUID on first read and kept for the life of the control. It
        /// identifies this cell in CommonConst.ThisSelectDom and in selection messages.
        /// </summary>
        private string mItemId = string.Empty;
        public string ItemId
        {
            get
            {
                if (string.IsNullOrEmpty(mItemId))
                    mItemId = Guid.NewGuid().ToString();
                return mItemId;
            }
        }

        public RenbeZo.Models.CourseItemEntity ItemsSource
        {
            get
            {
                return (RenbeZo.Models.CourseItemEntity)GetValue(ItemsSourceProperty);
            }
            set
            {
                SetValue(ItemsSourceProperty, value);
            }
        }
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// Wrapper over IsTKCourseProperty; the name differs from the registered "IsTKCourse".
        /// </summary>
        public int IsV8Schedule
        {
            get { return (int)GetValue(IsTKCourseProperty); }
            set { SetValue(IsTKCourseProperty, value); }
        }
        public bool IsAdorner
        {
            get { return (bool)GetValue(IsAdornerProperty); }
            set { SetValue(IsAdornerProperty, value); }
        }
        public bool IsASCourse
        {
            get { return (bool)GetValue(IsASCourseProperty); }
            set { SetValue(IsASCourseProperty, value); }
        }

        public string ToKen
        {
            get { return (string)GetValue(ToKenProperty); }
            set { SetValue(ToKenProperty, value); }
        }

        public string MainToKen
        {
            get { return (string)GetValue(MainToKenProperty); }
            set { SetValue(MainToKenProperty, value); }
        }

        public bool IsRelationSchedule
        {
            get { return (bool)GetValue(IsRelationScheduleProperty); }
            set { SetValue(IsRelationScheduleProperty, value); }
        }
        public bool IsShortFor
        {
            get { return (bool)GetValue(IsShortForProperty); }
            set { SetValue(IsShortForProperty, value); }
        }
        public bool IsNotSchedule
        {
            get { return (bool)GetValue(IsNotScheduleProperty); }
            set { SetValue(IsNotScheduleProperty, value); }
        }
        public bool IsViewLock
        {
            get { return (bool)GetValue(IsViewLockProperty); }
            set { SetValue(IsViewLockProperty, value); }
        }

        public bool IsUserLock
        {
            get { return (bool)GetValue(IsUserLockProperty); }
            set { SetValue(IsUserLockProperty, value); }
        }
        public bool IsSysLock
        {
            get { return (bool)GetValue(IsSysLockProperty); }
            set { SetValue(IsSysLockProperty, value); }
        }

        public bool IsForbidSchedule
        {
            get { return (bool)GetValue(IsForbidScheduleProperty); }
            set { SetValue(IsForbidScheduleProperty, value); }
        }

        public bool IsClash
        {
            get { return (bool)GetValue(IsClashProperty); }
            set { SetValue(IsClashProperty, value); }
        }
        public string MesTokenString
        {
            get { return (string)GetValue(MesTokenStringProperty); }
            set { SetValue(MesTokenStringProperty, value); }
        }

        public bool? IsSchedule
        {
            get { return (bool?)GetValue(IsScheduleProperty); }
            set { SetValue(IsScheduleProperty, value); }
        }

        public bool IsOccupy
        {
            get { return (bool)GetValue(IsOccupyProperty); }
            set { SetValue(IsOccupyProperty, value); }
        }

        public bool IsLimitSchedule
        {
            get { return (bool)GetValue(IsLimitScheduleProperty); }
            set { SetValue(IsLimitScheduleProperty, value); }
        }

        public bool IsScheduleComplete
        {
            get { return (bool)GetValue(IsScheduleCompleteProperty); }
            set { SetValue(IsScheduleCompleteProperty, value); }
        }

        public IEnumerable<string> Reasons
        {
            get { return (IEnumerable<string>)this.GetValue(ReasonsProperty); }
            set { this.SetValue(ReasonsProperty, value); }
        }
        public bool IsSync
        {
            get { return (bool)GetValue(IsSyncProperty); }
            set { SetValue(IsSyncProperty, value); }
        }
        public bool IsPastSelected
        {
            get { return (bool)GetValue(IsPastSelectedProperty); }
            set { SetValue(IsPastSelectedProperty, value); }
        }
        #endregion

        #region 快捷键
        /// <summary>
        /// The command properties stay null until OnApplyTemplate calls RegisterEvent, which
        /// assigns new instances each time the template is applied. Menus built before that carry
        /// null commands.
        /// </summary>
        public ICommand AssignClassRoomCommand { get; set; }
        public ICommand AssignCourseCommand { get; set; }
        public ICommand ChangeCourseCommand { get; set; }
        public ICommand LockCommand { get; set; }
        public ICommand PreLockCommand { get; set; }
        public ICommand ReightMenuJumps { get; set; }

        /// <summary>
        /// 清除
        /// </summary>
        public ICommand CleanCommand { get; set; }

        /// <summary>
        /// Sends its parameter with the GoToOther token. Its CanExecute is false for a null
        /// parameter, so an unbound menu item stays disabled.
        /// </summary>
        public ICommand GoToViewLevelCommand { get; set; }
        #endregion

        #region 其他
        public int CourseCount
        {
            get { return (int)GetValue(CourseCountProperty); }
            set { SetValue(CourseCountProperty, value); }
        }

        public IEnumerable<DisplayEnum> Displays
        {
            get { return (IEnumerable<DisplayEnum>)GetValue(DisplaysProperty); }
            set { SetValue(DisplaysProperty, value); }
        }
        #endregion

        /// <summary>
        /// Points the default style key at this type so the theme style, and with it the template
        /// containing the named parts, is applied.
        /// </summary>
        static CourseItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CourseItem), new FrameworkPropertyMetadata(typeof(CourseItem)));
        }

        #region 事件方法
        /// <summary>
        /// The order matters: the parts must be found before SetSource and the Set methods can
        /// touch them. The final replays redraw values whose callbacks already ran against a
        /// template-less control.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            RegisterControl();
            InitControl();
            RegisterEvent();
            SetSource(ItemsSource);
            SetCourseCount(CourseCount);
            SetIsSelected(IsSelected);
            // The brush comes from the application resource "PK_BorderBrush_Bold"; the as-cast
            // yields null when the resource is missing or not a SolidColorBrush.
            this.BorderBrush = (Application.Current.Resources["PK_BorderBrush_Bold"] as SolidColorBrush);
        }

        /// <summary>
        /// 注册全局信息
        /// </summary>
        private void RegisterMessenger()
        {
            // With a null token nothing is registered. Unregister(this) drops every earlier
            // registration of this control first, so a token change leaves exactly one pair of
            // handlers.
            if (ToKen == null) return;
            Messenger.Default.Unregister(this);
            // The payload is a width. At 50 or more the child gets SetText(false); below 50, for
            // example 49.5, it gets SetText(true). Only a CourseInfoControl that is the last
            // container child is updated.
            Messenger.Default.Register<double>(this, ToKen + "ChangedSize", delegate(double o)
            {
                if (o >= 50)
                {
                    if (mContainer != null && mContainer.Children.Count > 0 && mContainer.Children[mContainer.Children.Count - 1] is CourseInfoControl)
                    {
                        (mContainer.Children[mContainer.Children.Count - 1] as CourseInfoControl).SetText(false);
                    }
                }
                else
                {
                    if (mContainer != null && mContainer.Children.Count > 0 && mContainer.Children[mContainer.Children.Count - 1] is CourseInfoControl)
                    {
                        (mContainer.Children[mContainer.Children.Count - 1] as CourseInfoControl).SetText(true);
                    }
                }
            });
            // The bool payload is ignored; any ClearToolTip broadcast runs ClearToolTip on this
            // cell.
            Messenger.Default.Register<bool>(this, "ClearToolTip", delegate(bool m)
            {
                ClearToolTip();
            });
        }
        /// <summary>
        /// 挂载控件
        /// </summary>
        private void RegisterControl()
        {
            ClipToBounds = true;
            // The template must contain a Border named "Container" whose Child is a Grid. If no
            // such Border is found, reading Child throws NullReferenceException; if its Child is
            // not a Grid, mContainer becomes null.
            mContainer = GetChildObject<Border>(this, "Container").Child as Grid;
            mInvalid = GetChildObject<Grid>(this, "Invalid");
            mLockImage = GetChildObject<Image>(this, "Lock");
            mPopResaon = GetChildObject<Popup>(this, "popReason");
            mTKBorder = GetChildObject<Border>(this, "bor_tkDom");
            // Relation cells get 8x8 icons with tighter margins. The same applies to the Flag and
            // Reserve images below.
            if (mLockImage != null && IsRelationSchedule)
            {
                mLockImage.Width = 8;
                mLockImage.Height = 8;
                mLockImage.Margin = new Thickness(2, 2, 0, 0);
            }
            StackPanel right = GetChildObject<StackPanel>(this, "rightContainer");
            mFlagImage = GetChildObject<Image>(this, "Flag");
            if (mFlagImage != null && IsRelationSchedule)
            {
                mFlagImage.Width = 8;
                mFlagImage.Height = 8;
                mFlagImage.Margin = new Thickness(0);
            }
            mReserveImage = GetChildObject<Image>(this, "Reserve");
            if (mReserveImage != null && IsRelationSchedule)
            {
                mReserveImage.Width = 8;
                mReserveImage.Height = 8;
                mReserveImage.Margin = new Thickness(0);
            }
            mPastSelect = GetChildObject<Image>(this, "Pastselected");
            mCourses = GetChildObject<Image>(this, "imgCoursesLogo");
        }

        /// <summary>
        /// 初始化控件
        /// </summary>
        private void InitControl()
        {
        }

        /// <summary>
        /// 注册事件
        /// </summary>
        private void RegisterEvent()
        {
            // Handlers are added on every template application. Right mouse button down builds or
            // patches the context menu before WPF opens it.
            this.SizeChanged += new SizeChangedEventHandler(CourseItem_SizeChanged);
            this.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(CourseItem_PreviewMouseLeftButtonUp);
            this.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(CourseItem_MouseRightButtonUp);
            this.MouseRightButtonDown += new MouseButtonEventHandler(CourseItem_MouseRightButtonUp);
            // Lock and PreLock differ only in the LockAction flag they send; CleanCommand takes a
            // bool that selects which courses to clear.
            LockCommand = new RelayCommand(Lock);
            CleanCommand = new RelayCommand<bool>(Clean);
            this.PreLockCommand = new RelayCommand(PreLock);
            // Used by the relation menu from SetContextMenu; its parameter dictionary carries the
            // target id and view level.
            this.ReightMenuJumps = new RelayCommand<Dictionary<string, object>>(VeveljumpsByTypeCommnad);
            this.GoToViewLevelCommand = new RelayCommand<CourseItemGoToParm>
                (
                (cobj) => { Messenger.Default.Send<CourseItemGoToParm>(cobj, MessengerTokenEnum.GoToOther); },
                (cobj) => { return cobj != null; }
                );
            this.AssignClassRoomCommand = new RelayCommand(AssignClassRoom);
            this.AssignCourseCommand = new RelayCommand(AssignCourse);
            this.ChangeCourseCommand = new RelayCommand(ChangeCourse);
            MouseDown += UndoMainMouseMove;
            this.ContextMenuOpening += new ContextMenuEventHandler(CourseItem_ContextMenuOpening);
        }

        /// <summary>
        /// 点击跳转
        /// </summary>
        /// <param name="obj"></param>
        private void VeveljumpsByTypeCommnad(Dictionary<string, object> obj)
        {
            // A null parameter is only logged, and the jump is skipped.
            if (obj == null)
            {
                Log.SaveAs(GetType(), "错误：未获取到对象数据,异常代码行：756");
                return;
            }
            // Cells occupied by another user refuse to navigate and show a bubble message instead.
            if (IsOccupy)
            {
                BubbleEx.Show("非自己管理域内数据，无法操作！", 3, 2000);
                return;
            }
            CourseItemGoToParm item = new CourseItemGoToParm();
            // The dictionary must hold "objId" and "viewLevel" as SetContextMenu builds them; a
            // missing key throws KeyNotFoundException. RecycleLevel is sent before GoToOther with
            // the same view level.
            item.KeyId = obj["objId"].ToString();
            item.JumpToView = (ViewLevelEnum)obj["viewLevel"];
            Messenger.Default.Send((ViewLevelEnum)obj["viewLevel"], MessengerTokenEnum.RecycleLevel);
            Messenger.Default.Send<CourseItemGoToParm>(item, MessengerTokenEnum.GoToOther);
        }

        /// <summary>
        /// Marks the click handled so it does not bubble further. Forbidden cells are not
        /// selectable. Cells with IsNotSchedule first ask others under MesTokenString to clear
        /// their selection. Setting IsSelected when it is already true raises no change, so no
        /// duplicate broadcast follows.
        /// </summary>
        private void CourseItem_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            if (IsForbidSchedule) return;
            if (IsNotSchedule)
            {
                Messenger.Default.Send((object)null, MesTokenString + "CleanAllSelected");
            }
            this.IsSelected = true;
        }

        private void UndoMainMouseMove(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// 上下文菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CourseItem_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {

            // While a drag is in progress the menu is suppressed by handling the opening event.
            if (CommonConst.IsDraging)
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Chooses and prepares this cell's context menu. Relation cells rebuild a jump menu every
        /// time. Normal cells either build a new menu or patch the enabled state and headers of the
        /// existing one in place, which relies on fixed item positions. Nothing changes during a
        /// drag or when CommonConst.MainCourseCheckType is set.
        /// </summary>
        private void CourseItem_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (CommonConst.IsDraging || CommonConst.MainCourseCheckType) return;
                if (IsRelationSchedule)
                {
                    var relationMenu = this.SetContextMenu();
                    this.ContextMenu = relationMenu;
                    return;
                }
                // With no source, an occupied cell, or a cell with IsNotSchedule, the current
                // ContextMenu is left as it is.
                if (ItemsSource == null || IsOccupy || IsNotSchedule) return;
                CourseItemEntity itemEntity = ItemsSource;
                // A forbidden cell with no courses and no view lock gets no menu at all.
                if (itemEntity.IsForbidSchedule)
                {
                    if (itemEntity.Courses == null || ItemsSource.Courses.Count == 0)
                    {
                        if (!itemEntity.ViewLock)
                        {
                            this.ContextMenu = null;
                            return;
                        }
                    }
                }
                // "Create" means the empty-cell menu: there are no courses, or the first course
                // has no SubSectionId. Any other case gets the course menu.
                bool isCreate = itemEntity.Courses == null || itemEntity.Courses.Count < 1 || string.IsNullOrEmpty(itemEntity.Courses.FirstOrDefault().SubSectionId);
                bool check = true;
                bool isClassRoomClass = false;
                // Null when Courses is null or empty.
                CourseInfo mainCourse = itemEntity.Courses == null ? null : itemEntity.Courses.FirstOrDefault();
                // Only evaluated for the course case; true when the first course's TeachClassType
                // is anything other than HasClassRoom.
                isClassRoomClass = !isCreate ? itemEntity.Courses.FirstOrDefault().TeachClassType != TeachClassTypeEnum.HasClassRoom : false;
                //目的：如果 课表单元格是新增加的，就新建空菜单
                //否则就创建标准菜单
                //先判断是否需要新创建容器
                if (this.ContextMenu != null)
                {
                    if (oldEntity != null)
                    {
                        var isEmpty1 = oldEntity.Courses == null || oldEntity.Courses.Count < 1 || string.IsNullOrEmpty(oldEntity.Courses.FirstOrDefault().SubSectionId);
                        check = isCreate == isEmpty1 ? false : true;
                        if (!isCreate)
                        {
                            check = false;
                        }
                    }
                    else
                    {
                        check = false;
                    }
                }
                if (check)
                {
                    this.ContextMenu = null;
                    if (isCreate)
                    {
                        this.ContextMenu = CreateEmptyContextMenu();
                    }
                    else
                    {
                        this.ContextMenu = CreateCourseContextMenu(itemEntity);
                    }
                }
                else
                {
                    //不重新创建容器
                    if (this.ContextMenu == null) return;
                    // True when more than one course belongs to a teach class inside the user's
                    // domain. For example, two in-domain courses give true and disable lock,
                    // classroom change and the lock entry.
                    var inSubNames = itemEntity.Courses != null && itemEntity.Courses.Where(M => CommonDataHelper.IsInDomain(M.TeachClassId)).ToList().Count > 1;
                    // Items[0] tells the two layouts apart: the empty menu starts with the item
                    // named "AssignCourse". The course menu starts with the lock or reserve entry,
                    // followed by "更换课程", "更换教室" and "清除".
                    MenuItem goToTeacherMenu = this.ContextMenu.Items[0] as MenuItem;
                    if (goToTeacherMenu.Name == "AssignCourse")
                    {
                        // Same rule as in CreateEmptyContextMenu, with IsScheduleComplete also
                        // disabling the entry.
                        goToTeacherMenu.IsEnabled = !ItemsSource.SysLock && !ItemsSource.IsForbidSchedule && (ItemsSource.ViewLock == false || ItemsSource.Courses == null || ItemsSource.Courses.Count <= 0 ||
                                                    ItemsSource.Courses.FirstOrDefault(n => !string.IsNullOrEmpty(n.SubSectionId)) == null) &&
                                                    !ItemsSource.IsOccupy && !IsScheduleComplete && ItemsSource.IsCurrentWeek == false && ItemsSource.IsExpire == false;

                        MenuItem lockItem = this.ContextMenu.Items[1] as MenuItem;
                        // In the empty layout, Items[1] is the reserve entry; its header follows
                        // ViewLock and its enabled rule matches CreateEmptyContextMenu plus the
                        // inSubNames test when reserving.
                        lockItem.Header = ItemsSource.ViewLock ? "取消预定" : "预定";
                        if (lockItem.Header.ToString().Contains("取消预定"))
                        {
                            lockItem.IsEnabled = CommonConst.ViewLevel != 3 && ItemsSource.SysLock == false && !(ItemsSource.IsOccupy && ItemsSource.ViewLock == false);
                        }
                        else
                        {
                            lockItem.IsEnabled = CommonConst.ViewLevel != 3 && ItemsSource.SysLock == false && !(ItemsSource.IsOccupy && ItemsSource.ViewLock == false) && !inSubNames;
                        }
                    }
                    else
                    {
                        // A JiaoFang-type course that is not adjusted and has no TeachClassId
                        // makes Items[0] a reserve entry ("预定"/"取消预定") rather than a lock entry
                        // ("锁定"/"解锁").
                        if (itemEntity.Courses.FirstOrDefault(M => M.LockType == (int)LockTypeEnum.JiaoFang && M.isAdjust != 1 && string.IsNullOrEmpty(M.TeachClassId)) != null)
                        {
                            goToTeacherMenu.Header = ItemsSource.ViewLock ? "取消预定" : "预定";
                            if (goToTeacherMenu.Header.ToString().Contains("取消预定"))
                            {
                                goToTeacherMenu.IsEnabled = CommonConst.ViewLevel != 3 && ItemsSource.SysLock == false && !(ItemsSource.IsOccupy && ItemsSource.ViewLock == false);
                            }
                            else
                            {
                                goToTeacherMenu.IsEnabled = CommonConst.ViewLevel != 3 && ItemsSource.SysLock == false && !(ItemsSource.IsOccupy && ItemsSource.ViewLock == false) && !inSubNames;
                            }
                        }
                        else
                        {
                            goToTeacherMenu.Header = ItemsSource.ViewLock ? "解锁" : "锁定";
                            if (goToTeacherMenu.Header.ToString().Contains("解锁"))
                                goToTeacherMenu.IsEnabled = itemEntity.IsForbidSchedule || (itemEntity.IsOccupy && !ItemsSource.ViewLock) ? false : true;
                            else
                            {
                                goToTeacherMenu.IsEnabled = itemEntity.IsForbidSchedule == false
                                                             && (itemEntity.IsOccupy == false || ItemsSource.ViewLock)
                                                             && inSubNames == false;
                            }

                        }

                        // In the course layout, Items[1] is the "更换课程" entry built by
                        // CreateCourseContextMenu; it is disabled by any lock, occupation,
                        // adjusted course, view level 3 or inSubNames.
                        MenuItem lockItem = this.ContextMenu.Items[1] as MenuItem;
                        lockItem.IsEnabled = (!itemEntity.IsForbidSchedule && itemEntity.SysLock == false
                            && itemEntity.ViewLock == false && itemEntity.IsOccupy == false
                            && itemEntity.Courses.FirstOrDefault(M => M.isAdjust == 1) == null && CommonConst.ViewLevel != 3
                            && inSubNames == false);
                        // Changing a classroom needs an external venue: the main course's own type
                        // for non-classroom classes, or any sub-info with ExternalVenue otherwise.
                        bool flag = false;
                        if (isClassRoomClass == false && mainCourse != null)
                        {
                            flag = mainCourse.ClassRoomType == ClassRoomTypeEnum.ExternalVenue;
                        }
                        else if (mainCourse != null)
                        {
                            flag = mainCourse.CouserInfos.Count(m => m.ClassRoomType == ClassRoomTypeEnum.ExternalVenue) > 0;
                        }
                        // Items[2] is the "更换教室" entry. The non-short-circuit & here gives the
                        // same result as && because both operands are plain bools already
                        // computed.
                        MenuItem changeClassMenu = this.ContextMenu.Items[2] as MenuItem;
                        bool Icourse = (itemEntity.IsForbidSchedule || itemEntity.isAdjust == 1 || itemEntity.SysLock || itemEntity.ViewLock || itemEntity.IsOccupy
                            || itemEntity.Courses == null || !itemEntity.Courses.Any()) ? false : flag;
                        if (inSubNames == false & Icourse)
                        {
                            changeClassMenu.IsEnabled = true;
                        }
                        else
                        {
                            changeClassMenu.IsEnabled = false;
                        }
                        // Items[3] is the "清除" entry: disabled for a forbidden empty cell, any
                        // system or view lock, or occupation.
                        MenuItem changeCourseMenu = this.ContextMenu.Items[3] as MenuItem;
                        changeCourseMenu.IsEnabled = (itemEntity.IsForbidSchedule && (itemEntity.Courses == null || itemEntity.Courses.Count == 0) ? false : (itemEntity.SysLock ? false : (itemEntity.ViewLock ? false : true)))
                            && itemEntity.IsOccupy == false;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 教师或者班级或者教室右键菜单
        /// </summary>
        /// <returns></returns>
        public ContextMenu SetContextMenu()
        {
            // Returns null for an expired current-week cell with IsNotSchedule, or when there are
            // no courses. Otherwise it builds one jump item per teacher, then per classroom, then
            // per admin class of the first course. For example, two teachers, one room and no
            // classes give three items.
            if (ItemsSource != null && ItemsSource.IsCurrentWeek && ItemsSource.IsExpire && IsNotSchedule) return null;
            if (this.ItemsSource == null || this.ItemsSource.Courses == null || this.ItemsSource.Courses.Count() == 0) { return null; }
            ContextMenu classMenu = new ContextMenu();
            var cour = this.ItemsSource.Courses.FirstOrDefault();
            if (cour.TeacherId != null && cour.TeacherId.Count() > 0)
            {
                foreach (var teacher in cour.TeacherId)
                {
                    MenuItem teachermenu = new MenuItem();
                    teachermenu.Header = "转到\"" + CommonDataHelper.GetTeacherName(teacher) + "\"教师";
                    teachermenu.Command = ReightMenuJumps;
                    // Each item's parameter dictionary is the input VeveljumpsByTypeCommnad reads
                    // by key.
                    var commd1 = new Dictionary<string, object>();
                    commd1.Add("objId", teacher);
                    commd1.Add("viewLevel", ViewLevelEnum.Teacher);
                    teachermenu.CommandParameter = commd1;
                    classMenu.Items.Add(teachermenu);
                }
            }
            if (cour.ClassRoomId != null && cour.ClassRoomId.Count() > 0)
            {
                foreach (var classr in cour.ClassRoomId)
                {
                    MenuItem classmenu = new MenuItem();
                    classmenu.Header = "转到\"" + CommonDataHelper.GetClassRoomName(classr) + "\"教室";
                    classmenu.Command = ReightMenuJumps;
                    var commd1 = new Dictionary<string, object>();
                    commd1.Add("objId", classr);
                    commd1.Add("viewLevel", ViewLevelEnum.ClassRoom);
                    classmenu.CommandParameter = commd1;
                    classMenu.Items.Add(classmenu);
                }
            }
            if (cour.AdminClassIds != null && cour.AdminClassIds.Count() > 0)
            {
                foreach (var clas in cour.AdminClassIds)
                {
                    MenuItem classmenu = new MenuItem();
                    classmenu.Header = "转到\"" + CommonDataHelper.GetAdminClassName(clas) + "\"班级";
                    classmenu.Command = ReightMenuJumps;
                    var commd1 = new Dictionary<string, object>();
                    commd1.Add("objId", clas);
                    commd1.Add("viewLevel", ViewLevelEnum.Classes);
                    classmenu.CommandParameter = commd1;
                    classMenu.Items.Add(classmenu);
                }
            }
            return classMenu;
        }
        #endregion

        #region 方法
        /// <summary>
        /// 设置数据源
        /// </summary>
        /// <param name="entity"></param>
        public void SetSource(RenbeZo.Models.CourseItemEntity entity, RenbeZo.Models.CourseItemEntity oldentiy = null)
        {
            // Copies an entity's state into the cell and redraws icons, bindings, child content
            // and background. The tooltip is cleared before the null test, so a null entity still
            // clears it, but nothing else changes. The old entity is only recorded here.
            oldEntity = oldentiy;
            this.ClearToolTip();
            if (entity == null) return;
            if (mTKBorder != null)
            {
                // The adjust border is shown when the first course has isAdjust 1, on non-relation
                // cells. SetTKBorder also writes this border, so the last writer wins.
                if (entity.Courses != null && entity.Courses.Count > 0 && entity.Courses.FirstOrDefault().isAdjust == 1 && !IsRelationSchedule)
                {
                    mTKBorder.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    mTKBorder.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            // The Action callback is attached only while the entity has none, so only the first
            // control given an entity hooks it. When invoked, it re-runs SetSource with the passed
            // entity and broadcasts ToKen + "SelectedChanged" with the first course's ids.
            if (entity.Action == null)
            {
                entity.Action += ei =>
                {
                    SetSource(ei);
                    SellSelectedChangedEventArgs args = new SellSelectedChangedEventArgs();
                    CourseItem thisdata = this;
                    if (thisdata != null)
                    {
                        args.CourseItem = thisdata;
                        if (thisdata.ItemsSource != null && thisdata.ItemsSource.Courses != null && thisdata.ItemsSource.Courses.Count() != 0)
                        {

                            var cour = thisdata.ItemsSource.Courses.FirstOrDefault();
                            args.ClassId = cour.AdminClassIds;
                            args.ClassRoomId = cour.ClassRoomId;
                            args.TeacherId = cour.TeacherId;
                            args.TeachClassId = cour.TeachClassIds;
                        }
                    }
                    Console.WriteLine("## CourseItem 826# Send ##" + DateTime.Now.ToString("HH:mm:ss.fff"));
                    Messenger.Default.Send<SellSelectedChangedEventArgs>(args, ToKen + "SelectedChanged");
                    Console.WriteLine("## CourseItem 828# end ##" + DateTime.Now.ToString("HH:mm:ss.fff"));
                };
            }
            // The rest needs a current ItemsSource. When entity is ItemsSource itself, the copies
            // below assign fields to themselves.
            if (ItemsSource == null) return;
            ItemsSource.Displays = entity.Displays;
            ItemsSource.ViewLock = entity.ViewLock;
            ItemsSource.ViewLevel = entity.ViewLevel;
            ItemsSource.Courses = entity.Courses;
            IsSelected = entity.IsSelected;
            IsForbidSchedule = entity.IsForbidSchedule ? true : false;
            IsASCourse = entity.CourseIsEquals;
            if (mPastSelect != null)
            {
                mPastSelect.Visibility = entity.IsPashSelected && !IsRelationSchedule ? Visibility.Visible : Visibility.Collapsed;
            }

            if (mInvalid != null)
            {
                mInvalid.Visibility = entity.IsInvalid && !IsAdorner ? Visibility.Visible : Visibility.Collapsed;
            }
            if (mCourses != null)
            {
                mCourses.Visibility = System.Windows.Visibility.Collapsed;
            }
            // Lock icons: a view-locked cell with a course that has a SubSectionId shows the user
            // lock image. A view-locked cell without such a course shows the reserve image
            // instead. An unlocked cell clears both.
            if (mLockImage != null && entity.ViewLock == true && !IsAdorner && entity.Courses != null && entity.Courses.Count > 0)
            {
                if (entity.Courses.FirstOrDefault(n => !string.IsNullOrEmpty(n.SubSectionId)) != null)
                {
                    mReserveImage.Visibility = System.Windows.Visibility.Collapsed;
                    mLockImage.Source = Application.Current.Resources["PK_UserLock"] as BitmapImage;
                }
            }
            if (mReserveImage != null && entity.ViewLock == true && !IsAdorner)
            {
                if (entity.Courses == null || entity.Courses.Count == 0 || entity.Courses.FirstOrDefault(n => !string.IsNullOrEmpty(n.SubSectionId)) == null)
                {
                    mLockImage.Source = null;
                    mReserveImage.Visibility = System.Windows.Visibility.Visible;//有课的时候在左下角
                }
            }
            if (entity.ViewLock == false)
            {
                if (mLockImage != null)
                {
                    mLockImage.Source = null;
                }
                if (mReserveImage != null)
                {
                    mReserveImage.Visibility = System.Windows.Visibility.Collapsed;
                }
            }


            // The flag shows the occupying user's name as a tooltip; adorner cells keep the flag
            // hidden when occupied.
            if (mFlagImage != null && entity.IsOccupy == true && !IsAdorner)
            {
                mFlagImage.Source = Application.Current.Resources["PK_Flag"] as BitmapImage;
                mFlagImage.ToolTip = entity.OccupyUserName;
                mFlagImage.Visibility = System.Windows.Visibility.Visible;
            }
            else if (mFlagImage != null && entity.IsOccupy == false)
            {
                mFlagImage.Source = null;
                mFlagImage.Visibility = System.Windows.Visibility.Collapsed;
            }
            // If a menu is attached to the container grid, its Items[1] header and enabled state
            // follow the entity's lock flags.
            if (mContainer != null && mContainer.ContextMenu != null)
            {
                (mContainer.ContextMenu.Items[1] as MenuItem).Header = entity.ViewLock ? "解锁" : "锁定";
                if (entity.SysLock || entity.IsForbidSchedule)
                {
                    (mContainer.ContextMenu.Items[1] as MenuItem).IsEnabled = false;
                }
                else
                {
                    (mContainer.ContextMenu.Items[1] as MenuItem).IsEnabled = true;
                }
            }
            IsUserLock = ItemsSource.ViewLock;
            IsSysLock = ItemsSource.SysLock;
            // Each call replaces the earlier bindings. Binding Courses can fire CourseChanged and
            // rebuild the child from the list before CreateCourseInfo below rebuilds it again from
            // the entity.
            this.SetBinding(CourseItem.IsOccupyProperty, new Binding("IsOccupy") { Source = this.ItemsSource });
            this.SetBinding(CourseItem.IsClashProperty, new Binding("IsClash") { Source = this.ItemsSource });
            this.SetBinding(CourseItem.CourseProperty, new Binding("Courses") { Source = this.ItemsSource });
            CreateCourseInfo(entity);
            // Forbidden cells end up with no context menu; the right-click handler may later build
            // one if courses exist.
            if (entity.IsForbidSchedule == true)
            {
                this.ContextMenu = null;
            }
            // Runs last because the background depends on IsSelected, IsASCourse and
            // IsForbidSchedule, all set above.
            this.SetBackground();
        }

        /// <summary>
        /// 创建课表单元格显示内容
        /// </summary>
        /// <param name="entity"></param>
        private void CreateCourseInfo(RenbeZo.Models.CourseItemEntity entity)
        {
            // Replaces the cell's content with a new CourseInfoControl. Only a CourseInfoControl
            // in the last child slot is disposed and removed, so other template children stay.
            // Both context menus are cleared so the next right click rebuilds them. KnobRow and
            // CourseCounts are read from ItemsSource, which must therefore be set.
            if (mContainer == null || entity == null) return;
            if (mContainer.Children.Count > 0 && mContainer.Children[mContainer.Children.Count - 1] is CourseInfoControl)
            {
                (mContainer.Children[mContainer.Children.Count - 1] as CourseInfoControl).Dispose();
                mContainer.Children.RemoveAt(mContainer.Children.Count - 1);
            }
            if (mContainer != null)
                mContainer.ContextMenu = null;
            this.ContextMenu = null;
            CourseInfoControl courseInfo = new CourseInfoControl();
            courseInfo.KnobRow = ItemsSource.KnobRow;
            courseInfo.KnobRowNumber = ItemsSource.KnobRowNumber;
            courseInfo.SetBinding(CourseInfoControl.IsClashProperty, new Binding("IsClash") { Source = this.ItemsSource });
            courseInfo.IsAdorner = IsAdorner;
            courseInfo.IsRelationSchedule = IsRelationSchedule;
            courseInfo.IsShortFor = IsShortFor;
            courseInfo.IsNotSchedule = IsNotSchedule;
            courseInfo.CourseCount = ItemsSource.CourseCounts.ToString();
            Panel.SetZIndex(courseInfo, 2);
            // Only this entity overload copies NotReason, KnobRow and KnobRowNumber; the list
            // overload below does not.
            courseInfo.NotReason = entity.NotReason;
            // Null when Courses is null or empty.
            var item = entity.Courses == null ? null : entity.Courses.FirstOrDefault();
            courseInfo.SetBinding(CourseInfoControl.DisplaysProperty, new Binding("Displays") { Source = entity });
            if (item != null)
            {
                courseInfo.ItemsSource = item;
            }
            else
            {
                // An empty cell resets the entity's clash reasons and invalid flag, which also
                // raises a ClashReason change handled by OnEntityPropertyChanged when the entity
                // notifies it.
                entity.ClashReason = null;
                entity.IsInvalid = false;
            }
            // The tooltip and course logo are only set up when the first course has sub-course
            // entries; adorner cells skip the tooltip.
            if (entity.Courses != null && entity.Courses.Count > 0 && entity.Courses.FirstOrDefault().CouserInfos != null &&
                entity.Courses.FirstOrDefault().CouserInfos.Count() > 0)
            {
                if (!IsAdorner)
                {

                    courseInfo.ToolTip = CreateToolTip(entity);
                }
                CreateCourseHeader(entity);

            }
            uiCourseInfoControl = courseInfo;
            mContainer.Children.Add(courseInfo);
            // Subscribes so later ClashReason, IsSelected and CourseIsEquals changes on the entity
            // reach this control.
            entity.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnEntityPropertyChanged);
        }

        /// <summary>
        /// Rebuild used when the bound Courses list changes. It takes the first list item as
        /// content but reads clash, count and displays from ItemsSource. The tooltip and logo
        /// appear only when the first sub-course itself has nested entries. This overload does not
        /// subscribe to PropertyChanged.
        /// </summary>
        private void CreateCourseInfo(List<CourseInfo> lists)
        {
            if (mContainer == null || lists == null) return;
            if (mContainer.Children.Count > 0 && mContainer.Children[mContainer.Children.Count - 1] is CourseInfoControl)
            {
                (mContainer.Children[mContainer.Children.Count - 1] as CourseInfoControl).Dispose();
                mContainer.Children.RemoveAt(mContainer.Children.Count - 1);
            }
            if (mContainer != null)
                mContainer.ContextMenu = null;
            this.ContextMenu = null;
            CourseInfoControl courseInfo = new CourseInfoControl();
            courseInfo.SetBinding(CourseInfoControl.IsClashProperty, new Binding("IsClash") { Source = this.ItemsSource });
            courseInfo.IsAdorner = IsAdorner;
            courseInfo.IsRelationSchedule = IsRelationSchedule;
            courseInfo.IsShortFor = IsShortFor;
            courseInfo.IsNotSchedule = IsNotSchedule;
            courseInfo.CourseCount = ItemsSource.CourseCounts.ToString();
            Panel.SetZIndex(courseInfo, 2);
            var item = lists.FirstOrDefault();
            courseInfo.SetBinding(CourseInfoControl.DisplaysProperty, new Binding("Displays") { Source = this.ItemsSource });
            if (item != null)
            {
                courseInfo.ItemsSource = item;
            }
            if (item != null && item.CouserInfos != null &&
                item.CouserInfos.Count > 0 && item.CouserInfos.FirstOrDefault().CouserInfos != null
                && item.CouserInfos.FirstOrDefault().CouserInfos.Count() > 0)
            {
                if (!IsAdorner)
                {
                    courseInfo.ToolTip = CreateToolTip(ItemsSource);
                }

                CreateCourseHeader(ItemsSource);

            }
            uiCourseInfoControl = courseInfo;
            mContainer.Children.Add(courseInfo);
        }



        /// <summary>
        /// ClashReason null or empty sets IsSchedule to null. Otherwise the negated expression
        /// always contains a true ClashReason test, so IsSchedule becomes false; for example, one
        /// reason gives false and the not-schedulable colour.
        /// </summary>
        private void OnEntityPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ClashReason")
            {
                if (ItemsSource == null) return;
                if (ItemsSource.ClashReason == null || ItemsSource.ClashReason.Count < 1)
                {
                    IsSchedule = null;
                }
                else
                {
                    IsSchedule = !(ItemsSource.IsInvalid || ItemsSource.IsOccupy || ItemsSource.IsLimitBan || ItemsSource.IsClash || (ItemsSource.ClashReason != null && ItemsSource.ClashReason.Count > 0));
                }
            }
            else if (e.PropertyName == "IsSelected")
            {
                // Follows the entity's selection, which in turn runs SetIsSelected and its
                // broadcast.
                IsSelected = this.ItemsSource.IsSelected;
            }
            else if (e.PropertyName == "CourseIsEquals")
            {
                // Flips IsASCourse on each CourseIsEquals notification without reading the new
                // value, so it relies on notifications alternating.
                IsASCourse = !(IsASCourse);
            }
        }

        /// <summary>
        /// Builds the four-entry course menu in a fixed order: lock or reserve, "更换课程", "更换教室",
        /// "清除". The right-click patch code addresses these by index. It returns null with no
        /// courses, in which case no menu is shown.
        /// </summary>
        private ContextMenu CreateCourseContextMenu(RenbeZo.Models.CourseItemEntity entity)
        {
            if (entity == null) return null;
            if (entity.Courses == null || entity.Courses.Count() == 0) return null;
            ContextMenu menu = new ContextMenu();
            CourseInfo course = entity.Courses.FirstOrDefault();
            MenuItem item = new MenuItem();
            // A JiaoFang lock with isAdjust not 1 and no TeachClassId turns the first entry into a
            // reserve item using PreLockCommand; otherwise it is a lock item using LockCommand.
            CourseInfo courseInfo = entity.Courses.FirstOrDefault(M => M.LockType == (int)LockTypeEnum.JiaoFang && M.isAdjust != 1 && string.IsNullOrEmpty(M.TeachClassId));
            var inSubNames = entity.Courses.Where(M => CommonDataHelper.IsInDomain(M.TeachClassId)).ToList().Count > 1;
            if (courseInfo != null)
            {
                item = new MenuItem();
                if (ItemsSource.ViewLock)
                {
                    item.Header = "取消预定";
                }
                else
                {
                    item.Header = "预定";
                }
                item.Name = "lockMenuItem";
                if (!item.Header.ToString().Contains("取消预定"))
                {
                    item.IsEnabled = CommonConst.ViewLevel != 3 && ItemsSource.SysLock == false && !(ItemsSource.IsOccupy && ItemsSource.ViewLock == false) && !inSubNames;
                }
                else
                {
                    item.IsEnabled = CommonConst.ViewLevel != 3 && ItemsSource.SysLock == false && !(ItemsSource.IsOccupy && ItemsSource.ViewLock == false);
                }
                item.Command = this.PreLockCommand;

                menu.Items.Add(item);
            }
            else
            {
                item = new MenuItem();
                item.Header = ItemsSource.ViewLock ? "解锁" : "锁定";
                if (item.Header.ToString().Contains("解锁"))
                {
                    // Unlock is disabled for a forbidden unlocked cell, an occupied unlocked cell,
                    // or a system lock; locking adds the inSubNames restriction.
                    item.IsEnabled = !(entity.IsForbidSchedule && !entity.ViewLock || entity.IsOccupy && !ItemsSource.ViewLock || entity.SysLock);
                }
                else
                {
                    item.IsEnabled = !(entity.IsForbidSchedule && !entity.ViewLock) && !(entity.IsOccupy && !ItemsSource.ViewLock)
                             && !entity.SysLock && !inSubNames;
                }
                item.Command = this.LockCommand;
                item.Name = "lockMenuItem";
                menu.Items.Add(item);
            }
            item = new MenuItem();
            item.Header = "更换课程";

            item.IsEnabled = (entity.IsForbidSchedule || entity.SysLock || entity.ViewLock || entity.IsOccupy || entity.isAdjust == 1) == false
                             && CommonConst.ViewLevel != 3 && !inSubNames;

            item.Command = this.ChangeCourseCommand;
            item.Name = "changeCourseMenuItem";
            menu.Items.Add(item);
            bool Icourse = false;
            // With fewer than two sub-infos, the course's own ClassRoomType decides; otherwise any
            // sub-info with ExternalVenue enables the classroom change.
            if (course.CouserInfos == null || course.CouserInfos.Count < 2)
            {
                Icourse = course.ClassRoomType == ClassRoomTypeEnum.ExternalVenue;
            }
            else
            {
                Icourse = course.CouserInfos.Count(m => m.ClassRoomType == ClassRoomTypeEnum.ExternalVenue) > 0;
            }
            item = new MenuItem();
            item.Header = "更换教室";
            item.Name = "changeClassRoomMenuItem";
            var flag = (!(entity.IsForbidSchedule || entity.isAdjust == 1 || entity.SysLock || entity.ViewLock || entity.IsOccupy
                || entity.Courses == null || !entity.Courses.Any()) && Icourse);
            if (inSubNames == false & flag)
            {
                item.IsEnabled = true;
            }
            else
            {
                item.IsEnabled = false;
            }

            item.Command = this.AssignClassRoomCommand;
            menu.Items.Add(item);
            item = new MenuItem();
            item.Header = "清除";
            item.Name = "clearMenuItem";
            // Any course whose TeachClassId splits into more than one comma part is logged; the
            // menu is still built.
            var isCours = entity.Courses.FirstOrDefault(M => M.TeachClassId.Split(',').Count() > 1);
            if (isCours != null)
            {
                Log.SaveAs(GetType(), "<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<数据处理错误！！！！！！！！！！！！！！！！！！！");
            }

            // Clear options, compared against CommonConst.AdminDomainTeachClassId. With several
            // courses, an own in-domain course (isAdjust 0) plus an in-domain adjusted one
            // (isAdjust 1) give two sub-items, true for own and false for admin. If only one of
            // them is in the domain, only that sub-item appears. A single course wires the item
            // itself: true for own, false with the admin header for adjusted. Any other case wires
            // true.
            if (entity.Courses.Count() > 1
                && entity.Courses.FirstOrDefault(M => M.isAdjust == 0 && CommonConst.AdminDomainTeachClassId.Contains(M.TeachClassId)) != null
                && entity.Courses.FirstOrDefault(M => M.isAdjust == 1 && CommonConst.AdminDomainTeachClassId.Contains(M.TeachClassId)) != null)
            {
                MenuItem it = new MenuItem();
                it.Header = "清除我排的课";
                it.Command = this.CleanCommand;
                it.CommandParameter = true;
                item.Items.Add(it);
                it = new MenuItem();
                it.Header = "清除管理员调的课";
                it.Command = this.CleanCommand;
                it.CommandParameter = false;
                item.Items.Add(it);
            }
            else if (entity.Courses.Count() > 1
                && entity.Courses.FirstOrDefault(M => M.isAdjust == 0 && !CommonConst.AdminDomainTeachClassId.Contains(M.TeachClassId)) != null
                && entity.Courses.FirstOrDefault(M => M.isAdjust == 1 && CommonConst.AdminDomainTeachClassId.Contains(M.TeachClassId)) != null)
            {
                MenuItem it = new MenuItem();
                it.Header = "清除管理员调的课";
                it.Command = this.CleanCommand;
                it.CommandParameter = false;
                item.Items.Add(it);
            }
            else if (entity.Courses.Count() > 1
                && entity.Courses.FirstOrDefault(M => M.isAdjust == 0 && CommonConst.AdminDomainTeachClassId.Contains(M.TeachClassId)) != null
                && entity.Courses.FirstOrDefault(M => M.isAdjust == 1 && !CommonConst.AdminDomainTeachClassId.Contains(M.TeachClassId)) != null)
            {
                MenuItem it = new MenuItem();
                it.Header = "清除我排的课";
                it.Command = this.CleanCommand;
                it.CommandParameter = true;
                item.Items.Add(it);
            }
            else if (entity.Courses.Count() == 1
                && entity.Courses.FirstOrDefault(M => M.isAdjust == 0 && CommonConst.AdminDomainTeachClassId.Contains(M.TeachClassId)) != null)
            {
                item.CommandParameter = true;
                item.Command = this.CleanCommand;
            }
            else if (entity.Courses.Count() == 1
                && entity.Courses.FirstOrDefault(M => M.isAdjust == 1 && CommonConst.AdminDomainTeachClassId.Contains(M.TeachClassId)) != null)
            {
                item.CommandParameter = false;
                item.Command = this.CleanCommand;
                item.Header = "清除管理员课程";
            }
            else
            {
                item.CommandParameter = true;
                item.Command = this.CleanCommand;
            }
            // Clear is disabled for a forbidden empty cell or any system or view lock.
            item.IsEnabled = entity.IsForbidSchedule && (entity.Courses == null || entity.Courses.Count == 0) ? false : (entity.SysLock ? false : (entity.ViewLock ? false : true));

            menu.Items.Add(item);
            return menu;
        }

        /// <summary>
        /// 创建空右键菜单
        /// </summary>
        /// <returns></returns>
        private ContextMenu CreateEmptyContextMenu()
        {
            // Two-entry menu for empty cells: "安排课程" named "AssignCourse" at index 0, which the
            // right-click handler and SetIsScheduleComplete use to recognise this layout, then the
            // reserve entry at index 1.
            ContextMenu contextMenu = new ContextMenu();
            MenuItem courseItem = new MenuItem();
            courseItem.Header = "安排课程";
            courseItem.Name = "AssignCourse";
            // Assigning requires no system lock, no forbid, no occupation, not the current week,
            // not expired, and either no view lock or no course with a SubSectionId.
            courseItem.IsEnabled = !ItemsSource.SysLock && !ItemsSource.IsForbidSchedule && (ItemsSource.ViewLock == false || ItemsSource.Courses == null || ItemsSource.Courses.Count <= 0 || ItemsSource.Courses.FirstOrDefault(n => !string.IsNullOrEmpty(n.SubSectionId)) == null) && ItemsSource.IsOccupy == false && ItemsSource.IsCurrentWeek == false && ItemsSource.IsExpire == false;
            courseItem.Command = this.AssignCourseCommand;
            contextMenu.Items.Add(courseItem);
            courseItem = new MenuItem();
            if (ItemsSource.ViewLock)
            {
                courseItem.Header = "取消预定";
            }
            else
            {
                courseItem.Header = "预定";
            }
            courseItem.Name = "lockMenuItem";
            courseItem.IsEnabled = CommonConst.ViewLevel != 3 && ItemsSource.SysLock == false && !(ItemsSource.IsOccupy && ItemsSource.ViewLock == false);
            courseItem.Command = this.PreLockCommand;
            contextMenu.Items.Add(courseItem);
            return contextMenu;
        }

        /// <summary>
        /// 创建课程表头
        /// </summary>
        /// <param name="entity"></param>
        private void CreateCourseHeader(RenbeZo.Models.CourseItemEntity entity)
        {
            // Shows the course logo when the first course has sub-courses and uses mTooltip as the
            // cell's own tooltip. When CreateToolTip returned null or was skipped, mTooltip still
            // holds whatever it was set to before.
            if (mCourses == null || entity == null) return;
            mCourses.Visibility = Visibility.Collapsed;
            if (entity.Courses.FirstOrDefault().CouserInfos != null &&
                entity.Courses.FirstOrDefault().CouserInfos.Count() > 0)
            {

                mCourses.Visibility = Visibility.Visible;
                this.ToolTip = mTooltip;
            }

        }
        #region 右键菜单
        private CourseTooltip mTooltip;

        /// <summary>
        /// Keeps the tooltip and logo when the first course has more than one sub-info; otherwise
        /// it hides the logo and removes the cell tooltip. It runs from SetSource and from the
        /// ClearToolTip broadcast.
        /// </summary>
        public void ClearToolTip()
        {
            if (ItemsSource != null && ItemsSource.Courses != null && ItemsSource.Courses.Count > 0 && ItemsSource.Courses.FirstOrDefault().CouserInfos != null &&
                  ItemsSource.Courses.FirstOrDefault().CouserInfos.Count() > 1)
            {
                return;
            }
            if (mContainer != null)
            {
                mCourses.Visibility = Visibility.Collapsed;
            }
            this.ToolTip = null;
        }

        /// <summary>
        /// 创建或获取提示信息
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        private CourseTooltip CreateToolTip(RenbeZo.Models.CourseItemEntity entity)
        {
            // Returns null without a course list or with more than one course; an empty list still
            // yields a tooltip. The size is copied from the current actual size and kept up to
            // date by CourseItem_SizeChanged.
            if (entity == null) return null;
            if (entity.Courses == null || entity.Courses.Count() > 1) { return null; }
            mTooltip = new CourseTooltip();
            mTooltip.SetBinding(CourseTooltip.DisplaysProperty, new Binding("Displays") { Source = entity });
            mTooltip.ItemsSource = entity;
            mTooltip.ItemWidth = this.ActualWidth;
            mTooltip.ItemHeight = this.ActualHeight;
            return mTooltip;
        }
        #endregion

        #region 命令方法
        /// <summary>
        /// Toggles the user lock. Assigning a new entity when none exists runs SetSource through
        /// the property callback. The message with LockAction true goes to MainToKen +
        /// "LockSingle", and the explicit SetSource afterwards redraws the lock icons.
        /// </summary>
        private void Lock()
        {
            if (ItemsSource == null)
            {
                ItemsSource = new RenbeZo.Models.CourseItemEntity();
            }
            ItemsSource.ViewLock = !ItemsSource.ViewLock;
            IsUserLock = ItemsSource.ViewLock;

            LockCurrentWeekPar par = new LockCurrentWeekPar();
            par.ItemEntity = ItemsSource;
            par.LockAction = true;
            par.Value = ItemsSource.ViewLock;
            Messenger.Default.Send<LockCurrentWeekPar>(par, MainToKen + "LockSingle");
            SetSource(ItemsSource);
        }
        /// <summary>
        /// Same toggle as Lock but sends LockAction false, which is how receivers tell a
        /// reservation from a lock.
        /// </summary>
        private void PreLock()
        {
            if (ItemsSource == null)
            {
                ItemsSource = new RenbeZo.Models.CourseItemEntity();
            }
            ItemsSource.ViewLock = !ItemsSource.ViewLock;
            IsUserLock = ItemsSource.ViewLock;
            LockCurrentWeekPar par = new LockCurrentWeekPar();
            par.ItemEntity = ItemsSource;
            par.LockAction = false;
            par.Value = ItemsSource.ViewLock;
            Messenger.Default.Send<LockCurrentWeekPar>(par, MainToKen + "LockSingle");
            SetSource(ItemsSource);
        }
        /// <summary>
        /// The flag becomes the entity's IsCleanLoginUser: true for the "clear my courses" entries,
        /// false for the admin-adjusted ones. In check mode, CheckThisPoint is sent with the
        /// current view level as prefix. The stopwatch only times the call for console output.
        /// </summary>
        private void Clean(bool IslogUserClear)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            System.Console.WriteLine("进入回收站点击11111111111");
            ItemsSource.IsCleanLoginUser = IslogUserClear;
            Messenger.Default.Send<RenbeZo.Models.CourseItemEntity>(ItemsSource, MainToKen + "ClearCourse");
            if (CommonConst.MainCourseCheckType)
            {
                Messenger.Default.Send((bool?)true, CommonConst.ViewLevel + "CheckThisPoint");
            }
            stopwatch.Stop();
            System.Console.WriteLine("退出回收站点击11111111111," + stopwatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Picks the background by precedence. Cells with IsNotSchedule or no source get
        /// PK_InitWhite. Forbidden cells get PK_ForbidSchedule and lose AllowDrop. Otherwise
        /// IsSchedule decides: true gives FK_Schedule_Background; false gives PK_ASCourse or
        /// PK_NotScheduleable by IsASCourse; null gives PK_InitWhite when unselected and no brush
        /// when selected. IsSync is reset first and set only in the selected branches marked below.
        /// </summary>
        public void SetBackground()
        {
            this.IsSync = false;
            SolidColorBrush back = Application.Current.Resources["PK_InitWhite"] as SolidColorBrush;
            if (ItemsSource != null && IsNotSchedule && IsSelected)
            {
                this.IsSync = true;
                Background = back;
            }
            else if (ItemsSource != null && IsNotSchedule && !IsSelected)
            {
                back = Application.Current.Resources["PK_InitWhite"] as SolidColorBrush;
                Background = back;
            }
            else if (ItemsSource == null || IsNotSchedule)
            {
                if (IsSelected || (ItemsSource != null && ItemsSource.IsSelected))
                {
                    back = Application.Current.Resources["PK_InitWhite"] as SolidColorBrush;
                }
                Background = back;
            }
            else
            {
                if (ItemsSource.IsForbidSchedule)
                {
                    this.AllowDrop = false;
                    back = Application.Current.Resources["PK_ForbidSchedule"] as SolidColorBrush;
                }
                else
                {
                    if (IsSelected)
                    {
                        IsSync = true;
                        if (IsSchedule == true)
                        {
                            back = Application.Current.Resources["FK_Schedule_Background"] as SolidColorBrush;
                        }
                        else if (IsSchedule == false)
                        {
                            if (IsASCourse)
                            {
                                back = Application.Current.Resources["PK_ASCourse"] as SolidColorBrush;
                            }
                            else
                            {
                                back = Application.Current.Resources["PK_NotScheduleable"] as SolidColorBrush;
                            }

                        }
                        else
                        {
                            if (!IsNotSchedule)
                            {
                                back = null;
                            }
                        }
                    }
                    else
                    {
                        if (IsSchedule == null)
                        {
                            back = Application.Current.Resources["PK_InitWhite"] as SolidColorBrush;
                        }
                        else if (IsSchedule == true)
                        {
                            back = Application.Current.Resources["FK_Schedule_Background"] as SolidColorBrush;
                        }
                        else
                        {
                            if (IsASCourse)
                            {
                                back = Application.Current.Resources["PK_ASCourse"] as SolidColorBrush;
                            }
                            else
                            {
                                back = Application.Current.Resources["PK_NotScheduleable"] as SolidColorBrush;
                            }
                        }
                    }
                }
                Background = back;
            }
        }

        /// <summary>
        /// Always recolours. Only a transition to true records the cell in
        /// CommonConst.ThisSelectDom and broadcasts its weekday, section and the first course's
        /// ids.
        /// </summary>
        private void SetIsSelected(bool isSelected)
        {
            SetBackground();
            if (isSelected == false) return;
            CommonConst.ThisSelectDom = ItemId;
            var args = new SellSelectedChangedEventArgs();
            args.CourseItem = this;
            args.Guid = ItemId;
            args.SelectedWeekDay = ItemsSource.WeekDay;
            args.SelectedKnob = ItemsSource.ViewSection;
            if (ItemsSource != null && ItemsSource.Courses != null && ItemsSource.Courses.Count() != 0)
            {

                var cour = ItemsSource.Courses.FirstOrDefault();
                args.ClassId = cour.AdminClassIds;
                args.ClassRoomId = cour.ClassRoomId;
                args.TeacherId = cour.TeacherId;
                args.TeachClassId = cour.TeachClassIds;
            }
            try
            {
                Messenger.Default.Send<SellSelectedChangedEventArgs>(args, "Sync");
                // Every selection goes to "Sync". The second token is ToKen for relation cells,
                // "RecycleBin" for cells with IsNotSchedule, and MainToKen otherwise; for example,
                // MainToKen "Main" gives "MainSelectedChanged". Cells with IsNotSchedule also send
                // to MesTokenString. Exceptions thrown by receivers are logged rather than
                // propagated.
                Messenger.Default.Send<SellSelectedChangedEventArgs>(args, (IsRelationSchedule ? ToKen : (IsNotSchedule ? "RecycleBin" : MainToKen)) + "SelectedChanged");
                if (IsNotSchedule)
                {
                    Messenger.Default.Send<SellSelectedChangedEventArgs>(args, MesTokenString + "SelectedChanged");
                }
            }
            catch (Exception ex)
            {

                Log.SaveAs(GetType(), "格子选中异常", ex);
            }
        }

        /// <summary>
        /// Same flag logic as in SetSource, but driven by the bound IsOccupy value; the occupant
        /// name is read from ItemsSource.
        /// </summary>
        private void SetIsOccupy(bool isOccupy)
        {
            try
            {
                if (mFlagImage != null && isOccupy == true && !IsAdorner)
                {
                    mFlagImage.Source = Application.Current.Resources["PK_Flag"] as BitmapImage;
                    mFlagImage.ToolTip = this.ItemsSource.OccupyUserName;
                    mFlagImage.Visibility = System.Windows.Visibility.Visible;

                }
                else if (mFlagImage != null && isOccupy == false)
                {
                    mFlagImage.Source = null;
                    mFlagImage.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        private void SetIsDrag(bool isDrag)
        {
            if (isDrag)
            {
                SolidColorBrush backSelect = Application.Current.Resources["FK_Schedule_Background"] as SolidColorBrush;
                this.Background = backSelect;
                if (mContainer.Children.Count == 0) return;
                if (mContainer.Children[mContainer.Children.Count - 1] is CourseInfoControl)
                {
                    (mContainer.Children[mContainer.Children.Count - 1] as CourseInfoControl).Background = backSelect;
                }
            }
        }

        /// <summary>
        /// Forwarders like this one only affect a CourseInfoControl in the last container child, so
        /// they do nothing before the template is applied.
        /// </summary>
        private void SetIsShortFor(bool isShortFor)
        {
            if (mContainer != null && mContainer.Children.Count > 0 && mContainer.Children[mContainer.Children.Count - 1] is CourseInfoControl)
            {
                (mContainer.Children[mContainer.Children.Count - 1] as CourseInfoControl).IsShortFor = isShortFor;
            }
        }

        private void SetCourseCount(int courseCount)
        {
            if (mContainer != null && mContainer.Children.Count > 0 && mContainer.Children[mContainer.Children.Count - 1] is CourseInfoControl)
            {
                (mContainer.Children[mContainer.Children.Count - 1] as CourseInfoControl).CourseCount = courseCount.ToString();
            }
        }

        private void SetCourseLock(bool IsLock)
        {

            if (mContainer != null && mContainer.Children.Count > 0)
            {
                {
                    this.ItemsSource.ViewLock = !IsLock;
                    this.IsUserLock = this.ItemsSource.ViewLock;
                }
            }
        }

        private void SetIsASCourse(bool value)
        {
            IsASCourse = value;
        }

        /// <summary>
        /// 更换教室命令
        /// </summary>
        public void AssignClassRoom()
        {
            if (ItemsSource.Courses == null || ItemsSource.Courses.Count == 0) return;
            CourseInfo course = ItemsSource.Courses.FirstOrDefault();

            Messenger.Default.Send<AssignCourse>(new AssignCourse
            {
                CourseInfo = course,
                CourseItemEntity = ItemsSource,
                IsChangeClassRoom = true,
                AllCourseInfo = ItemsSource.Courses,
                IsSwitchingClassRoom = true

            }, MessengerTokenEnum.SendCourseEntity);
            if (CommonConst.MainCourseCheckType)
            {
                Messenger.Default.Send((bool?)true, CommonConst.ViewLevel + "CheckThisPoint");
            }
        }

        /// <summary>
        /// Hands the entity to the MainToKen + "AssignCourse" receiver; in check mode it also
        /// requests CheckThisPoint.
        /// </summary>
        private void AssignCourse()
        {
            Messenger.Default.Send<RenbeZo.Models.CourseItemEntity>(ItemsSource, MainToKen + "AssignCourse");
            if (CommonConst.MainCourseCheckType)
            {
                Messenger.Default.Send((bool?)true, CommonConst.ViewLevel + "CheckThisPoint");
            }
        }


        /// <summary>
        /// Static, so the flag is shared by every CourseItem; Assignlock is per instance.
        /// </summary>
        private static int inTimer = 0;
        private readonly object Assignlock = new object();
        public void AssignCourse(AssignCourse assignCourse)
        {
            // Interlocked.Exchange returns the previous value. If another call in any cell is
            // still inside (value 1), this request is dropped rather than queued.
            if (System.Threading.Interlocked.Exchange(ref inTimer, 1) == 0)
            {
                lock (Assignlock)
                {
                    var NewCourse = assignCourse.Clone();
                    Console.WriteLine("排课进入.....!!");
                    try
                    {
                        // Dispatcher.Invoke runs the checks synchronously on the UI thread. A
                        // global insert error, a forbidden or occupied cell, a limit ban, clash
                        // reasons, or IsSchedule false each stop the insert; a null IsSchedule
                        // lets it through.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            if (CommonConst.InsertError)
                            {
                                return;
                            }
                            CourseItemEntity entityItem = NewCourse.CourseItemEntity;
                            if (entityItem.IsForbidSchedule)
                            {
                                return;
                            }
                            if (entityItem.IsOccupy)
                            {
                                return;
                            }
                            if (entityItem.IsLimitBan || (entityItem.ClashReason != null && entityItem.ClashReason.Count > 0))
                            {
                                return;
                            }
                            if (IsSchedule.HasValue)
                            {
                                if (IsSchedule.Value == false)
                                {
                                    return;
                                }
                            }
                            Messenger.Default.Send<AssignCourse>(NewCourse, MainToKen + "InsertCourse");
                        });
                    }
                    catch (Exception exs)
                    {
                        Log.SaveAs(GetType(), "系统出现异常：行2380！异常信息：" + exs.Message);
                    }

                    Console.WriteLine("排课退出.....!!");
                }
                // Reset only after the locked section finishes; exceptions raised inside the
                // dispatcher call are caught and logged above.
                System.Threading.Interlocked.Exchange(ref inTimer, 0);
            }
        }

        private void ChangeCourse()
        {
            // Cells without courses send nothing; otherwise the entity goes to MainToKen +
            // "RightKeyChangeCourse".
            if (ItemsSource.Courses == null || ItemsSource.Courses.Count == 0) return;
            Messenger.Default.Send<CourseItemEntity>(ItemsSource, MainToKen + "RightKeyChangeCourse");
            if (CommonConst.MainCourseCheckType)
            {
                Messenger.Default.Send((bool?)true, CommonConst.ViewLevel + "CheckThisPoint");
            }
        }
        #endregion

        /// <summary>
        /// 显示或隐藏不符合排课原因
        /// </summary>
        /// <param name="reasons"></param>
        private void SetReasons(IEnumerable<string> reasons)
        {
            try
            {
                // Count() enumerates the sequence; any non-empty sequence opens the popup, and a
                // null or empty one closes it.
                if (reasons == null || reasons.Count() == 0)
                {
                    if (mPopResaon != null)
                    {
                        mPopResaon.IsOpen = false;
                    }
                    return;
                }
                if (mPopResaon != null)
                {
                    mPopResaon.IsOpen = true;
                }
            }
            catch (Exception ex)
            {
                Log.SaveAs(GetType(), "设计各种的Pop原因出现异常！异常信息：" + ex.Message);
            }
        }

        private void SetTKBorder(int value)
        {
            if (mTKBorder != null)
            {
                // Only the value 1 shows the border, and relation cells always hide it.
                if (value == 1 && !IsRelationSchedule)
                {
                    mTKBorder.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    mTKBorder.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }

        private void SetPastSelected(bool p)
        {
            if (mPastSelect == null) return;
            // Relation cells leave the image as it is in both cases.
            if (p && !IsRelationSchedule)
            {
                mPastSelect.Visibility = System.Windows.Visibility.Visible;
            }
            else if (!p && !IsRelationSchedule)
            {
                mPastSelect.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 设置是否可以维护
        /// </summary>
        /// <param name="isScheduleComplete"></param>
        public void SetIsScheduleComplete(bool isScheduleComplete)
        {
            // Only the empty-cell layout, recognised by the "AssignCourse" name, is affected.
            // Completion disables the entry. Otherwise it is re-enabled unless a system or view
            // lock, occupation, current week or expiry applies; unlike menu creation, any view
            // lock disables it.
            if (this.ContextMenu == null || this.ContextMenu.HasItems == false) return;
            MenuItem goToTeacherMenu = this.ContextMenu.Items[0] as MenuItem;
            if (goToTeacherMenu.Name.Equals("AssignCourse"))
            {
                if (isScheduleComplete)
                {
                    goToTeacherMenu.IsEnabled = false;
                }
                else
                {
                    goToTeacherMenu.IsEnabled = ItemsSource.SysLock || ItemsSource.ViewLock || ItemsSource.IsOccupy || ItemsSource.IsCurrentWeek
                                                || ItemsSource.IsExpire ? false : true;
                }
            }
        }

        public void SetIsClash(bool isClash)
        {
        }

        private void CourseItem_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // Ordinary cells size the tooltip to the cell; relation cells use a fixed 150 by
                // 80.
                if (mTooltip != null && IsRelationSchedule == false)
                {
                    mTooltip.ItemWidth = this.ActualWidth;
                    mTooltip.ItemHeight = this.ActualHeight;
                }
                if (mTooltip != null && IsRelationSchedule == true)
                {
                    mTooltip.ItemWidth = 150;
                    mTooltip.ItemHeight = 80;
                }
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        /// <summary>
        /// Pushes the new display options to the child control and the tooltip; both also bind
        /// Displays to the entity when created.
        /// </summary>
        private void SetDisplays(IEnumerable<DisplayEnum> displays)
        {
            if (mContainer != null && mContainer.Children.Count > 0 && mContainer.Children[mContainer.Children.Count - 1] is CourseInfoControl)
            {
                (mContainer.Children[mContainer.Children.Count - 1] as CourseInfoControl).Displays = displays;
            }
            if (mTooltip != null)
            {
                mTooltip.Displays = displays;
            }
        }

        /// <summary>
        /// Depth-first, pre-order search of the visual tree. It returns the first element of type T
        /// whose Name matches, or the first T of any name when the name is null or empty, and null
        /// when nothing matches. A match deep inside an earlier child wins over a shallower one in
        /// a later sibling.
        /// </summary>
        public T GetChildObject<T>(DependencyObject obj, string name) where T : FrameworkElement
        {

            DependencyObject child = null;
            T grandChild = null;

            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);

                if (child is T && (((T)child).Name == name | string.IsNullOrEmpty(name)))
                {
                    return (T)child;
                }
                else
                {
                    grandChild = GetChildObject<T>(child, name);
                    if (grandChild != null)
                        return grandChild;
                }
            }
            return null;
        }

        /// <summary>
        /// Cleans up the entity and then clears ItemsSource. The property callback runs
        /// SetSource(null, old), which clears the tooltip while the parts are still set. After
        /// that, the part references are dropped, the tooltip is disposed, and every
        /// CourseInfoControl child is disposed before the container is emptied.
        /// </summary>
        public void Dispose()
        {
            if (ItemsSource != null)
            {
                ItemsSource.Cleanup();
                ItemsSource = null;
            }

            mInvalid = null;
            mLockImage = null;

            mFlagImage = null;
            if (mTooltip != null)
            {
                mTooltip.Dispose();
                mTooltip = null;
            }

            mCourses = null;
            mPopResaon = null;
            mReserveImage = null;
            if (mContainer != null)
            {
                foreach (var item in mContainer.Children)
                {
                    if (item is CourseInfoControl)
                    {
                        (item as CourseInfoControl).Dispose();
                    }
                }
                mContainer.Children.Clear();
                mContainer = null;
            }
        }
        #endregion
    }
}
