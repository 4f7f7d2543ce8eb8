/*
 * Stands in for tracing by writing the level and message to the console when silent is false.
 * Every overload funnels into the level, code and message form, which does not print the code.
 * Exceptions are appended to the message text.
 */
using SafeGuard.OutlookPlugin.Tracing;
using System;

namespace SafeGuard.OutlookPlugin.Development
{
    class DummyTrace : ITrace
    {
        private const bool SilentDefault = true;
        private readonly bool silent;

        public DummyTrace(bool silent = SilentDefault)
        {
            this.silent = silent;
        }

        public void Trace(TraceLevel level, uint errorCode, string message)
        {
            if (!silent)
            {
                Console.WriteLine("[{0}] {1}", level, message);
            }
        }

        public void Trace(TraceLevel level, string message)
        {
            Trace(level, 0, message);
        }

        public void Trace(TraceLevel level, string message, Exception exception)
        {
            message = $"{message}\nException: {exception}";
            Trace(level, message);
        }

        public void Trace(TraceLevel level, uint errorCode, string message, Exception exception)
        {
            // The error code is dropped here, and the exception overload passes 0 on to the
            // message-only form.
            Trace(level, message, exception);
        }
    }
}
