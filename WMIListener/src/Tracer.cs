namespace WMIListener
{
    using System;
    using Raldafen.SafeGuard.SGMTrace;

    // Scoped tracer of the service: each trace line goes through SGMTrace (part 001),
    // so it lands in the same trace file as the other parts' traces.
    public class Tracer : IDisposable
    {
        private string m_File;

        public Tracer(string file, int line)
        {
            m_File = file;
        }

        public void trace(string func, string msg, int line)
        {
            SGMTrace.SGMTraceMsg(SGMTrace.SGMTRACEDEBUG, SGMTrace.SGMTM_TIMESTAMP, string.Format("{0}({1}) {2}: {3}", m_File, line, func, msg));
        }

        public void Dispose()
        {
            // Nothing is held open: SGMTrace writes each line as it comes.
        }
    }
}
