namespace SGMWCFWebClient.SGNSRV {
    using System.ServiceModel;
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Name="Evtenia SafeGuardSoap", ConfigurationName="SGNSRV.EvteniaSafeGuardSoap")]
    public interface EvteniaSafeGuardSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/CheckConnection", ReplyAction="*")]
        CheckConnectionResponse CheckConnection(CheckConnectionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ExecCommand", ReplyAction="*")]
        ExecCommandResponse ExecCommand(ExecCommandRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/OpenConnection", ReplyAction="*")]
        OpenConnectionResponse OpenConnection(OpenConnectionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/CloseConnection", ReplyAction="*")]
        CloseConnectionResponse CloseConnection(CloseConnectionRequest request);
    }
}
