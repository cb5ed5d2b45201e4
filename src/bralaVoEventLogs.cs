using System;
using System.Collections.Generic;

namespace bralaVo
{
    // the event log: lines logged by the devices and the messages they received
    public class bralaVoEventLogs
    {
        public const int MAX_LINES = 1000;

        private static bralaVoEventLogs _instance = new bralaVoEventLogs();

        public static bralaVoEventLogs instance()
        {
            return _instance;
        }

        private object lockLines = new object();

        public List<string> lines = new List<string>();

        public void add(string text)
        {
            lock (lockLines)
            {
                if (lines.Count >= MAX_LINES)
                    lines.RemoveAt(0);
                lines.Add(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + text);
            }
        }

        public void receiveFromDevice(piDevice pd, piComMessage pcm)
        {
            add(pd.Name + " <- " + pcm.type + " " + pcm.content);
        }
    }
}
