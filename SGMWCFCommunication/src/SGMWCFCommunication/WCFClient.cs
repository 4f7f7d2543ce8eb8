/*
 * Wraps a SOAP client for the backend service and maps every outcome to an eSGError code.
 * Configuration stores a binding and an endpoint address; each operation creates a fresh client
 * from them, makes one service call and closes it on success. On any exception the client is
 * aborted and the exception translated by HandleWCFException. Error numbers returned by the
 * service are cast straight to eSGError.
 */
using System;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Raldafen.SafeGuard.Base;
using Raldafen.SafeGuard.SGMTrace;
using SGMWCFWebClient.SGNSRV;

namespace SGMWCFCommunication
{
    public class WCFClient : IWCFClient
    {
        private const ushort TIMEOUT_SECONDS = 60;
        /// <summary>
        /// 64,000,000 bytes, applied as the largest response the binding accepts.
        /// </summary>
        private const int MAX_MESSAGE_SIZE = 64*1000*1000;

        private HttpBindingBase binding;
        private EndpointAddress endpointAddress;
        
        public WCFClient()
        {
            // ORs together every protocol value from Tls upward, leaving out SystemDefault (0) and
            // Ssl3; the result goes into the process-wide ServicePointManager setting, so it
            // affects every connection in the process.
            SecurityProtocolType securityProtocolType = 0;
            foreach (SecurityProtocolType spt in Enum.GetValues(typeof(SecurityProtocolType)))
            {
                if (spt < SecurityProtocolType.Tls)
                {
                    continue;
                }
                securityProtocolType |= spt;
            }
            ServicePointManager.SecurityProtocol = securityProtocolType;
        }

        /// <summary>
        /// Configures with the fixed 60-second timeout.
        /// </summary>
        public WCFClient( string serverUrl, Protocol protocol ) : this()
        {
            (this as IWCFClient).ConfigureServerConnection( serverUrl, protocol, TIMEOUT_SECONDS);
        }

        #region IWCFClient Members

        eSGError IWCFClient.ConfigureServerConnection( string serverName,  Protocol protocol, ushort timeOutSeconds )
        {
            // An unknown protocol throws instead of returning an error code, and any earlier
            // binding stays in place.
            switch (protocol)
            {
            case Protocol.Http:
                binding = new BasicHttpBinding();
                break;
            case Protocol.Https:
                binding = new BasicHttpsBinding();
                break;
            default:
                throw new ArgumentOutOfRangeException("protocol", protocol, null);
            }

            // One value covers open, send, receive and close; as a ushort it can't exceed about 18
            // hours.
            TimeSpan timeOutspan = new TimeSpan( 0,0,timeOutSeconds);

            binding.CloseTimeout = timeOutspan;
            binding.OpenTimeout = timeOutspan;
            binding.ReceiveTimeout = timeOutspan;
            binding.SendTimeout = timeOutspan;

            binding.MaxReceivedMessageSize = MAX_MESSAGE_SIZE;
            endpointAddress = new EndpointAddress(serverName);
            
            // Always OK: nothing is contacted here, so an unreachable server shows only at the
            // first call.
            return eSGError.SG_ERR_OK;
        }

        eSGError IWCFClient.CheckConnection()
        {
            eSGError error;
            var client = CreateClient();

            try
            {
                // No error code comes back from this call, so reaching Close means the connection
                // works.
                client.CheckConnection();
                // Close sits inside try, so a failing Close is also mapped and the client aborted.
                client.Close();
                error = eSGError.SG_ERR_OK;
            }
            catch( Exception e )
            {
                error = HandleWCFException( e, client );
            }
            return error;
        }

        eSGError IWCFClient.ExecCommand(string cmd, string xmlRequest, out string result)
        {
            result = string.Empty;
            eSGError error;
            var client = CreateClient();

            try
            {
                uint err;
                // result keeps the empty string when the call throws.
                result = client.ExecCommand(cmd, xmlRequest, out err);
                error = (eSGError)err;

                client.Close();
            }
            catch (Exception e)
            {
                error = HandleWCFException(e, client);
            }
            return error;
        }


        eSGError IWCFClient.OpenConnection(string sessionId, string sessionKey)
        {
            eSGError error;
            var lanvaniaClient = CreateClient();
           
            try
            {
                uint err;
                lanvaniaClient.OpenConnection(sessionId, sessionKey, out err);
                error = (eSGError)err;
                lanvaniaClient.Close();
            }
            catch (Exception e)
            {
                error = HandleWCFException(e, lanvaniaClient);
            }
            return error;
        }

        eSGError IWCFClient.CloseConnection(string sessionId)
        {
            eSGError error;
            var client = CreateClient();

            try
            {
                uint err;
                client.CloseConnection(sessionId, out err);
                error = (eSGError)err;
                client.Close();
            }
            catch (Exception e)
            {
                error = HandleWCFException(e, client);
            }
            return error;
        }
        #endregion

        #region private members

        private eSGError HandleWCFException(Exception ex, EvteniaSafeGuardSoapClient client)
        {
            client.Abort();
            eSGError error;

            // FaultException derives from CommunicationException, so it must be tested first; both
            // give the same code and differ only in trace text, while TimeoutException gets its
            // own code.
            if( ex is TimeoutException )
            {
                error = eSGError.SG_ERR_LANVANIA_CONNECTION_TIMEOUT;
                SGMTrace.SGMNoticeMsg(SGMTraceGroup.SNR, 0, "A timeout exception occured when connection to the LANVANIA backend: {0}", ex.Message );
            }
            else if( ex is FaultException )
            {
                error = eSGError.SG_ERR_SGNSRV_WEBSRV;
                SGMTrace.SGMNoticeMsg(SGMTraceGroup.SNR, 0, "A web service error occured when connection to the LANVANIA backend: {0}", ex.Message);
            }
            else if( ex is CommunicationException )
            {
                error = eSGError.SG_ERR_SGNSRV_WEBSRV;
                SGMTrace.SGMNoticeMsg(SGMTraceGroup.SNR, 0, "The LANVANIA Backend cannot be reached: {0}", ex.Message);
            }
            else
            {
                // Anything else becomes SG_ERR_GENERAL and is traced as an error in another trace
                // group.
                error = eSGError.SG_ERR_GENERAL;
                SGMTrace.SGMErrorMsg(SGMTraceGroup.WebSrvInterface, 0, "An unexpected Exception occured when contacting the LANVANIA backend: {0}", ex.Message);
            }
            return error;
        }

        private EvteniaSafeGuardSoapClient CreateClient()
        {
            EvteniaSafeGuardSoapClient client;

            // Both are set together by ConfigureServerConnection; before that, the generated
            // client's parameterless constructor takes its settings from the application
            // configuration.
            if( binding != null && endpointAddress != null )
            {
                client = new EvteniaSafeGuardSoapClient( binding, endpointAddress );
            }
            else
            {
                client = new EvteniaSafeGuardSoapClient();
            }
            return client;
        }

        #endregion
    }
}
