using System;
using System.CodeDom.Compiler;

namespace TiConnector.Communication.CardService
{
    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://ws.gematik.de/conn/CardService/WSDL/v8.1", ConfigurationName="TiConnector.Communication.CardService.CardServicePortType")]
    public interface CardServicePortType
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://ws.gematik.de/conn/CardService/v8.1#VerifyPin", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(Error), Action="http://ws.gematik.de/conn/CardService/v8.1#VerifyPin", Name="Error", Namespace="http://ws.gematik.de/tel/error/v2.0")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<VerifyPinResponse> VerifyPinAsync(VerifyPinRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://ws.gematik.de/conn/CardService/v8.1#ChangePin", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(Error), Action="http://ws.gematik.de/conn/CardService/v8.1#ChangePin", Name="Error", Namespace="http://ws.gematik.de/tel/error/v2.0")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<ChangePinResponse> ChangePinAsync(ChangePinRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://ws.gematik.de/conn/CardService/v8.1#UnblockPin", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(Error), Action="http://ws.gematik.de/conn/CardService/v8.1#UnblockPin", Name="Error", Namespace="http://ws.gematik.de/tel/error/v2.0")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<UnblockPinResponse> UnblockPinAsync(UnblockPinRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://ws.gematik.de/conn/CardService/v8.1#GetPinStatus", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(Error), Action="http://ws.gematik.de/conn/CardService/v8.1#GetPinStatus", Name="Error", Namespace="http://ws.gematik.de/tel/error/v2.0")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<GetPinStatusResponse1> GetPinStatusAsync(GetPinStatusRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://ws.gematik.de/conn/CardService/v8.1#AuthorizeSMC", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(Error), Action="http://ws.gematik.de/conn/CardService/v8.1#AuthorizeSMC", Name="Error", Namespace="http://ws.gematik.de/tel/error/v2.0")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<AuthorizeSMCResponse1> AuthorizeSMCAsync(AuthorizeSMCRequest request);
    }

    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.gematik.de/conn/CardServiceCommon/v2.0")]
    public enum PinResultEnum
    {
        ERROR,
        OK,
        REJECTED,
        WASBLOCKED,
        NOWBLOCKED,
        TRANSPORT_PIN,
    }
}
