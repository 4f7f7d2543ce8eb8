namespace SGMWCFWebClient.SGNSRV {
    using System.Diagnostics;
    using System.ServiceModel;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class EvteniaSafeGuardSoapClient : System.ServiceModel.ClientBase<EvteniaSafeGuardSoap>, EvteniaSafeGuardSoap {
        
        public EvteniaSafeGuardSoapClient() {
        }
        
        public EvteniaSafeGuardSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public EvteniaSafeGuardSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public EvteniaSafeGuardSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public EvteniaSafeGuardSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CheckConnectionResponse EvteniaSafeGuardSoap.CheckConnection(CheckConnectionRequest request) {
            return base.Channel.CheckConnection(request);
        }

        public string CheckConnection() {
            CheckConnectionRequest inValue = new CheckConnectionRequest();
            inValue.Body = new CheckConnectionRequestBody();
            CheckConnectionResponse retVal = ((EvteniaSafeGuardSoap)(this)).CheckConnection(inValue);
            return retVal.Body.CheckConnectionResult;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ExecCommandResponse EvteniaSafeGuardSoap.ExecCommand(ExecCommandRequest request) {
            return base.Channel.ExecCommand(request);
        }

        public string ExecCommand(string Cmd, string xmlRequest, out uint err) {
            ExecCommandRequest inValue = new ExecCommandRequest();
            inValue.Body = new ExecCommandRequestBody();
            inValue.Body.Cmd = Cmd;
            inValue.Body.xmlRequest = xmlRequest;
            ExecCommandResponse retVal = ((EvteniaSafeGuardSoap)(this)).ExecCommand(inValue);
            err = retVal.Body.err;
            return retVal.Body.ExecCommandResult;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        OpenConnectionResponse EvteniaSafeGuardSoap.OpenConnection(OpenConnectionRequest request) {
            return base.Channel.OpenConnection(request);
        }

        public string OpenConnection(string Cmd, string xmlKey, out uint err) {
            OpenConnectionRequest inValue = new OpenConnectionRequest();
            inValue.Body = new OpenConnectionRequestBody();
            inValue.Body.Cmd = Cmd;
            inValue.Body.xmlKey = xmlKey;
            OpenConnectionResponse retVal = ((EvteniaSafeGuardSoap)(this)).OpenConnection(inValue);
            err = retVal.Body.err;
            return retVal.Body.OpenConnectionResult;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CloseConnectionResponse EvteniaSafeGuardSoap.CloseConnection(CloseConnectionRequest request) {
            return base.Channel.CloseConnection(request);
        }

        public string CloseConnection(string Cmd, out uint err) {
            CloseConnectionRequest inValue = new CloseConnectionRequest();
            inValue.Body = new CloseConnectionRequestBody();
            inValue.Body.Cmd = Cmd;
            CloseConnectionResponse retVal = ((EvteniaSafeGuardSoap)(this)).CloseConnection(inValue);
            err = retVal.Body.err;
            return retVal.Body.CloseConnectionResult;
        }
    }
}
