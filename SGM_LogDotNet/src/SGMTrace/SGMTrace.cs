using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

namespace Raldafen.SafeGuard.SGMTrace
{
    /// <summary>
    /// The maker's tracing class: each call writes one line (time stamp where the mode asks for it,
    /// kind, level, calling function, text) to the trace file named by the environment variable
    /// SGMTRACE_FILE, by default SGMTrace.log in the temporary folder.
    /// </summary>
    public static class SGMTrace
    {
        public const uint SGMTRACEDEBUG = 10;
        public const uint SGMTRACEUI = 30;
        public const uint SGMTRACEERROR = 60;

        public const uint SGMTM_TIMESTAMP = 1;

        private static readonly object fileLock = new object();

        public static string TraceFile
        {
            get
            {
                string file = Environment.GetEnvironmentVariable("SGMTRACE_FILE");
                return string.IsNullOrEmpty(file) ? Path.Combine(Path.GetTempPath(), "SGMTrace.log") : file;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SGMTraceMsg(uint level, uint mode, string text)
        {
            Write("TRACE", level, mode, text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SGMErrorMsg(uint level, uint mode, string text)
        {
            Write("ERROR", level, mode, text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SGMNoticeMsg(uint level, uint mode, string text)
        {
            Write("NOTICE", level, mode, text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Write(string kind, uint level, uint mode, string text)
        {
            // Frame 0 is this method, frame 1 the public entry; LogEntry says where the caller stands.
            var method = new StackFrame(LogEntry.FunctionOffsetInStack).GetMethod();
            string function = method == null ? "?" : method.DeclaringType?.Name + "." + method.Name;
            string stamp = (mode & SGMTM_TIMESTAMP) != 0 ? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff ") : "";
            string line = string.Format("{0}{1} [{2}] {3}: {4}", stamp, kind, level, function, text);
            lock (fileLock)
            {
                try
                {
                    File.AppendAllText(TraceFile, line + Environment.NewLine);
                }
                catch (IOException)
                {
                    // Tracing never fails its caller: a line that can't be written now is dropped.
                }
            }
        }
    }

    public static class LogEntry
    {
        /// <summary>How many stack frames above the tracing code the calling function stands.</summary>
        public static int FunctionOffsetInStack = 2;
    }
}
