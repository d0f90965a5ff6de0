namespace TiConnector.Communication.CardService
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    public interface CardServicePortTypeChannel : TiConnector.Communication.CardService.CardServicePortType, System.ServiceModel.IClientChannel
    {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.gematik.de/conn/CardServiceCommon/v2.0")]
    public enum PinStatusEnum
    {
        VERIFIED,
        TRANSPORT_PIN,
        EMPTY_PIN,
        BLOCKED,
        VERIFIABLE,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.gematik.de/conn/CardServiceCommon/v2.0")]
    public partial class PinResponseType
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0", Order=0)]
        public TiConnector.Communication.Conn.EventService.Status Status { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public TiConnector.Communication.CardService.PinResultEnum PinResult { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger", Order=2)]
        public string LeftTries { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/CardService/v8.1")]
    public partial class VerifyPin
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorContext/v2.0", Order=0)]
        public TiConnector.Communication.Conn.EventService.ContextType Context { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0", Order=1)]
        public string CardHandle { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/CardServiceCommon/v2.0", Order=2)]
        public string PinTyp { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/CardService/v8.1")]
    public partial class ChangePin
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorContext/v2.0", Order=0)]
        public TiConnector.Communication.Conn.EventService.ContextType Context { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0", Order=1)]
        public string CardHandle { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/CardServiceCommon/v2.0", Order=2)]
        public string PinTyp { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/CardService/v8.1")]
    public partial class UnblockPin
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorContext/v2.0", Order=0)]
        public TiConnector.Communication.Conn.EventService.ContextType Context { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0", Order=1)]
        public string CardHandle { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/CardServiceCommon/v2.0", Order=2)]
        public string PinTyp { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public bool SetNewPin { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/CardService/v8.1")]
    public partial class GetPinStatus
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorContext/v2.0", Order=0)]
        public TiConnector.Communication.Conn.EventService.ContextType Context { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0", Order=1)]
        public string CardHandle { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/CardServiceCommon/v2.0", Order=2)]
        public string PinTyp { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/CardService/v8.1")]
    public partial class GetPinStatusResponse
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0", Order=0)]
        public TiConnector.Communication.Conn.EventService.Status Status { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public TiConnector.Communication.CardService.PinStatusEnum PinStatus { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PinStatusSpecified { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger", Order=2)]
        public string LeftTries { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/CardService/v8.1")]
    public partial class AuthorizeSmc
    {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class VerifyPinRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.gematik.de/conn/CardService/v8.1", Order=0)]
        public TiConnector.Communication.CardService.VerifyPin VerifyPin;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class VerifyPinResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="VerifyPinResponse", Namespace="http://ws.gematik.de/conn/CardService/v8.1", Order=0)]
        public TiConnector.Communication.CardService.PinResponseType VerifyPinResponse1;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ChangePinRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.gematik.de/conn/CardService/v8.1", Order=0)]
        public TiConnector.Communication.CardService.ChangePin ChangePin;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ChangePinResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ChangePinResponse", Namespace="http://ws.gematik.de/conn/CardService/v8.1", Order=0)]
        public TiConnector.Communication.CardService.PinResponseType ChangePinResponse1;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class UnblockPinRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.gematik.de/conn/CardService/v8.1", Order=0)]
        public TiConnector.Communication.CardService.UnblockPin UnblockPin;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class UnblockPinResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="UnblockPinResponse", Namespace="http://ws.gematik.de/conn/CardService/v8.1", Order=0)]
        public TiConnector.Communication.CardService.PinResponseType UnblockPinResponse1;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetPinStatusRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.gematik.de/conn/CardService/v8.1", Order=0)]
        public TiConnector.Communication.CardService.GetPinStatus GetPinStatus;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetPinStatusResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.gematik.de/conn/CardService/v8.1", Order=0)]
        public TiConnector.Communication.CardService.GetPinStatusResponse GetPinStatusResponse;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class AuthorizeSMCRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AuthorizeSMC", Namespace="http://ws.gematik.de/conn/CardService/v8.1", Order=0)]
        public TiConnector.Communication.CardService.AuthorizeSmc AuthorizeSmc;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class AuthorizeSMCResponse1
    {
    }
}
