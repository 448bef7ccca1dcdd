// Stand-in for VirtualKeyboard.Wpf (not served by NuGet): the on-screen keyboard of a touch
// till, made here from what the till asks of it. Tapping a control of a listened type opens the
// keyboard, and its keys write into the control's listened text property.
using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using VirtualKeyboard.Wpf.Helpers.TouchScreenKeyboard;

namespace VirtualKeyboard.Wpf
{
    public static class VKeyboard
    {
        /// <summary>While false, tapping a listened control opens nothing.</summary>
        public static bool Enabled { get; set; }

        /// <summary>
        /// Opens the keyboard for each control of type T that is tapped; the keys write into the
        /// string property named by the expression, such as x => x.Text.
        /// </summary>
        public static void Listen<T>(Expression<Func<T, string>> property) where T : UIElement
        {
            var info = (PropertyInfo)((MemberExpression)property.Body).Member;
            EventManager.RegisterClassHandler(typeof(T), UIElement.PreviewMouseLeftButtonUpEvent,
                new MouseButtonEventHandler((sender, e) =>
                {
                    if (Enabled)
                    {
                        KeyboardRawInput.Instance.Open((UIElement)sender, info);
                    }
                }));
        }
    }
}
