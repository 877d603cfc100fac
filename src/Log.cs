using System;

namespace comm_cls
{
    /// <summary>
    /// The driver's log: one time-stamped line per error, on standard error.
    /// </summary>
    public static class Log
    {
        public static void LogErr(string msg)
        {
            Console.Error.WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} ERR {1}", DateTime.Now, msg));
        }
    }
}
