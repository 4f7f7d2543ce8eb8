/*
 * Declares a client contract for configuring a server connection, checking it, opening and closing
 * sessions and running commands, each reporting an eSGError status.
 */
using Raldafen.SafeGuard.Base;

namespace SGMWCFCommunication
{
    public enum Protocol
    {
        Http,
        Https
    }

    public interface IWCFClient
    {
        eSGError ConfigureServerConnection(string serverName, Protocol protocol, ushort timeOutSeconds);
        eSGError CheckConnection();

        eSGError OpenConnection(string sessionId, string sessionKey);

        eSGError CloseConnection(string sessionId);

        /// <summary>
        /// The command's output comes back through result, separate from the returned status.
        /// </summary>
        eSGError ExecCommand(string cmd, string xmlRequest, out string result);
    }
}
