/*
 * Lets the user pick a set of week numbers between StartWeek and TotalWeek in one of two ways: as
 * a start and end range from two combo boxes, or week by week from a panel of check boxes. Three
 * radio buttons can limit the offered weeks to odd or even numbers. OnApplyTemplate finds the
 * named template parts. LoadWeek then rebuilds the shared week list, the check box panel and the
 * selection on first load and whenever the bounds or the parity type change. A check box in the
 * template switches between the two modes. GetCurSelectWeek writes the result into
 * SelectedWeekCollection, which the per-week handlers also edit in place.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using RenbeZo.Models.Enums;

namespace CustomControls
{
    /// <summary>
    /// Each named part is optional. Missing panels fall back to a new WrapPanel, and missing combo
    /// boxes or the check box fall back to a new instance from GetTemplateChild, none of them in
    /// the visual tree. Once OnApplyTemplate has run, later code never has to check these fields
    /// for null.
    /// </summary>
    [TemplatePart(Name = SelectWeekCheckBoxName, Type = typeof (CheckBox))]
    [TemplatePart(Name = WeekDataPanelName, Type = typeof (Panel))]
    [TemplatePart(Name = LimitWeekPanelName, Type = typeof (Panel))]
    [TemplatePart(Name = StartWeekComboBoxName, Type = typeof (ComboBox))]
    [TemplatePart(Name = EndWeekComboBoxName, Type = typeof (ComboBox))]
    public class WeekSelectControl : Control
    {
        #region Property
        /// <summary>
        /// PART Name
        /// </summary>
        private const string LimitWeekPanelName = "PART_LimitWeekPanel";

        private const string StartWeekComboBoxName = "PART_StartWeekComboBox";
        private const string EndWeekComboBoxName = "PART_EndWeekComboBox";
        private const string SelectWeekCheckBoxName = "PART_SelectWeekCheckBox";
        private const string WeekDataPanelName = "PART_WeekDataPanel";

        /// <summary>
        /// Defaults to true. Its callback only toggles the visibility of the radio-button panel and
        /// does not rebuild the weeks.
        /// </summary>
        public static DependencyProperty IsShowLimitedWeekProperty = DependencyProperty.Register("IsShowLimitedWeek", typeof (bool),
            typeof (WeekSelectControl),
            new FrameworkPropertyMetadata(true, OnIsShowLimitedWeekChanged));

        /// <summary>
        /// StartWeek and TotalWeek are inclusive bounds of the offered weeks, and with both
        /// defaults at 1 the list holds just week 1. When StartWeek exceeds TotalWeek, LoadWeek
        /// leaves the lists empty and disables every input.
        /// </summary>
        public static DependencyProperty StartWeekProperty = DependencyProperty.Register("StartWeek", typeof (int),
            typeof (WeekSelectControl),
            new FrameworkPropertyMetadata(1, OnStartWeekChanged));

        public static DependencyProperty TotalWeekProperty = DependencyProperty.Register("TotalWeek", typeof (int),
            typeof (WeekSelectControl),
            new FrameworkPropertyMetadata(1, OnTotalWeekChanged));

        /// <summary>
        /// Holds the parity filter. No case in the switch statements matches TotalWeek, so it keeps
        /// every week; SingleWeek keeps odd numbers and DoubleWeek keeps even ones.
        /// </summary>
        public static DependencyProperty WeekSelectTypeProperty = DependencyProperty.Register("WeekSelectType", typeof (WeekSelectType),
            typeof (WeekSelectControl), new FrameworkPropertyMetadata(WeekSelectType.TotalWeek,
                OnWeekSelectTypeChanged));

        /// <summary>
        /// The metadata default is one list instance shared by every control, so the constructor
        /// replaces it per instance. The control clears and refills whichever list the property
        /// holds in place rather than assigning a new one.
        /// </summary>
        public static DependencyProperty SelectedWeekCollectionProperty = DependencyProperty.Register(
            "SelectedWeekCollection", typeof (List<int>),
            typeof (WeekSelectControl), new PropertyMetadata(new List<int>()));

        #region Get&Set

        public bool IsShowLimitedWeek
        {
            get { return (bool) GetValue(IsShowLimitedWeekProperty); }
            set { SetValue(IsShowLimitedWeekProperty, value); }
        }

        public int StartWeek
        {
            get { return (int) GetValue(StartWeekProperty); }
            set { SetValue(StartWeekProperty, value); }
        }

        public int TotalWeek
        {
            get { return (int) GetValue(TotalWeekProperty); }
            set { SetValue(TotalWeekProperty, value); }
        }

        public WeekSelectType WeekSelectType
        {
            get { return (WeekSelectType) GetValue(WeekSelectTypeProperty); }
            set { SetValue(WeekSelectTypeProperty, value); }
        }

        public List<int> SelectedWeekCollection
        {
            get { return (List<int>) GetValue(SelectedWeekCollectionProperty); }
            set { SetValue(SelectedWeekCollectionProperty, value); }
        }

        #endregion Get&Set

        #endregion Property

        #region PropertyChanged

        /// <summary>
        /// This callback and the two below pass the new value into LoadWeek along with the current
        /// values of the other two properties. Any change of bound or parity therefore regenerates
        /// the lists, discards manual ticks and recomputes the selection.
        /// </summary>
        private static void OnWeekSelectTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var myControl = d as WeekSelectControl;
            if (myControl == null)
                return;
            var weekType = (WeekSelectType) e.NewValue;
            myControl.LoadWeek(myControl.StartWeek, myControl.TotalWeek, weekType);
        }

        private static void OnTotalWeekChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var myControl = d as WeekSelectControl;
            if (myControl == null)
                return;
            var totalWeek = (int) e.NewValue;
            myControl.LoadWeek(myControl.StartWeek, totalWeek, myControl.WeekSelectType);
        }

        private static void OnStartWeekChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var myControl = d as WeekSelectControl;
            if (myControl == null)
                return;
            var startWeek = (int) e.NewValue;
            myControl.LoadWeek(startWeek, myControl.TotalWeek, myControl.WeekSelectType);
        }

        private static void OnIsShowLimitedWeekChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var myControl = d as WeekSelectControl;
            // Before the template is applied the panel field is null, so the change is skipped
            // here and OnApplyTemplate applies the current value instead.
            if (myControl == null || myControl.limitWeekPanel == null)
                return;
            myControl.limitWeekPanel.Visibility = (bool) e.NewValue ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion PropertyChanged

        #region Field

        private Panel limitWeekPanel;
        private readonly RadioButton notLimitedRadioButton;
        private readonly RadioButton singleWeekRadioButton;
        private readonly RadioButton doubleWeekRadioButton;
        private ComboBox startWeekComboBox;
        private ComboBox endWeekComboBox;
        private CheckBox selectWeekCheckBox;
        private Panel weekDataPanel;
        private readonly ObservableCollection<WeekInfo> lstWeek = new ObservableCollection<WeekInfo>();
        /// <summary>
        /// Guards OnLoaded, since Loaded can be raised again when the control re-enters the tree.
        /// Later rebuilds come only from the property callbacks.
        /// </summary>
        private bool isLoad = false;

        #endregion Field

        #region Constructor

        static WeekSelectControl()
        {
            // Points the control at the default style keyed by its own type, which supplies the
            // template holding the named parts.
            DefaultStyleKeyProperty.OverrideMetadata(typeof (WeekSelectControl),
                new FrameworkPropertyMetadata(typeof (WeekSelectControl)));
        }

        public WeekSelectControl()
        {
            SetValue(SelectedWeekCollectionProperty, new List<int>());
            // The radio buttons are built here rather than in the template, so OnApplyTemplate can
            // insert them into the limit panel, where sharing a parent makes WPF treat them as one
            // group. Each Tag holds the parity type that the Checked handler writes to
            // WeekSelectType. IsChecked is set before the handler is attached, so construction
            // raises no type change.
            notLimitedRadioButton = new RadioButton {Content = "不限制", IsChecked = true, Tag = WeekSelectType.TotalWeek};
            singleWeekRadioButton = new RadioButton {Content = "单周", Tag = WeekSelectType.SingleWeek};
            doubleWeekRadioButton = new RadioButton {Content = "双周", Tag = WeekSelectType.DoubleWeek};
            notLimitedRadioButton.Checked += LimitedRadioButtonOnChecked;
            singleWeekRadioButton.Checked += LimitedRadioButtonOnChecked;
            doubleWeekRadioButton.Checked += LimitedRadioButtonOnChecked;
            Loaded += OnLoaded;
        }

        /// <summary>
        /// Only the first call does work. It performs the initial build that the property callbacks
        /// could not do, because LoadWeek returns while the week panel is still unset.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (isLoad)
                return;
            isLoad = true;
            LoadWeek(StartWeek, TotalWeek, WeekSelectType);
        }

        private void LimitedRadioButtonOnChecked(object sender, RoutedEventArgs routedEventArgs)
        {
            var button = sender as RadioButton;
            if (button == null)
                return;
            var week = (WeekSelectType) button.Tag;
            // Setting the property raises OnWeekSelectTypeChanged, which rebuilds the weeks with
            // the new parity.
            WeekSelectType = week;
        }

        #endregion Constructor

        #region OverrideMethod

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Clearing the panels drops whatever children the template placed in them. The week
            // panel is refilled by LoadWeek and the limit panel by the three radio buttons.
            weekDataPanel = Template.FindName(WeekDataPanelName, this) as Panel ?? new WrapPanel();
            weekDataPanel.Children.Clear();
            limitWeekPanel = Template.FindName(LimitWeekPanelName, this) as Panel ?? new WrapPanel();
            limitWeekPanel.Children.Clear();
            limitWeekPanel.Children.Add(notLimitedRadioButton);
            limitWeekPanel.Children.Add(singleWeekRadioButton);
            limitWeekPanel.Children.Add(doubleWeekRadioButton);
            // Applies IsShowLimitedWeek here because its callback skips changes made before this
            // panel exists.
            limitWeekPanel.Visibility = IsShowLimitedWeek ? Visibility.Visible : Visibility.Collapsed;
            startWeekComboBox = GetTemplateChild<ComboBox>(StartWeekComboBoxName);
            startWeekComboBox.DisplayMemberPath = "Name";
            startWeekComboBox.SelectedValuePath = "Id";
            // Both combo boxes share lstWeek as ItemsSource and show WeekInfo.Name. Their
            // SelectedValue is WeekInfo.Id, the week number, which GetStartWeek and GetEndWeek
            // cast back to int.
            startWeekComboBox.ItemsSource = lstWeek;
            startWeekComboBox.SelectionChanged += StartWeekComboBoxOnSelectionChanged;
            endWeekComboBox = GetTemplateChild<ComboBox>(EndWeekComboBoxName);
            endWeekComboBox.DisplayMemberPath = "Name";
            endWeekComboBox.SelectedValuePath = "Id";
            endWeekComboBox.ItemsSource = lstWeek;
            endWeekComboBox.SelectionChanged += EndWeekComboBoxOnSelectionChanged;
            selectWeekCheckBox = GetTemplateChild<CheckBox>(SelectWeekCheckBoxName);
            // Checked and Unchecked share one handler, which switches between range mode
            // (unchecked) and per-week mode (checked).
            selectWeekCheckBox.Checked += SelectWeekCheckBoxOnChecked;
            selectWeekCheckBox.Unchecked += SelectWeekCheckBoxOnChecked;
        }

        #endregion OverrideMethod

        #region EventHandler

        /// <summary>
        /// The picked start only changes the selection. StartWeek and TotalWeek stay the offered
        /// bounds, so every week remains in both lists.
        /// </summary>
        private void StartWeekComboBoxOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int startWeek = GetStartWeek();
            if (0 == startWeek)
                return;
            int endWeek = GetEndWeek();
            if (startWeek > endWeek)
            {
                // The end combo handler is detached while the end is pulled up to match the start.
                // Otherwise it would run and compare against the start as well.
                // Example: start 6 and end 4 gives end 6.
                endWeekComboBox.SelectionChanged -= EndWeekComboBoxOnSelectionChanged;
                endWeekComboBox.SelectedValue = startWeek;
                endWeekComboBox.SelectionChanged += EndWeekComboBoxOnSelectionChanged;
            }
            GetCurSelectWeek();
        }

        /// <summary>
        /// The picked end only changes the selection, like the start.
        /// </summary>
        private void EndWeekComboBoxOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int endWeek = GetEndWeek();
            if (0 == endWeek)
                return;
            int startWeek = GetStartWeek();
            // Mirrors the start handler: the start is pulled down to the picked end with its
            // handler detached. For example, end 4 and start 6 gives start 4.
            if (endWeek < startWeek)
            {
                startWeekComboBox.SelectionChanged -= StartWeekComboBoxOnSelectionChanged;
                startWeekComboBox.SelectedValue = endWeek;
                startWeekComboBox.SelectionChanged += StartWeekComboBoxOnSelectionChanged;
            }
            GetCurSelectWeek();
        }

        /// <summary>
        /// Returns 0 when nothing is selected; both selection handlers treat 0 as no selection and
        /// return early.
        /// </summary>
        private int GetEndWeek()
        {
            var value = endWeekComboBox.SelectedValue;
            return value == null ? 0 : (int) value;
        }

        private int GetStartWeek()
        {
            var value = startWeekComboBox.SelectedValue;
            return value == null ? 0 : (int) value;
        }

        /// <summary>
        /// Re-evaluates which inputs are enabled for the new mode, then rebuilds
        /// SelectedWeekCollection for the mode now in force, so toggling the box discards the other
        /// mode's result.
        /// </summary>
        private void SelectWeekCheckBoxOnChecked(object sender, RoutedEventArgs e)
        {
            var selectBox = sender as CheckBox;
            if (selectBox == null)
                return;
            SetControlIsEnable();
            GetCurSelectWeek();
        }

        #endregion EventHandler

        #region PrivateMethod

        /// <summary>
        /// A generic overload beside FrameworkElement.GetTemplateChild(string). Instead of
        /// returning null for a missing or mistyped part it returns a new detached T, which is why
        /// the new() constraint is required.
        /// </summary>
        private T GetTemplateChild<T>(string childName) where T : FrameworkElement, new()
        {
            var child = Template.FindName(childName, this) as T;
            if (child == null)
                child = new T();
            return child;
        }

        /// <summary>
        /// An empty range (StartWeek above TotalWeek) disables everything first. Otherwise the mode
        /// check box decides: checked shows the per-week panel and locks the combos, unchecked
        /// collapses the panel and unlocks them. A null IsChecked counts as unchecked, since
        /// GetValueOrDefault gives false for it.
        /// </summary>
        private void SetControlIsEnable()
        {
            if (StartWeek > TotalWeek)
            {
                selectWeekCheckBox.IsEnabled = false;
                endWeekComboBox.IsEnabled = false;
                startWeekComboBox.IsEnabled = false;
                weekDataPanel.IsEnabled = false;
                return;
            }
            selectWeekCheckBox.IsEnabled = true;
            weekDataPanel.IsEnabled = true;
            if (selectWeekCheckBox.IsChecked.GetValueOrDefault() && selectWeekCheckBox.IsChecked.HasValue)
            {
                weekDataPanel.Visibility = Visibility.Visible;
                startWeekComboBox.IsEnabled = false;
                endWeekComboBox.IsEnabled = false;
                return;
            }
            weekDataPanel.Visibility = Visibility.Collapsed;
            startWeekComboBox.IsEnabled = true;
            endWeekComboBox.IsEnabled = true;
        }

        private void LoadWeek(int startWeek, int totalWeekCount, WeekSelectType type)
        {
            if (weekDataPanel == null)
                return;
            // A caller can assign null to SelectedWeekCollection, so a fresh list is put back
            // before it is cleared.
            if (SelectedWeekCollection == null)
                SelectedWeekCollection = new List<int>();
            // Both combo handlers are detached while the list is rebuilt. Otherwise clearing and
            // reselecting would run them on a half-built list.
            endWeekComboBox.SelectionChanged -= EndWeekComboBoxOnSelectionChanged;
            startWeekComboBox.SelectionChanged -= StartWeekComboBoxOnSelectionChanged;
            lstWeek.Clear();
            weekDataPanel.Children.Clear();
            SelectedWeekCollection.Clear();
            // Runs before the early return below, so an empty range still leaves the inputs
            // disabled. For example, StartWeek 5 and TotalWeek 3 gives empty lists, an empty
            // selection and every input disabled.
            SetControlIsEnable();
            if (startWeek > totalWeekCount)
                return;
            // The first check box is tagged 0 and drives ChkAllOnChecked and ChkAllOnUnchecked.
            // Tag 0 is how GetCurSelectWeek and those handlers tell it apart from the week boxes,
            // whose Tag is the week number.
            var allCb = new CheckBox {Tag = 0, Content = string.Format("全选")};
            allCb.Unchecked += ChkAllOnUnchecked;
            allCb.Checked += ChkAllOnChecked;
            weekDataPanel.Children.Add(allCb);
            bool continueWeek = true;
            // Adds one combo item and one check box per kept week. For example, start 3 and total
            // 8 with SingleWeek keep 3, 5 and 7, while DoubleWeek keeps 4, 6 and 8.
            for (int i = startWeek; i <= totalWeekCount; i++)
            {
                continueWeek = true;
                switch (type)
                {
                    case WeekSelectType.SingleWeek:
                        if (i%2 == 0)
                            continueWeek = false;
                        break;
                    case WeekSelectType.DoubleWeek:
                        if (i%2 != 0)
                            continueWeek = false;
                        break;
                }
                if (continueWeek)
                {
                    lstWeek.Add(new WeekInfo(i, string.Format("第{0}周", i)));
                    var week = new CheckBox {Tag = i, Content = string.Format("{0}周", i)};
                    week.Checked += ChkOnChecked;
                    week.Unchecked += ChkOnUnchecked;
                    weekDataPanel.Children.Add(week);
                }
            }
            if (lstWeek.Count > 0)
            {
                // Preselects the whole offered range, from the first kept week to the last, while
                // the handlers are still off. In range mode the selection then becomes every kept
                // week, for example 3, 5 and 7 above.
                startWeekComboBox.SelectedValue = lstWeek.First().Id;
                endWeekComboBox.SelectedValue = lstWeek.Last().Id;
            }
            startWeekComboBox.SelectionChanged += StartWeekComboBoxOnSelectionChanged;
            endWeekComboBox.SelectionChanged += EndWeekComboBoxOnSelectionChanged;
            // Week boxes are created unchecked, so in per-week mode this leaves the selection
            // empty until the user ticks boxes.
            GetCurSelectWeek();
        }

        /// <summary>
        /// Rebuilds SelectedWeekCollection from scratch. Per-week mode collects the ticked week
        /// boxes in panel order and ignores the Tag 0 box. Range mode walks every integer from the
        /// start pick to the end pick.
        /// </summary>
        private void GetCurSelectWeek()
        {
            SelectedWeekCollection.Clear();
            if (selectWeekCheckBox.IsChecked.GetValueOrDefault() && selectWeekCheckBox.IsChecked.HasValue)
            {
                foreach (var item in weekDataPanel.Children)
                {
                    var checkBox = item as CheckBox;
                    if (checkBox == null)
                        continue;
                    int week = (int) checkBox.Tag;
                    if (week == 0)
                        continue;
                    if (checkBox.IsChecked.GetValueOrDefault() && checkBox.IsChecked.HasValue)
                        SelectedWeekCollection.Add(week);
                }
                return;
            }
            int startWeek = startWeekComboBox.SelectedValue == null ? 0 : (int) startWeekComboBox.SelectedValue;
            int endWeek = endWeekComboBox.SelectedValue == null ? 0 : (int) endWeekComboBox.SelectedValue;
            // An empty combo or a start above the end leaves the selection empty.
            if (startWeek == 0 || endWeek == 0)
                return;
            if (startWeek > endWeek)
                return;
            // The combos only offer weeks of the chosen parity, yet this loop covers every integer
            // between the picks, so the parity filter is applied again. For example, start 2 and
            // end 7 with DoubleWeek gives 2, 4 and 6.
            for (int i = startWeek; i <= endWeek; i++)
            {
                bool isContinue = true;
                switch (WeekSelectType)
                {
                    case WeekSelectType.SingleWeek:
                        if (i%2 == 0)
                            isContinue = false;
                        break;
                    case WeekSelectType.DoubleWeek:
                        if (i%2 != 0)
                            isContinue = false;
                        break;
                }
                if (isContinue)
                    SelectedWeekCollection.Add(i);
            }
        }

        private void ChkOnUnchecked(object sender, RoutedEventArgs e)
        {
            var current = sender as CheckBox;
            if (current == null)
                return;
            // Removes the box's week from the list in place, without a full rebuild.
            SelectedWeekCollection.Remove((int) current.Tag);
        }

        private void ChkOnChecked(object sender, RoutedEventArgs routedEventArgs)
        {
            var current = sender as CheckBox;
            if (current == null)
                return;
            // Appends, so after single ticks the list is in click order rather than week order.
            // The next GetCurSelectWeek call rebuilds it in panel order.
            SelectedWeekCollection.Add((int) current.Tag);
        }

        /// <summary>
        /// Clears the list and re-adds every week box in panel order. ChkOnChecked is detached
        /// while each box is ticked, so that handler does not add the week a second time on top of
        /// the explicit Add.
        /// </summary>
        private void ChkAllOnChecked(object sender, RoutedEventArgs routedEventArgs)
        {
            var current = sender as CheckBox;
            if (current == null)
                return;
            SelectedWeekCollection.Clear();
            foreach (var item in weekDataPanel.Children)
            {
                var checkBox = item as CheckBox;
                if (checkBox == null)
                    continue;
                int week = (int) checkBox.Tag;
                if (week != 0)
                {
                    checkBox.Checked -= ChkOnChecked;
                    checkBox.IsChecked = true;
                    checkBox.Checked += ChkOnChecked;
                    SelectedWeekCollection.Add(week);
                }
            }
        }

        /// <summary>
        /// The list is cleared first, so each week box is unticked with ChkOnUnchecked detached,
        /// since there is nothing left for it to remove.
        /// </summary>
        private void ChkAllOnUnchecked(object sender, RoutedEventArgs routedEventArgs)
        {
            var current = sender as CheckBox;
            if (current == null)
                return;
            SelectedWeekCollection.Clear();
            foreach (var item in weekDataPanel.Children)
            {
                var checkBox = item as CheckBox;
                if (checkBox == null)
                    continue;
                int week = (int) checkBox.Tag;
                if (week != 0)
                {
                    checkBox.Unchecked -= ChkOnUnchecked;
                    checkBox.IsChecked = false;
                    checkBox.Unchecked += ChkOnUnchecked;
                }
            }
        }

        #endregion PrivateMethod

        /// <summary>
        /// Item type for the combo boxes: Id is the week number used as SelectedValue, and Name is
        /// the label shown.
        /// </summary>
        private class WeekInfo
        {
            public WeekInfo(int id, string name)
            {
                Id = id;
                Name = name;
            }

            public int Id { get; set; }
            public string Name { get; set; }
        }
    }
}
