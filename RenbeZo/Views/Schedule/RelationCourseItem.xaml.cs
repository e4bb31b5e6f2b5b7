/*
 * Code-behind for the RelationCourseItem user control; its constructor only loads the markup, so
 * all content comes from XAML.
 */
using System.Windows.Controls;

namespace RenbeZo.Views.Schedule
{
    /// <summary>
    /// RelationCourseItem.xaml 的交互逻辑
    /// </summary>
    public partial class RelationCourseItem : UserControl
    {
        public RelationCourseItem()
        {
            this.InitializeComponent();
        }

    }
}
