using System.Diagnostics;

namespace Castle.Utilities
{
    /// <summary>
    /// Light debug tracing (e.g. every styler apply).  The calls are compiled only when the symbol
    /// DEBUG_LIGHT is defined, so a normal build does not flood the log.
    /// </summary>
    public static class DebugLight
    {
        [Conditional("DEBUG_LIGHT")]
        public static void log(string message)
        {
            UnityEngine.Debug.Log(message);
        }
    }
}
