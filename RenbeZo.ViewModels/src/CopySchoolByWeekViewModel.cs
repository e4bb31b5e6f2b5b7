/*
 * Drives a dialog that copies the checked courses of one source week's timetable into a chosen set
 * of target weeks. Load reads the term, total weeks and current week from CommonConst and builds
 * WeekItems. It then calls WeekSelectionChanged, which fetches that week's courses through
 * ICopySchoolService and resets the target range to run from the following week to the last week.
 * Changing StartWeek or EndWeek rebuilds WeekInfos, and SelectWeekTypeCommand then marks all, odd
 * or even weeks in it. CopyCommand's can-execute check gathers the checked courses' TeachClassId
 * values into lstCourseId, which Copy sends with the selected target weeks on a background task
 * before reporting back on the UI thread.
 */
using CommonHelper;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Services;
using RenbeZo.ViewModels.Helper;

namespace RenbeZo.ViewModels
{
    /// <summary>
    /// 按周复制课表
    /// </summary>
    public class CopySchoolByWeekViewModel : ViewModelBase
    {
        #region 变量
        /// <summary>
        /// Button caption: Copy switches it to the busy text while it runs, and Load and both
        /// outcomes of Copy put the idle text back.
        /// </summary>
        private string copyText = "开始复制";
        private string key;
        private string curTerm;
        /// <summary>
        /// Gate read by ItemCheckChanged. CheckChanged sets it false while it flips every course,
        /// so the per-item events do not each recount, then recounts once at the end.
        /// </summary>
        private bool isCheck = true;
        private ICopySchoolService service;
        /// <summary>
        /// Source week number taken from the constructor; 0 makes Load fall back to
        /// CommonConst.SelectWeek.
        /// </summary>
        private int curWeek;
        private ViewLevelEnum viewLevel;
        private WeekSelectType pageSelectType;
        /// <summary>
        /// Passed together with viewLevel to both service calls, so reading and copying are scoped
        /// the same way.
        /// </summary>
        private string id;
        /// <summary>
        /// Holds 0 or 1 rather than a real count: GetCheckCountAndIsCopy yields 1 only when at
        /// least one course is checked and at least one target week is selected.
        /// </summary>
        private int selectCount;
        private ObservableCollection<WeeklyInfo> weekItems;
        private ObservableCollection<Models.View.WeekItem> weekInfos;
        private ObservableCollection<CourseInfo> courseItems;
        private WeeklyInfo selectWeek;
        private WeeklyInfo startWeek;
        private int totalWeek;
        private bool isDection;
        private WeeklyInfo endWeek;
        /// <summary>
        /// Filled by IsCanCopy and read by Copy, so Copy uses the course list from the most recent
        /// can-execute check.
        /// </summary>
        private List<string> lstCourseId;
        #endregion

        #region 属性

        public string CopyText
        {
            get { return copyText; }
            set
            {
                if (copyText == value)
                {
                    return;
                }
                copyText = value;
                RaisePropertyChanged(() => CopyText);
            }
        }

        /// <summary>
        /// Set true while a copy runs and back to false when it ends, on both the result path and
        /// the exception path.
        /// </summary>
        public bool IsDection
        {
            get { return isDection; }
            set
            {
                if (isDection == value)
                {
                    return;
                }
                isDection = value;
                RaisePropertyChanged(() => IsDection);
            }
        }
        /// <summary>
        /// 选中个数
        /// </summary>
        public int SelectCount
        {
            get { return selectCount; }
            set
            {
                if (selectCount == value)
                {
                    return;
                }
                selectCount = value;
                RaisePropertyChanged(() => SelectCount);
            }
        }
        /// <summary>
        /// 开始周
        /// </summary>
        public WeeklyInfo StartWeek
        {
            get { return startWeek; }
            set
            {
                if (startWeek == value)
                {
                    return;
                }
                // Assigning rebuilds WeekInfos from the new range and reselects all its weeks
                // before notifying. SelectedWeekChanged reads EndWeek.KeyId, so EndWeek must
                // already be set.
                startWeek = value;
                //改变后执行方法
                SelectedWeekChanged();
                RaisePropertyChanged(() => StartWeek);
            }
        }
        /// <summary>
        /// 结束周
        /// </summary>
        public WeeklyInfo EndWeek
        {
            get { return endWeek; }
            set
            {
                // There is no equality check here, so assigning the same week again still rebuilds
                // WeekInfos and drops any odd or even choice back to all weeks.
                endWeek = value;
                //改变后执行方法
                SelectedWeekChanged();
                RaisePropertyChanged(() => EndWeek);
            }
        }
        /// <summary>
        /// 总周
        /// </summary>
        public int TotalWeek
        {
            get { return totalWeek; }
            set
            {
                if (totalWeek == value)
                {
                    return;
                }
                totalWeek = value;
                RaisePropertyChanged(() => TotalWeek);
            }
        }
        /// <summary>
        /// 根据开始周和结束周组合成复制的周数
        /// </summary>
        public ObservableCollection<Models.View.WeekItem> WeekInfos
        {
            get { return weekInfos; }
            set
            {
                if (weekInfos == value)
                {
                    return;
                }
                weekInfos = value;
                RaisePropertyChanged(() => WeekInfos);
            }
        }
        /// <summary>
        /// 周列表
        /// </summary>
        public ObservableCollection<WeeklyInfo> WeekItems
        {
            get { return weekItems; }
            set
            {
                if (weekItems == value)
                {
                    return;
                }
                weekItems = value;
                RaisePropertyChanged(() => WeekItems);
            }
        }
        /// <summary>
        /// 课表列表
        /// </summary>
        public ObservableCollection<CourseInfo> CourseItems
        {
            get { return courseItems; }
            set
            {
                if (courseItems == value)
                {
                    return;
                }
                courseItems = value;
                RaisePropertyChanged(() => CourseItems);
            }
        }
        /// <summary>
        /// 选中的周
        /// </summary>
        public WeeklyInfo SelectWeek
        {
            get { return selectWeek; }
            set
            {
                if (selectWeek == value)
                {
                    return;
                }
                selectWeek = value;
                RaisePropertyChanged(() => SelectWeek);
            }
        }
        #endregion

        #region ICommand
        /// <summary>
        /// 初始化
        /// </summary>
        public ICommand InitCommand { get; set; }
        /// <summary>
        /// 全部选择checkbox的改变事件
        /// </summary>
        public ICommand CheckChangedCommand { get; set; }
        /// <summary>
        /// 每个选项checkbox改变的事件
        /// </summary>
        public ICommand ItemCheckChangedCommand { get; set; }

        public ICommand CancelCommand { get; set; }

        public ICommand CopyCommand { get; set; }
        /// <summary>
        /// 周改变事件
        /// </summary>
        public ICommand WeekSelectionChangedCommand { get; set; }
        /// <summary>
        /// 周选择类型，第一、二、三
        /// </summary>
        public ICommand SelectWeekTypeCommand { get; set; }
        #endregion

        /// <summary>
        /// lstObj must hold, in order, the source week as an int, a ViewLevelEnum and the id
        /// string; the casts throw if a slot has another type or the list has fewer than three
        /// items. Only fields and commands are set here; data loads when InitCommand runs.
        /// </summary>
        public CopySchoolByWeekViewModel(string key, List<object> lstObj)
        {
            curWeek = (int)lstObj[0];
            viewLevel = (ViewLevelEnum)lstObj[1];
            id = (string)lstObj[2];
            this.key = key;
            service = new CopySchoolService2();
            totalWeek = 1;
            weekItems = new ObservableCollection<WeeklyInfo>();
            courseItems = new ObservableCollection<CourseInfo>();
            selectCount = 0;
            InitCommand = new RelayCommand(new Action(Load));
            CheckChangedCommand = new RelayCommand<bool>(CheckChanged);
            ItemCheckChangedCommand = new RelayCommand<bool>(ItemCheckChanged);
            WeekSelectionChangedCommand = new RelayCommand<WeeklyInfo>(WeekSelectionChanged);
            CancelCommand = new RelayCommand(Cancel);
            // IsCanCopy is both the can-execute check and the place where lstCourseId is filled
            // for Copy.
            CopyCommand = new RelayCommand(Copy, IsCanCopy);
            SelectWeekTypeCommand = new RelayCommand<WeekSelectType>(Selected_WeekTypeChange);
        }

        #region 方法
        /// <summary>
        /// 选择周类型
        /// </summary>
        private void Selected_WeekTypeChange(WeekSelectType obj)
        {
            pageSelectType = obj;
            // Every week in WeekInfos is reassigned. For example, with a range of 6 to 10, Odd
            // selects 7 and 9 and clears 6, 8 and 10, while Event selects 6, 8 and 10.
            foreach (var item in WeekInfos)
            {
                switch (obj)
                {
                    case WeekSelectType.All:
                        item.IsSelected = true;
                        break;
                    case WeekSelectType.Odd:
                        if ((item.WeekNumber % 2) != 0)
                        {
                            item.IsSelected = true;
                        }
                        else
                        {
                            item.IsSelected = false;
                        }
                        break;
                    case WeekSelectType.Event:
                        if ((item.WeekNumber % 2) == 0)
                        {
                            item.IsSelected = true;
                        }
                        else
                        {
                            item.IsSelected = false;
                        }
                        break;
                    // Any other value leaves each week's selection as it was.
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// 改变开始周和结束周后执行
        /// 1.获取开始周到结束周 列表
        /// </summary>
        private void SelectedWeekChanged()
        {
            // Keeps only the WeekItems whose KeyId lies between StartWeek and EndWeek inclusive,
            // each starting as selected. With start 6 and end 20 this yields weeks 6 through 20,
            // and the entry equal to CommonConst.CurWeek is flagged as this week.
            List<Models.View.WeekItem> lstTemp = new List<Models.View.WeekItem>();
            foreach (var item in WeekItems)
            {
                Models.View.WeekItem w = new Models.View.WeekItem();
                if (item.KeyId >= StartWeek.KeyId && item.KeyId <= EndWeek.KeyId)
                {
                    w.WeekNumber = item.KeyId;
                    w.IsSelected = true;
                    if (CommonConst.CurWeek == item.KeyId)
                    {
                        w.IsThisWeek = true;
                    }
                    lstTemp.Add(w);
                }
            }
            if (WeekInfos != null)
            {
                WeekInfos.Clear();
            }
            // A new collection replaces the old one so the binding receives a property change; the
            // old one is emptied first.
            WeekInfos = new ObservableCollection<Models.View.WeekItem>(lstTemp);
            // Because this resets to all, any change of range discards an earlier odd or even
            // choice.
            Selected_WeekTypeChange(WeekSelectType.All);
        }

        /// <summary>
        /// 选中指定的周，该周加载相应课表
        /// </summary>
        private void WeekSelectionChanged(WeeklyInfo obj)
        {
            // The course list is emptied before the null check, so a null week leaves it empty and
            // leaves the target range unchanged.
            courseItems.Clear();
            if (obj == null)
            {
                return;
            }

            // The target range is reset before the courses load, so WeekInfos exists when
            // SetCheckCount reads it below.
            WeekChanged(obj.KeyId);
            var list = service.GetCourseInfoByWeek(curTerm, obj.KeyId, viewLevel, id);
            if (list != null)
            {
                foreach (var item in list)
                {
                    courseItems.Add(item);
                }
            }
            // Recomputed because the new courses replace any earlier checks.
            SetCheckCount();
        }

        /// <summary>
        /// 起始和结束的周发生变化时
        /// </summary>
        /// <param name="week">当前周</param>
        private void WeekChanged(int week)
        {
            //1.设置开始周和结束周的值
            StartWeek = WeekItems.FirstOrDefault(M => M.KeyId == week + 1) ?? WeekItems.FirstOrDefault(M => M.KeyId == week);
            // StartWeek above takes the week after the source week, or the source week itself when
            // no later week exists, and EndWeek is the last week. With TotalWeek 20, source week 5
            // gives 6 to 20 and source week 20 gives 20 to 20. Each assignment rebuilds WeekInfos.
            EndWeek = WeekItems.FirstOrDefault(M => M.KeyId == TotalWeek);
        }
        #region ICommand
        /// <summary>
        /// 加载
        /// </summary>
        private void Load()
        {
            //初始化数据
            CopyText = "开始复制";
            IsDection = false;
            //当前学期
            curTerm = CommonConst.TermId;
            //总周
            TotalWeek = CommonConst.TotalWeek;
            // WeekItems is rebuilt from TotalWeek; the other methods treat each entry's KeyId as
            // the week number.
            WeekItems = ScheduleHelper.ToWeekly(TotalWeek);
            //当前周
            if (curWeek == 0)
            {
                // A source week of 0 from the caller is replaced by the globally selected week. If
                // that week is not in the list either, the first week is used.
                curWeek = CommonConst.SelectWeek;
            }
            WeeklyInfo weekInfo = weekItems.FirstOrDefault(m => m.KeyId == curWeek);
            if (weekInfo == null)
            {
                weekInfo = weekItems.FirstOrDefault();
            }
            SelectWeek = weekInfo;

            // Assigned to the field, bypassing the setter, so EndWeek is already non-null when
            // WeekSelectionChanged sets StartWeek and SelectedWeekChanged reads EndWeek.KeyId.
            endWeek = WeekItems.FirstOrDefault(M => M.KeyId == TotalWeek);
            WeekSelectionChanged(selectWeek);
        }
        /// <summary>
        /// 判断是否能够执行复制操作，能复制的情况下以下：
        /// 1.必须选中班级
        /// 2.必须选中课表
        /// 3.必须选中范围周
        /// </summary>
        private bool IsCanCopy()
        {
            // Checked first, because SelectCount stays 0 until both a course and a target week are
            // selected.
            if (selectCount <= 0)
            {
                ShowDialog("请选择您要复制的班级。");
                return false;
            }

            //编辑筛选的课表
            lstCourseId = GetCheckedCourse(courseItems);
            if (lstCourseId == null || lstCourseId.Count == 0)
            {
                // Recounting here leaves SelectCount at 0 while no course is checked.
                SetCheckCount();
                ShowDialog("请选择您要复制的课程。");
                return false;
            }

            //判断是否选中要复制到的周
            if (WeekInfos.Where(M => M.IsSelected).Select(M => M.WeekNumber).ToList().Count == 0)
            {
                ShowDialog("请选择您要将课表复制到的具体的周！");
                return false;
            }
            //能复制
            return true;
        }

        /// <summary>
        /// 获取选中的课表课程id
        /// </summary>
        /// <param name="collection">课表集合</param>
        private List<string> GetCheckedCourse(IEnumerable<CourseInfo> collection)
        {
            // Returns null only for a null collection and an empty list when nothing is checked;
            // IsCanCopy treats both as nothing to copy.
            if (collection == null)
            {
                return null;
            }
            List<string> lstId = new List<string>();
            foreach (var item in collection)
            {
                if (item.IsChecked)
                {
                    lstId.Add(item.TeachClassId);
                }
            }
            return lstId;
        }
        /// <summary>
        /// 获取所有课表的教学班ID
        /// <param name="collection">课表集合</param>
        /// </summary>
        private List<string> GetCheckedTeachClassId(IEnumerable<CourseInfo> collection)
        {
            // Unlike GetCheckedCourse, this ignores IsChecked and returns an empty list rather
            // than null for a null collection.
            List<string> lstId = new List<string>();
            if (collection == null)
            {
                return lstId;
            }
            foreach (var item in collection)
            {
                lstId.Add(item.TeachClassId);
            }
            return lstId;
        }

        /// <summary>
        /// 复制
        /// </summary>
        private void Copy()
        {
            // The busy caption and IsDection are set on the calling thread before the work moves
            // to a background task.
            CopyText = "正在复制...";
            IsDection = true;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The target weeks are read when the task runs, and selectWeek supplies the
                    // source week.
                    List<int> lstWeekNumber = WeekInfos.Where(M => M.IsSelected).Select(M => M.WeekNumber).ToList();
                    bool result = service.CopySchoolByWeek(curTerm, selectWeek.KeyId, viewLevel, id, lstCourseId, lstWeekNumber);
                    // Results are posted back to the UI thread so the bound properties and the
                    // dialog are updated there.
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        CopyText = "开始复制";
                        if (result)
                        {
                            // On success the copied week numbers go out under
                            // IsReLoadCopySchoolByWeek and Close(true) is sent before the message
                            // box shows. On failure only the caption, IsDection and the error box
                            // change.
                            Messenger.Default.Send<List<int>>(lstWeekNumber, MessengerTokenEnum.IsReLoadCopySchoolByWeek);
                            Close(true);
                        }
                        IsDection = false;
                        string text = result ? "复制课表成功。" : "复制课表失败。";
                        ShowDialog(text, result);
                    });
                }
                catch (Exception ex)
                {
                    // An exception is logged, then CopyText and IsDection are reset on the UI
                    // thread and the failure message is shown.
                    Log.SaveAs(GetType(), "按周复制发生异常", ex);
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        CopyText = "开始复制";
                        IsDection = false;
                        ShowDialog("复制课表失败。", false);
                    });
                }
            });
        }

        /// <summary>
        /// 取消
        /// </summary>
        private void Cancel()
        {
            // Sends false on the key token, as opposed to the true sent after a successful copy.
            Close(false);
        }

        /// <summary>
        /// 单项选中改变
        /// </summary>
        private void ItemCheckChanged(bool isChecked)
        {
            // Ignored while CheckChanged is applying select-all, since that method counts once
            // afterwards.
            if (!isCheck)
            {
                return;
            }
            SetCheckCount();
        }
        /// <summary>
        /// 全选
        /// </summary>
        private void CheckChanged(bool obj)
        {
            //设置选中状态
            isCheck = false;
            AllChecked(courseItems, obj);
            isCheck = true;
            //设置选中文本
            SetCheckCount();
        }
        /// <summary>
        /// 选中所有
        /// </summary>
        private void AllChecked(IEnumerable<CourseInfo> collection, bool isChecked)
        {
            if (collection == null)
            {
                return;
            }
            foreach (var item in collection)
            {
                item.IsChecked = isChecked;
            }
        }
        /// <summary>
        /// 设置选中文本
        /// </summary>
        private void SetCheckCount()
        {
            SelectCount = GetCheckCountAndIsCopy(courseItems);
        }
        /// <summary>
        /// 获取选中个数
        /// </summary>
        private int GetCheckCountAndIsCopy(IEnumerable<CourseInfo> collection)
        {
            // Returns 0 for a null collection, when no course is checked, or when no week in
            // WeekInfos is selected. Otherwise it returns 1, however many courses are checked.
            if (collection == null)
            {
                return 0;
            }
            int count = 0;
            foreach (var item in collection)
            {
                count += item.IsChecked ? 1 : 0;
            }
            if (count <= 0)
            {
                return 0;
            }
            if (WeekInfos.Where(M => M.IsSelected).Select(M => M.WeekNumber).ToList().Count <= 0)
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="val">默认false</param>
        private void Close(bool val)
        {
            // The key given to the constructor is the messenger token, so only recipients
            // registered for that key receive the result.
            Messenger.Default.Send<bool>(val, key);
        }
        /// <summary>
        /// 弹框信息
        /// </summary>
        /// <param name="text">文本显示内容</param>
        private void ShowDialog(string text)
        {
        }

        /// <summary>
        /// 弹框信息
        /// </summary>
        /// <param name="text">文本内容</param>
        /// <param name="isTrue">true，信息类型图片为“√”，否则“X”</param>
        private void ShowDialog(string text, bool isTrue)
        {
            // A true result shows an information icon and a false one an error icon.
            MessageBoxExControl.Default.ShowDialog("提示", text, isTrue ? MessageType.Information : MessageType.Error, 300, 200, null, true, 3000);
        }
        #endregion
        #endregion
    }
}
