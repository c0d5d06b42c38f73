// Stand-in for the maker's shared library (Symelor.Shared.Wpf): replaces its InvokeWpf extension.
using System;
using System.Windows.Threading;

namespace Symelor.Shared.Wpf.Extensions
{
    public static class DispatcherObjectExtensions
    {
        /// <summary>
        /// Runs the action with the element on the element's own thread, at once when called there.
        /// </summary>
        public static void InvokeWpf<T>(this T element, Action<T> action) where T : DispatcherObject
        {
            if (element.Dispatcher.CheckAccess())
            {
                action(element);
            }
            else
            {
                element.Dispatcher.Invoke(action, element);
            }
        }
    }
}
