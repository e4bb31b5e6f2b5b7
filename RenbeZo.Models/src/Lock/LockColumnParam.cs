/*
 * Parameter for locking the row and column of a grid cell. IsChecked raises a change notification
 * for binding, while Week, UserState and IsRefresh are plain values set by the caller.
 */
using GalaSoft.MvvmLight;
namespace RenbeZo.Models.Lock
{
    public class LockColumnParam : ViewModelBase
    {
        /// <summary>
        /// 锁定当前EntityBase所在的行列
        /// </summary>
        private bool isChecked { get; set; }
        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                // Returning early on an unchanged value spares bound views a redundant IsChecked
                // notification.
                if (isChecked == value) return;
                isChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }
        /// <summary>
        /// 写Zync状态用于锁定列表知道哪个周进行锁定
        /// Zync.Data.CurrentWeek字段
        /// </summary>
        public int Week { get; set; }
        public object UserState { get; set; }
        public LockColumnParam()
        {
            IsRefresh = false;
        }
        public bool IsRefresh { get; set; }
    }
}
