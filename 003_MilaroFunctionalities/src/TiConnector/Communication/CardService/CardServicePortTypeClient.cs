namespace TiConnector.Communication.CardService {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    public partial class CardServicePortTypeClient : System.ServiceModel.ClientBase<CardServicePortType>, CardServicePortType {
        
        /// <summary>
        /// Implement this partial method to configure the service endpoint.
        /// </summary>
        /// <param name="serviceEndpoint">The endpoint to configure</param>
        /// <param name="clientCredentials">The client credentials</param>
        static partial void ConfigureEndpoint(System.ServiceModel.Description.ServiceEndpoint serviceEndpoint, System.ServiceModel.Description.ClientCredentials clientCredentials);
        
        public CardServicePortTypeClient() : 
                base(CardServicePortTypeClient.GetDefaultBinding(), CardServicePortTypeClient.GetDefaultEndpointAddress()) {
            this.Endpoint.Name = EndpointConfiguration.CardServicePort.ToString();
            ConfigureEndpoint(this.Endpoint, this.ClientCredentials);
        }
        
        public CardServicePortTypeClient(EndpointConfiguration endpointConfiguration) : 
                base(CardServicePortTypeClient.GetBindingForEndpoint(endpointConfiguration), CardServicePortTypeClient.GetEndpointAddress(endpointConfiguration)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
            ConfigureEndpoint(this.Endpoint, this.ClientCredentials);
        }
        
        public CardServicePortTypeClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(CardServicePortTypeClient.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
            ConfigureEndpoint(this.Endpoint, this.ClientCredentials);
        }
        
        public CardServicePortTypeClient(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(CardServicePortTypeClient.GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
            this.Endpoint.Name = endpointConfiguration.ToString();
            ConfigureEndpoint(this.Endpoint, this.ClientCredentials);
        }
        
        public CardServicePortTypeClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<TiConnector.Communication.CardService.VerifyPinResponse> TiConnector.Communication.CardService.CardServicePortType.VerifyPinAsync(TiConnector.Communication.CardService.VerifyPinRequest request) {
            return base.Channel.VerifyPinAsync(request);
        }
        
        public System.Threading.Tasks.Task<TiConnector.Communication.CardService.VerifyPinResponse> VerifyPinAsync(TiConnector.Communication.CardService.VerifyPin VerifyPin) {
            TiConnector.Communication.CardService.VerifyPinRequest inValue = new TiConnector.Communication.CardService.VerifyPinRequest();
            inValue.VerifyPin = VerifyPin;
            return ((TiConnector.Communication.CardService.CardServicePortType)(this)).VerifyPinAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<TiConnector.Communication.CardService.ChangePinResponse> TiConnector.Communication.CardService.CardServicePortType.ChangePinAsync(TiConnector.Communication.CardService.ChangePinRequest request) {
            return base.Channel.ChangePinAsync(request);
        }
        
        public System.Threading.Tasks.Task<TiConnector.Communication.CardService.ChangePinResponse> ChangePinAsync(TiConnector.Communication.CardService.ChangePin ChangePin) {
            TiConnector.Communication.CardService.ChangePinRequest inValue = new TiConnector.Communication.CardService.ChangePinRequest();
            inValue.ChangePin = ChangePin;
            return ((TiConnector.Communication.CardService.CardServicePortType)(this)).ChangePinAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<TiConnector.Communication.CardService.UnblockPinResponse> TiConnector.Communication.CardService.CardServicePortType.UnblockPinAsync(TiConnector.Communication.CardService.UnblockPinRequest request) {
            return base.Channel.UnblockPinAsync(request);
        }
        
        public System.Threading.Tasks.Task<TiConnector.Communication.CardService.UnblockPinResponse> UnblockPinAsync(TiConnector.Communication.CardService.UnblockPin UnblockPin) {
            TiConnector.Communication.CardService.UnblockPinRequest inValue = new TiConnector.Communication.CardService.UnblockPinRequest();
            inValue.UnblockPin = UnblockPin;
            return ((TiConnector.Communication.CardService.CardServicePortType)(this)).UnblockPinAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<TiConnector.Communication.CardService.GetPinStatusResponse1> TiConnector.Communication.CardService.CardServicePortType.GetPinStatusAsync(TiConnector.Communication.CardService.GetPinStatusRequest request) {
            return base.Channel.GetPinStatusAsync(request);
        }
        
        public System.Threading.Tasks.Task<TiConnector.Communication.CardService.GetPinStatusResponse1> GetPinStatusAsync(TiConnector.Communication.CardService.GetPinStatus GetPinStatus) {
            TiConnector.Communication.CardService.GetPinStatusRequest inValue = new TiConnector.Communication.CardService.GetPinStatusRequest();
            inValue.GetPinStatus = GetPinStatus;
            return ((TiConnector.Communication.CardService.CardServicePortType)(this)).GetPinStatusAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<TiConnector.Communication.CardService.AuthorizeSMCResponse1> TiConnector.Communication.CardService.CardServicePortType.AuthorizeSMCAsync(TiConnector.Communication.CardService.AuthorizeSMCRequest request) {
            return base.Channel.AuthorizeSMCAsync(request);
        }
        
        public System.Threading.Tasks.Task<TiConnector.Communication.CardService.AuthorizeSMCResponse1> AuthorizeSMCAsync(TiConnector.Communication.CardService.AuthorizeSmc AuthorizeSmc) {
            TiConnector.Communication.CardService.AuthorizeSMCRequest inValue = new TiConnector.Communication.CardService.AuthorizeSMCRequest();
            inValue.AuthorizeSmc = AuthorizeSmc;
            return ((TiConnector.Communication.CardService.CardServicePortType)(this)).AuthorizeSMCAsync(inValue);
        }
        
        public virtual System.Threading.Tasks.Task OpenAsync() {
            return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndOpen));
        }
        
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.CardServicePort)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
                result.MaxReceivedMessageSize = 2147483647;
                result.AllowCookies = true;
                return result;
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.CardServicePort)) {
                return new System.ServiceModel.EndpointAddress("http://ti-konnektor/cardservice");
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.Channels.Binding GetDefaultBinding() {
            return CardServicePortTypeClient.GetBindingForEndpoint(EndpointConfiguration.CardServicePort);
        }
        
        private static System.ServiceModel.EndpointAddress GetDefaultEndpointAddress() {
            return CardServicePortTypeClient.GetEndpointAddress(EndpointConfiguration.CardServicePort);
        }
        
        public enum EndpointConfiguration {
            
            CardServicePort,
        }
    }
}
