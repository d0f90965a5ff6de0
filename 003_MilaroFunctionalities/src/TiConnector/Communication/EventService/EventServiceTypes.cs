namespace TiConnector.Communication.Conn.EventService
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.gematik.de/conn/ConnectorContext/v2.0")]
    public partial class ContextType
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0", Order=0)]
        public string MandantId { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0", Order=1)]
        public string ClientSystemId { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0", Order=2)]
        public string WorkplaceId { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0", Order=3)]
        public string UserId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
    public partial class Status
    {
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public TiConnector.Communication.Conn.EventService.ResultEnum Result { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/tel/error/v2.0", Order=1)]
        public TiConnector.Communication.Error Error { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
    public enum ResultEnum
    {
        OK,
        Warning,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.gematik.de/conn/CardServiceCommon/v2.0")]
    public partial class CardInfoType
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0", Order=0)]
        public string CardHandle { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public TiConnector.Communication.Conn.EventService.CardTypeType CardType { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string Iccsn { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/CardTerminalInfo/v8.0", Order=3)]
        public string CtId { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger", Order=4)]
        public string SlotId { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string CardHolderName { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string Kvnr { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(DataType="date", Order=7)]
        public System.DateTime CertificateExpirationDate { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CertificateExpirationDateSpecified { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.gematik.de/conn/CardTerminalInfo/v8.0")]
    public partial class CardTerminalInfoType
    {
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string CtId { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Name { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger", Order=2)]
        public string Slots { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public bool Connected { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.gematik.de/conn/EventService/v7.2")]
    public partial class SubscriptionType
    {
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string SubscriptionID { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public System.DateTime TerminationTime { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TerminationTimeSpecified { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI", Order=2)]
        public string EventTo { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string Topic { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string Filter { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.gematik.de/conn/EventService/v7.2", IncludeInSchema=false)]
    public enum ItemChoiceType
    {
        EventTo,
        SubscriptionID,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/EventService/v7.2")]
    public partial class GetCards
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorContext/v2.0", Order=0)]
        public TiConnector.Communication.Conn.EventService.ContextType Context { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/CardServiceCommon/v2.0", Order=1)]
        public TiConnector.Communication.Conn.EventService.CardTypeType CardType { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CardTypeSpecified { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/EventService/v7.2")]
    public partial class GetCardsResponse
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0", Order=0)]
        public TiConnector.Communication.Conn.EventService.Status Status { get; set; }

        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://ws.gematik.de/conn/CardService/v8.1", Order=1)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Card", IsNullable=false)]
        public TiConnector.Communication.Conn.EventService.CardInfoType[] Cards { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/EventService/v7.2")]
    public partial class GetCardTerminals
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorContext/v2.0", Order=0)]
        public TiConnector.Communication.Conn.EventService.ContextType Context { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/EventService/v7.2")]
    public partial class GetCardTerminalsResponse
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0", Order=0)]
        public TiConnector.Communication.Conn.EventService.Status Status { get; set; }

        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://ws.gematik.de/conn/CardTerminalInfo/v8.0", Order=1)]
        [System.Xml.Serialization.XmlArrayItemAttribute("CardTerminal", IsNullable=false)]
        public TiConnector.Communication.Conn.EventService.CardTerminalInfoType[] CardTerminals { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/EventService/v7.2")]
    public partial class Subscribe
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorContext/v2.0", Order=0)]
        public TiConnector.Communication.Conn.EventService.ContextType Context { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public TiConnector.Communication.Conn.EventService.SubscriptionType Subscription { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/EventService/v7.2")]
    public partial class SubscribeResponse
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0", Order=0)]
        public TiConnector.Communication.Conn.EventService.Status Status { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string SubscriptionID { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/EventService/v7.2")]
    public partial class RenewSubscriptions
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorContext/v2.0", Order=0)]
        public TiConnector.Communication.Conn.EventService.ContextType Context { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("SubscriptionID", Order=1)]
        public string[] SubscriptionID { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/EventService/v7.2")]
    public partial class RenewSubscriptionsResponse
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0", Order=0)]
        public TiConnector.Communication.Conn.EventService.Status Status { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/EventService/v7.2")]
    public partial class GetSubscription
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorContext/v2.0", Order=0)]
        public TiConnector.Communication.Conn.EventService.ContextType Context { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/EventService/v7.2")]
    public partial class GetSubscriptionResponse
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0", Order=0)]
        public TiConnector.Communication.Conn.EventService.Status Status { get; set; }

        [System.Xml.Serialization.XmlArrayAttribute(Order=1)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Subscription", IsNullable=false)]
        public TiConnector.Communication.Conn.EventService.SubscriptionType[] Subscriptions { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/EventService/v7.2")]
    public partial class Unsubscribe
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorContext/v2.0", Order=0)]
        public TiConnector.Communication.Conn.EventService.ContextType Context { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("EventTo", typeof(string), DataType="anyURI", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("SubscriptionID", typeof(string), Order=1)]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemElementName")]
        public string Item { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public TiConnector.Communication.Conn.EventService.ItemChoiceType ItemElementName { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/EventService/v7.2")]
    public partial class UnsubscribeResponse
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0", Order=0)]
        public TiConnector.Communication.Conn.EventService.Status Status { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/EventService/v7.2")]
    public partial class GetResourceInformation
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorContext/v2.0", Order=0)]
        public TiConnector.Communication.Conn.EventService.ContextType Context { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/EventService/v7.2")]
    public partial class GetResourceInformationResponse
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0", Order=0)]
        public TiConnector.Communication.Conn.EventService.Status Status { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0", Order=1)]
        public TiConnector.Communication.Connector Connector { get; set; }
    }
}
