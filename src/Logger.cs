using System;
using System.Collections.Generic;
using System.IO;

namespace bralaVo
{
    /// <summary>
    /// Writes a source's log lines to the console and/or a file; the switches say which kinds of
    /// line are written and where.
    /// </summary>
    public class Logger
    {
        public const int __ERROR = 1;
        public const int __WARNING = 2;
        public const int __DEBUG = 4;
        public const int __TRACE = 8;
        public const int __CONSOLE = 16;
        public const int __FILE = 32;

        public static Logger ALL = new Logger();
        public static string PATH_LOG = piFiles.PATH_DATA + "gateway.log";

        public int switches = __ERROR | __CONSOLE;
        string name = "";
        DateTime traceStart = DateTime.Now;
        List<DateTime> calls = new List<DateTime>();

        public void init(string name)
        {
            this.name = name;
        }
        public void switchOn(int sw)
        {
            switches |= sw;
        }
        bool isOn(int sw)
        {
            return (switches & sw) == sw;
        }
        bool write(int kind, string text)
        {
            if (!isOn(kind))
                return false;
            string line = name + ": " + text;
            if (isOn(__CONSOLE))
                bralaVo.Debug(line);
            if (isOn(__FILE))
                File.AppendAllText(PATH_LOG, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + line + Environment.NewLine);
            return true;
        }
        /// <returns>true when the line was written</returns>
        public bool addDebug(string text)
        {
            return write(__DEBUG, text);
        }
        public bool addError(string text)
        {
            return write(__ERROR, "ERROR: " + text);
        }
        public void addTraceStart(string text = "")
        {
            traceStart = DateTime.Now;
            write(__TRACE, "start " + text);
        }
        public void addTraceEnd(bool close = true)
        {
            addTraceEnd("", "", close);
        }
        /// <summary>
        /// A trace line with the time since addTraceStart; close=false marks a point inside the trace.
        /// </summary>
        public void addTraceEnd(string text, string detail, bool close)
        {
            write(__TRACE, (close ? "end " : "") + text + " " + detail + " (" + Utilities.getElapsedMilliseconds(traceStart, DateTime.Now) + " ms)");
        }
        /// <summary>
        /// How many times this was called within the last ms milliseconds, this call included.
        /// </summary>
        public int frequency(int ms)
        {
            lock (calls)
            {
                DateTime now = DateTime.Now;
                calls.Add(now);
                calls.RemoveAll(t => Utilities.getElapsedMilliseconds(t, now) > ms);
                return calls.Count;
            }
        }
    }
}
