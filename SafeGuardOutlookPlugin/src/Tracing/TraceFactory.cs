/*
 * Returns a new trace writer on each call: the CreateTrace delegate's result when it is set,
 * otherwise an LANVANIATraceWriter, and a DummyTrace if either throws.
 */
using System;
using System.ComponentModel;

using SafeGuard.OutlookPlugin.Development;


namespace SafeGuard.OutlookPlugin.Tracing
{
  class TraceFactory
  {
    [EditorBrowsable (EditorBrowsableState.Never)]
    public static CreateTraceDelegate CreateTrace { private get; set; }

    public static ITrace GetTrace()
    {
      try
      {
        if (CreateTrace == null)
          return new LANVANIATraceWriter();

        return CreateTrace.Invoke();
      }
      catch (Exception)
      {
        return new DummyTrace(true);
      }
    }
  }
}
