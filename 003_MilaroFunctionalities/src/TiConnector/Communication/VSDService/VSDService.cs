namespace TiConnector.Communication.Vsds.VSDService
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://ws.gematik.de/conn/vsds/VSDService/WSDL/v5.2", ConfigurationName="TiConnector.Communication.Vsds.VSDService.VSDServicePortType")]
    public interface VSDServicePortType
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://ws.gematik.de/conn/vsds/VSDService/v5.2#ReadVSD", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(TiConnector.Communication.Error), Action="http://ws.gematik.de/conn/vsds/VSDService/v5.2#ReadVSD", Name="Error", Namespace="http://ws.gematik.de/tel/error/v2.0")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<TiConnector.Communication.Vsds.VSDService.ReadVSDResponse1> ReadVSDAsync(TiConnector.Communication.Vsds.VSDService.ReadVSDRequest request);
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    public interface VSDServicePortTypeChannel : TiConnector.Communication.Vsds.VSDService.VSDServicePortType, System.ServiceModel.IClientChannel
    {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/vsds/VSDService/v5.2")]
    public partial class ReadVSD
    {
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string EhcHandle { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string HpcHandle { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public bool PerformOnlineCheck { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public bool ReadOnlineReceipt { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorContext/v2.0", Order=4)]
        public TiConnector.Communication.Conn.EventService.ContextType Context { get; set; }
    }

    /// <summary>
    /// The insurance data blocks are gzip-compressed XML documents.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/vsds/VSDService/v5.2")]
    public partial class ReadVSDResponse
    {
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", Order=0)]
        public byte[] PersoenlicheVersichertendaten { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", Order=1)]
        public byte[] AllgemeineVersicherungsdaten { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", Order=2)]
        public byte[] GeschuetzteVersichertendaten { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", Order=3)]
        public byte[] Pruefungsnachweis { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ReadVSDRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.gematik.de/conn/vsds/VSDService/v5.2", Order=0)]
        public TiConnector.Communication.Vsds.VSDService.ReadVSD ReadVSD;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ReadVSDResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.gematik.de/conn/vsds/VSDService/v5.2", Order=0)]
        public TiConnector.Communication.Vsds.VSDService.ReadVSDResponse ReadVSDResponse;
    }
}
