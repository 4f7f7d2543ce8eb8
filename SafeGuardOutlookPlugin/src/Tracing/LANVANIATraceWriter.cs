/*
 * Adapts the add-in's TraceLevel tracing to SGMTrace. Every overload ends in the four-argument
 * Trace, which maps the level to a numeric level and one of three modes and calls SGMTraceMsg,
 * SGMErrorMsg or SGMNoticeMsg. The overloads that take an exception append its text to the
 * message.
 */
using System;

using Raldafen.SafeGuard.SGMTrace;


namespace SafeGuard.OutlookPlugin.Tracing
{
  class LANVANIATraceWriter : ITrace
  {
    private const uint LvlTraceMain = 20;
    private const uint LvlNotice = 40;
    private const uint LvlErrorMinor = 60;
    private const uint LvlErrorMajor = 70;
    private const uint LvlErrorCritical = 90;

    private const uint ModeTrace = 1;
    private const uint ModeError = 2;
    private const uint ModeNotice = 3;

    private const uint ErrorUnknown = 0;

    public LANVANIATraceWriter()
    {
      // LogEntry.FunctionOffsetInStack is static, so this value of 3 is shared by all writers
      // between calls.
      LogEntry.FunctionOffsetInStack = 3;
    }

    public void Trace(TraceLevel level, string message)
    {
      // Raised to 4 only while forwarding, since this overload adds one call frame between the
      // caller and the four-argument Trace; that call catches all exceptions, so the reset to 3
      // always runs.
      LogEntry.FunctionOffsetInStack = 4;
      Trace(level, 0, message);
      LogEntry.FunctionOffsetInStack = 3;
    }

    public void Trace(TraceLevel level, string message, Exception exception)
    {
      // Appends the exception's string form after "\nException: "; a null exception leaves nothing
      // after the colon.
      message = string.Format("{0}\nException: {1}", message, exception);

      LogEntry.FunctionOffsetInStack = 4;
      Trace(level, 0, message);
      LogEntry.FunctionOffsetInStack = 3;
    }

    public void Trace(TraceLevel level, uint errorCode, string message, Exception exception)
    {
      message = string.Format("{0}\nException: {1}", message, exception);

      LogEntry.FunctionOffsetInStack = 4;
      Trace(level, errorCode, message);
      LogEntry.FunctionOffsetInStack = 3;
    }

    public void Trace(TraceLevel level, uint errorCode, string message)
    {
      // Every exception is swallowed, so tracing never fails its caller.
      try
      {
        uint sgmLevel;
        uint sgmMode;
        // Info maps to trace mode at 20, Notice to notice mode at 40, and Minor, Major and Panic
        // to error mode at 60, 70 and 90.
        switch (level)
        {
          case TraceLevel.Info:
            sgmLevel = LvlTraceMain;
            sgmMode = ModeTrace;
            break;

          case TraceLevel.Minor:
            sgmLevel = LvlErrorMinor;
            sgmMode = ModeError;
            break;

          case TraceLevel.Major:
            sgmLevel = LvlErrorMajor;
            sgmMode = ModeError;
            break;

          case TraceLevel.Notice:
            sgmLevel = LvlNotice;
            sgmMode = ModeNotice;
            break;

          case TraceLevel.Panic:
            sgmLevel = LvlErrorCritical;
            sgmMode = ModeError;
            break;

          // An unrecognised level still writes a minor error, but with a fixed message and error
          // code 0 in place of the caller's.
          default:
            message = "skipping unknown trace level";
            sgmMode = ModeError;
            errorCode = ErrorUnknown;
            sgmLevel = LvlErrorMinor;
            break;
        }

        switch (sgmMode)
        {
          case ModeTrace:
            SGMTrace.SGMTraceMsg(sgmLevel, errorCode, message);
            break;

          case ModeError:
            SGMTrace.SGMErrorMsg(sgmLevel, errorCode, message);
            break;

          case ModeNotice:
            SGMTrace.SGMNoticeMsg(sgmLevel, errorCode, message);
            break;

          default:
            SGMTrace.SGMErrorMsg(LvlErrorMinor, sgmMode, "unknown mode");
            break;
        }
      }
// ReSharper disable once EmptyGeneralCatchClause
      catch (Exception)
      {
      }
    }
  }
}
