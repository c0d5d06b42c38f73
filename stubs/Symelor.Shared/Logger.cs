// Stand-in for the maker's shared library (Symelor.Shared): replaces its Logger with the two
// members the Est program calls, writing to the trace listeners.
using System;
using System.Diagnostics;
using System.Reflection;

namespace Symelor.Shared.Diagnostics
{
    public static class Logger
    {
        private static bool _IsOn = true;

        public static bool IsOn
        {
            get { return _IsOn; }
            set { _IsOn = value; }
        }

        /// <summary>
        /// Logs an exception caught in the given method.
        /// </summary>
        public static void LogCatch(MethodBase method, Exception exception)
        {
            Trace.TraceError("{0}.{1}: {2}", method.DeclaringType, method.Name, exception);
        }
    }
}
