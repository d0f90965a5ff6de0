namespace TiConnector.Communication.Conn.EventService
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://ws.gematik.de/conn/EventService/WSDL/v7.2", ConfigurationName="TiConnector.Communication.Conn.EventService.EventServicePortType")]
    public interface EventServicePortType
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://ws.gematik.de/conn/EventService/v7.2#GetCards", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(TiConnector.Communication.Error), Action="http://ws.gematik.de/conn/EventService/v7.2#GetCards", Name="Error", Namespace="http://ws.gematik.de/tel/error/v2.0")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<TiConnector.Communication.Conn.EventService.GetCardsResponse1> GetCardsAsync(TiConnector.Communication.Conn.EventService.GetCardsRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://ws.gematik.de/conn/EventService/v7.2#GetCardTerminals", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(TiConnector.Communication.Error), Action="http://ws.gematik.de/conn/EventService/v7.2#GetCardTerminals", Name="Error", Namespace="http://ws.gematik.de/tel/error/v2.0")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<TiConnector.Communication.Conn.EventService.GetCardTerminalsResponse1> GetCardTerminalsAsync(TiConnector.Communication.Conn.EventService.GetCardTerminalsRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://ws.gematik.de/conn/EventService/v7.2#Subscribe", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(TiConnector.Communication.Error), Action="http://ws.gematik.de/conn/EventService/v7.2#Subscribe", Name="Error", Namespace="http://ws.gematik.de/tel/error/v2.0")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<TiConnector.Communication.Conn.EventService.SubscribeResponse1> SubscribeAsync(TiConnector.Communication.Conn.EventService.SubscribeRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://ws.gematik.de/conn/EventService/v7.2#RenewSubscriptions", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(TiConnector.Communication.Error), Action="http://ws.gematik.de/conn/EventService/v7.2#RenewSubscriptions", Name="Error", Namespace="http://ws.gematik.de/tel/error/v2.0")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<TiConnector.Communication.Conn.EventService.RenewSubscriptionsResponse1> RenewSubscriptionsAsync(TiConnector.Communication.Conn.EventService.RenewSubscriptionsRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://ws.gematik.de/conn/EventService/v7.2#GetSubscription", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(TiConnector.Communication.Error), Action="http://ws.gematik.de/conn/EventService/v7.2#GetSubscription", Name="Error", Namespace="http://ws.gematik.de/tel/error/v2.0")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<TiConnector.Communication.Conn.EventService.GetSubscriptionResponse1> GetSubscriptionAsync(TiConnector.Communication.Conn.EventService.GetSubscriptionRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://ws.gematik.de/conn/EventService/v7.2#Unsubscribe", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(TiConnector.Communication.Error), Action="http://ws.gematik.de/conn/EventService/v7.2#Unsubscribe", Name="Error", Namespace="http://ws.gematik.de/tel/error/v2.0")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<TiConnector.Communication.Conn.EventService.UnsubscribeResponse1> UnsubscribeAsync(TiConnector.Communication.Conn.EventService.UnsubscribeRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://ws.gematik.de/conn/EventService/v7.2#GetResourceInformation", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(TiConnector.Communication.Error), Action="http://ws.gematik.de/conn/EventService/v7.2#GetResourceInformation", Name="Error", Namespace="http://ws.gematik.de/tel/error/v2.0")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<TiConnector.Communication.Conn.EventService.GetResourceInformationResponse1> GetResourceInformationAsync(TiConnector.Communication.Conn.EventService.GetResourceInformationRequest request);
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    public interface EventServicePortTypeChannel : TiConnector.Communication.Conn.EventService.EventServicePortType, System.ServiceModel.IClientChannel
    {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCardsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.gematik.de/conn/EventService/v7.2", Order=0)]
        public TiConnector.Communication.Conn.EventService.GetCards GetCards;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCardsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.gematik.de/conn/EventService/v7.2", Order=0)]
        public TiConnector.Communication.Conn.EventService.GetCardsResponse GetCardsResponse;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCardTerminalsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.gematik.de/conn/EventService/v7.2", Order=0)]
        public TiConnector.Communication.Conn.EventService.GetCardTerminals GetCardTerminals;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCardTerminalsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.gematik.de/conn/EventService/v7.2", Order=0)]
        public TiConnector.Communication.Conn.EventService.GetCardTerminalsResponse GetCardTerminalsResponse;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SubscribeRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.gematik.de/conn/EventService/v7.2", Order=0)]
        public TiConnector.Communication.Conn.EventService.Subscribe Subscribe;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SubscribeResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.gematik.de/conn/EventService/v7.2", Order=0)]
        public TiConnector.Communication.Conn.EventService.SubscribeResponse SubscribeResponse;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RenewSubscriptionsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.gematik.de/conn/EventService/v7.2", Order=0)]
        public TiConnector.Communication.Conn.EventService.RenewSubscriptions RenewSubscriptions;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RenewSubscriptionsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.gematik.de/conn/EventService/v7.2", Order=0)]
        public TiConnector.Communication.Conn.EventService.RenewSubscriptionsResponse RenewSubscriptionsResponse;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetSubscriptionRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.gematik.de/conn/EventService/v7.2", Order=0)]
        public TiConnector.Communication.Conn.EventService.GetSubscription GetSubscription;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetSubscriptionResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.gematik.de/conn/EventService/v7.2", Order=0)]
        public TiConnector.Communication.Conn.EventService.GetSubscriptionResponse GetSubscriptionResponse;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class UnsubscribeRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.gematik.de/conn/EventService/v7.2", Order=0)]
        public TiConnector.Communication.Conn.EventService.Unsubscribe Unsubscribe;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class UnsubscribeResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.gematik.de/conn/EventService/v7.2", Order=0)]
        public TiConnector.Communication.Conn.EventService.UnsubscribeResponse UnsubscribeResponse;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetResourceInformationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.gematik.de/conn/EventService/v7.2", Order=0)]
        public TiConnector.Communication.Conn.EventService.GetResourceInformation GetResourceInformation;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetResourceInformationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.gematik.de/conn/EventService/v7.2", Order=0)]
        public TiConnector.Communication.Conn.EventService.GetResourceInformationResponse GetResourceInformationResponse;
    }

}
