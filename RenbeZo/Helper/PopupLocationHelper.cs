/*
 * Defines an attached bool property that, once it becomes true on an element inside a window,
 * hooks that window's move and resize events. On each of those events the element, taken as a
 * Popup, has Popup's non-public UpdatePosition method invoked through reflection, so it follows
 * the window. Failures are passed to Log.SaveAs instead of being thrown.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls.Primitives;
using CommonHelper;

namespace RenbeZo.Helper
{
    /// <summary>
    /// 窗体popup，定位辅助器
    /// </summary>
    public class PopupLocationHelper : DependencyObject
    {
        /// <summary>
        /// The default is false and the change callback fires only when the value actually changes,
        /// so the transition to true is what attaches the handlers.
        /// </summary>
        public static readonly DependencyProperty IsPlacementProperty =
            DependencyProperty.RegisterAttached("IsPlacement", typeof(bool), typeof(PopupLocationHelper), new PropertyMetadata(false, OnIsPlacementChanged));
        public static bool GetIsPlacement(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsPlacementProperty);
        }

        public static void SetIsPlacement(DependencyObject obj, bool value)
        {
            obj.SetValue(IsPlacementProperty, value);
        }

        private static void OnIsPlacementChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var element = obj as UIElement;
            if (element != null)
            {
                // This try covers only finding the window and subscribing; exceptions thrown later
                // inside the event handlers are outside it.
                try
                {
                    // GetWindow returns null for an element that is not yet in a window, and then
                    // nothing is hooked and no retry happens here.
                    var window = Window.GetWindow(element);
                    if (window != null && e.NewValue != null)
                    {
                        bool isAutoLocation = false;
                        bool.TryParse(e.NewValue.ToString(), out isAutoLocation);
                        if (isAutoLocation)
                        {
                            // Handlers are only ever added here, so switching the property to
                            // false and back to true attaches a second pair.
                            window.LocationChanged += (sender, args) =>
                            {
                                // The lookup repeats on every event, and Invoke passes element as
                                // the instance, so the element must be a Popup for the call to
                                // apply.
                                var update = typeof(Popup).GetMethod("UpdatePosition", BindingFlags.NonPublic | BindingFlags.Instance);
                                if (update != null)
                                {
                                    update.Invoke(element, null);
                                    return;
                                }

                                Log.SaveAs(typeof(PopupLocationHelper), "OnIsPlacementChanged-LocationChanged未找到需要反映射的方法错误！！！！行：50");
                            };

                            window.SizeChanged += (sender, args) =>
                            {
                                var update = typeof(Popup).GetMethod("UpdatePosition", BindingFlags.NonPublic | BindingFlags.Instance);
                                if (update != null)
                                {
                                    update.Invoke(element, null);
                                    return;
                                }

                                Log.SaveAs(typeof(PopupLocationHelper), "OnIsPlacementChanged-SizeChange，未找到需要反映射的方法。错误 ！！！ 行：58");
                            };
                        }
                    }
                }
                catch (Exception e1)
                {
                    Log.SaveAs(typeof(PopupLocationHelper), "行：61，控件出错！错误信息：" + e1.Message);
                }
            }
        }
    }
}
