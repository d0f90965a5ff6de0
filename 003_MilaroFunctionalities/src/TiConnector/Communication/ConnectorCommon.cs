namespace TiConnector.Communication
{
    /// <summary>
    /// gematik error structure, carried in a status and as the SOAP fault detail.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/tel/error/v2.0")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://ws.gematik.de/tel/error/v2.0", IsNullable=false)]
    public partial class Error
    {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.9037.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
    public partial class Connector
    {
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public ConnectorVPNTIStatus VPNTIStatus { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public OperatingState OperatingState { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.9037.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
    public partial class ConnectorVPNTIStatus
    {
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public ConnectorVPNTIStatusConnectionStatus ConnectionStatus { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.9037.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
    public partial class OperatingState
    {
        [System.Xml.Serialization.XmlElementAttribute("ErrorState", Order=0)]
        public ErrorState[] ErrorState { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.9037.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
    public partial class ErrorState
    {
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string ErrorCondition { get; set; }
    }
}
