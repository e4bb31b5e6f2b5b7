/*
 * Adds an attached property that, once set to true on an element, keeps a popup placed correctly
 * while its window moves or resizes. The change handler hooks the window's LocationChanged and
 * SizeChanged events. Each handler calls Popup's non-public UpdatePosition method through
 * reflection. If that method can't be found, the problem is logged.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace RenbeZo.Helper
{
    /// <summary>
    /// Popup控件的位置帮助类
    /// </summary>
    public class PopupLocationHelper : DependencyObject
    {
        /// <summary>
        /// The default is false, so nothing is hooked until the property is set to true.
        /// </summary>
        public static readonly DependencyProperty IsPlacementProperty =
             DependencyProperty.RegisterAttached("IsPlacement",
                                                typeof(bool),
                                               typeof(PopupLocationHelper),
                                               new PropertyMetadata(false, OnIsPlacementChanged));

        public static bool GetIsPlacement(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsPlacementProperty);
        }

        public static void SetIsPlacement(DependencyObject obj, bool value)
        {
            obj.SetValue(IsPlacementProperty, value);
        }



        /// <summary>
        /// Runs on each change of the property. Only a change to true adds handlers; setting it
        /// back to false removes none.
        /// </summary>
        private static void OnIsPlacementChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // The target is only checked to be a UIElement, but each handler later invokes the
            // Popup method on this same object.
            var popup = obj as UIElement;
            if (popup != null)
            {
                try
                {
                    // Window.GetWindow returns null for an element that isn't yet in a window. In
                    // that case no handlers are attached, so the property must be set once the
                    // element belongs to a window.
                    var window = System.Windows.Window.GetWindow(popup);
                    if (window != null&&e.NewValue!=null)
                    {
                        var isplacement = false;
                        bool.TryParse(e.NewValue.ToString(), out isplacement);
                        if (isplacement)
                        {
                            window.LocationChanged += (sender, args) =>
                            {
                                // The reflection lookup runs on every window move.
                                var methodInfo = typeof(Popup).GetMethod("UpdatePosition",
                                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

                                if (methodInfo != null)
                                {
                                    methodInfo.Invoke(popup, null);
                                }
                                else { Log.SaveAs(typeof(PopupLocationHelper), "OnIsPlacementChanged-LocationChanged未找到需要反映射的方法错误！！！！行：50"); }
                            };
                            // Resizing the window can also shift the popup's anchor, so it gets
                            // the same repositioning as moving does.
                            window.SizeChanged += (sender, args) =>
                            {
                                var methodInfo = typeof(Popup).GetMethod("UpdatePosition",
                                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

                                if (methodInfo != null)
                                {
                                    methodInfo.Invoke(popup, null);
                                }
                                else { Log.SaveAs(typeof(PopupLocationHelper), "OnIsPlacementChanged-SizeChange，未找到需要反映射的方法。错误 ！！！ 行：58"); };
                            };
                        }
                    }
                }
                catch (Exception exp)
                {
                    // Any failure while attaching the handlers is logged and not rethrown, so the
                    // element still loads.
                    Log.SaveAs(typeof(PopupLocationHelper), "行：61，控件出错！错误信息：" + exp.Message);
                }
            }
        }
    }
}
