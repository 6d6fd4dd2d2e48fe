/*
 * Logs messages prefixed with the milliseconds since the previous Write or SetStartTime, then
 * restarts the clock, so each entry times one step.
 */
using System;

namespace NorroVio
{
    public class Profiler
    {
        private DateTime _tStart = DateTime.MinValue;

        public Profiler()
        {
            SetStartTime();
        }

        public void SetStartTime()
        {
            _tStart = DateTime.Now;
        }

        public void Write(string strData, params object[] args)
        {
            double ms = DateTime.Now.Subtract(_tStart).TotalMilliseconds;
            // For example, 12.5 ms becomes "     12.50", which is followed by "ms - ".
            string strPost = string.Format("{0:n2}", ms).PadLeft(10);
            Log.Write(strPost + "ms - " + strData, args);
            _tStart = DateTime.Now;
        }
    }
}
