/*
 * A window keyed by a string ToKen. After loading it closes on a ToKen + "PullIn" message, and
 * when it closes it sends ToKen + "ClosePullOut". On size changes, and again on close, it
 * broadcasts a width and height array on the CommonConst.ViewLevel + "ItemSizeChange" token.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using RenbeZo.Models.Enums;

namespace RenbeZo.Views
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;

    using CustomControls;

    /// <summary>
    /// RelationCourseView.xaml 的交互逻辑
    /// </summary>
    public partial class RelationCourseView : NormalWindow
    {
        public static readonly DependencyProperty ToKenProperty = DependencyProperty.Register("ToKen", typeof(String), typeof(RelationCourseView));

        public String ToKen
        {
            get { return (string)GetValue(ToKenProperty); }
            set { SetValue(ToKenProperty, value); }
        }
        public RelationCourseView()
        {
            InitializeComponent();
        }

        private void NormalWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // ToKen is read here at load time, so it must be set before the window loads; if it is
            // null the token is just "PullIn".
            Messenger.Default.Register<string>(this, ToKen + "PullIn", (o) =>
            {
                this.Close();
            });
        }

        private void NormalWindow_Closed(object sender, EventArgs e)
        {
            Messenger.Default.Send<String>(null, ToKen + "ClosePullOut");
            // Passing true forces the default 250 by 360 item size after the window closes.
            ComputeItemSize(true);
        }




        private void Win_MaxChanged(object sender, SizeChangedEventArgs e)
        {
            ComputeItemSize();
        }

        /// <summary>
        /// Example: a 1030 by 730 window gives (1030-30)/2 = 500 and (730-30)/2 = 350. A width of
        /// 500 or less, or IsMaximum true, sends the fixed 250 by 360 instead.
        /// </summary>
        private void ComputeItemSize(bool IsMaximum = false)
        {
            double[] sizeArges = new double[2];
            if (this.Width > 500 && !IsMaximum)
            {
                sizeArges[0] = (this.Width - 30)/2;
                sizeArges[1] = (this.Height - 30)/2;
            }
            else
            {
                sizeArges[0] = 250;
                sizeArges[1] = 360;
            }

            Messenger.Default.Send<double[]>(sizeArges, CommonConst.ViewLevel + "ItemSizeChange");
        }
    }
}
