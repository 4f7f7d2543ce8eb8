/*
 * Tracing contract: four Trace overloads combine a TraceLevel with an optional uint error code and
 * an optional Exception.
 */
using System;

namespace SafeGuard.OutlookPlugin.Tracing
{
    /// <summary>
    /// The levels are declared from Info to Panic, so their int values run from 0 to 4 in that
    /// order.
    /// </summary>
    internal enum TraceLevel
    {
        Info,
        Minor,
        Major,
        Notice,
        Panic
    }

    delegate ITrace CreateTraceDelegate();

    interface ITrace
    {
        void Trace(TraceLevel level, uint errorCode, string message);
        void Trace(TraceLevel level, string message);
        void Trace(TraceLevel level, string message, Exception exception);
        void Trace(TraceLevel level, uint errorCode, string message, Exception exception);
    }
}
