/*
 * Wraps a native logging library through P/Invoke, with one native handle per instance. OpenLog
 * fills that handle, and LogMessage refuses to log until it is non-zero. On first success
 * LogMessage caches the logging user's SID, wraps its arguments in an XML string and hands
 * everything to the native writer. CloseLog or Dispose releases the handle, while the initialize,
 * uninitialize and service-status calls pass straight through to native functions.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Raldafen.SafeGuard.SGM_LogDotNet
{
    public class SGM_LogDotNet : IDisposable
    {

        public enum eLOGON_USER_TYPE
        {
            LOG_LOGON_USER = 0,
            LOG_PROCESS_USER = 1,
        };

        /// <summary>
        /// The handle is written back through the ref parameter; OpenLog always passes 0 as the
        /// user type.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("SGM_LogStatn.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        static extern uint fOpenLog(ref IntPtr pHandle, uint uiTypeOfUser);

        [System.Runtime.InteropServices.DllImport("SGM_LogStatn.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        static extern uint fCloseLog(ref IntPtr pHandle);

        [System.Runtime.InteropServices.DllImport("SGM_LogStatn.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        static extern uint LogInitialize();

        [System.Runtime.InteropServices.DllImport("SGM_LogStatn.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        static extern uint LogUnInitialize();

        [System.Runtime.InteropServices.DllImport("SGM_LogStatn.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        static extern uint GetLogServiceStatusEx(ref System.IntPtr pdwStartStatus, ref System.IntPtr pdwStartType);

        [System.Runtime.InteropServices.DllImport("SGM_LogStatn.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        static extern uint LogMessageXML(System.IntPtr pHandle, [System.Runtime.InteropServices.In] System.UInt32 dwEventID, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)] string strSID, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)] string AppID, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)] string strArgList);

        [System.Runtime.InteropServices.DllImport("SGM_LogStatn.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        static extern uint GetLoggingUser(System.IntPtr pHandle, System.Byte[] strUser, int size);

        /// <summary>
        /// Zero means no open log: LogMessage returns early on zero and Dispose only closes a
        /// non-zero handle.
        /// </summary>
        private System.IntPtr pHandle = System.IntPtr.Zero;
        /// <summary>
        /// An empty value means the SID has not been fetched yet, so the lookup runs again on each
        /// LogMessage call until one succeeds.
        /// </summary>
        private string m_strUserSID = string.Empty;

        public SGM_LogDotNet()
        {
        }

        public SGM_LogDotNet(eLOGON_USER_TYPE typeOfUser)
        {
        }

        public void Dispose()
        {
            // Guarding on the handle keeps a never-opened logger from calling the native close.
            if (pHandle != IntPtr.Zero)
                CloseLog();
        }

        public uint LogMessage(uint uiEventID, string strAppID, params object[] strList)
        {
            uint lResult = 0;

            // The handle check comes before argument validation, so a logger that is not open
            // returns this status code rather than throwing on a bad event ID or app ID.
            if (pHandle == IntPtr.Zero)
            {
                return 30081;
            }
            else if (uiEventID == 0)
            {
                throw new Exception("uIEventID is invalid");
            }
            else if (strAppID == null || strAppID == "")
            {
                throw new Exception("strAppID is invalid");
            }

            if (m_strUserSID == string.Empty)
            {
                // 260 characters at 2 bytes each gives a 520-byte buffer, later decoded as UTF-16.
                int size = 260 * sizeof(char);
                byte[] baOutput = new byte[size];

                lResult = GetLoggingUser(pHandle, baOutput, size);
                if (lResult == 0)
                {
                    m_strUserSID = new UnicodeEncoding().GetString(baOutput);
                    // Removes NUL characters, such as the zero-filled tail of the buffer after the
                    // returned text.
                    m_strUserSID = System.Text.RegularExpressions.Regex.Replace(m_strUserSID, @"\0", "");
                }
            }

            // lResult is non-zero only when the lookup ran and failed; the native error code is
            // then returned and nothing is logged.
            if (lResult != 0)
                return lResult;

            string APPInfo = "";
            APPInfo = APPInfo.Insert(APPInfo.Length, "<DataRoot>");

            // For example, arguments ("a", null, 5) give
            // <DataRoot><ARG>a</ARG><ARG></ARG><ARG>5</ARG></DataRoot>.
            for (int i = 0; i < strList.Length; i++)
            {
                object nextTag = strList[i];
                if (nextTag == null)
                    nextTag = String.Empty;
                APPInfo = APPInfo.Insert(APPInfo.Length, "<ARG>");
                APPInfo = APPInfo.Insert(APPInfo.Length, nextTag.ToString());
                APPInfo = APPInfo.Insert(APPInfo.Length, "</ARG>");
            }

            APPInfo = APPInfo.Insert(APPInfo.Length, "</DataRoot>");

            return LogMessageXML(pHandle, uiEventID, m_strUserSID, strAppID, APPInfo);
        }

        public uint OpenLog()
        {
            return fOpenLog(ref pHandle, 0);
        }

        public uint CloseLog()
        {
            // Passes the field itself by ref, since the private overload's parameter shadows the
            // field name, so the native close acts on this instance's handle.
            return CloseLog(ref pHandle);
        }

        private uint CloseLog(ref IntPtr pHandle)
        {
            return fCloseLog(ref pHandle);
        }

        public uint InitializeLog()
        {
            return LogInitialize();
        }

        public uint UnInitializeLog()
        {
            // The native result is discarded and 0 is always returned.
            LogUnInitialize();
            return 0;
        }

        public uint GetLogServiceStatus(ref IntPtr pdwStartStatus, ref IntPtr pdwStartType)
        {
            return GetLogServiceStatusEx(ref pdwStartStatus, ref pdwStartType);
        }
    }
}
