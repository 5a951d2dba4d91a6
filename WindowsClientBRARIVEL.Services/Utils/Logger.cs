using System;
using System.Diagnostics;

namespace WindowsClientBRARIVEL.Services.Utils
{
    /// <summary>
    /// Writes failures to the trace log.
    /// </summary>
    public static class Logger
    {
        public static void LogException(Exception e)
        {
            Trace.TraceError(e.ToString());
        }
    }
}
