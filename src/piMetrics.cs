using System;
using System.Collections.Generic;

namespace bralaVo
{
    /// <summary>
    /// Named measurements, each taken at most once per period.
    /// </summary>
    public class piMetrics
    {
        public const string _MT_QUEUE_DEPTH = "queueDepth";
        public int periodMs = 60000;
        public Dictionary<string, string[]> values = new Dictionary<string, string[]>();
        Dictionary<string, DateTime> updated = new Dictionary<string, DateTime>();

        /// <summary>
        /// True when the metric has not been updated within the period.
        /// </summary>
        public bool isNeeded(string name)
        {
            DateTime last;
            return !updated.TryGetValue(name, out last) || Utilities.getElapsedMilliseconds(last, DateTime.Now) >= periodMs;
        }
        public void update(string name, params string[] v)
        {
            values[name] = v;
            updated[name] = DateTime.Now;
        }
    }
}
