namespace TiConnector.Communication.Conn.EventService.ConnectorServices
{
    /// <summary>
    /// Service directory (connector.sds): product information and the endpoints of each service version.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.9037.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/ServiceDirectory/v3.1")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://ws.gematik.de/conn/ServiceDirectory/v3.1", IsNullable=false)]
    public partial class ConnectorServices
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/int/version/ProductInformation/v1.1", Order=0)]
        public TiConnector.Communication.Conn.EventService.ProductInformation ProductInformation { get; set; }

        [System.Xml.Serialization.XmlArrayAttribute(Order=1)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Service", IsNullable=false)]
        public ServiceType[] ServiceInformation { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.9037.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.gematik.de/conn/ServiceDirectory/v3.1")]
    public partial class ServiceType
    {
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://ws.gematik.de/conn/ServiceInformation/v2.0", Order=0)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Version", IsNullable=false)]
        public VersionType[] Versions { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.9037.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.gematik.de/conn/ServiceInformation/v2.0")]
    public partial class VersionType
    {
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public EndpointType EndpointTLS { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.9037.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.gematik.de/conn/ServiceInformation/v2.0")]
    public partial class EndpointType
    {
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="anyURI")]
        public string Location { get; set; }
    }
}

namespace TiConnector.Communication.Conn.EventService
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/int/version/ProductInformation/v1.1")]
    public partial class ProductInformation
    {
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public TiConnector.Communication.Conn.EventService.ProductIdentification ProductIdentification { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public TiConnector.Communication.Conn.EventService.ProductMiscellaneous ProductMiscellaneous { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.gematik.de/int/version/ProductInformation/v1.1")]
    public partial class ProductIdentification
    {
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public TiConnector.Communication.Conn.EventService.ProductVersion ProductVersion { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.gematik.de/int/version/ProductInformation/v1.1")]
    public partial class ProductVersion
    {
        /// <summary>
        /// Either a <see cref="ProductVersionLocal"/> or a central version string.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Central", typeof(string), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Local", typeof(TiConnector.Communication.Conn.EventService.ProductVersionLocal), Order=0)]
        public object Item { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.gematik.de/int/version/ProductInformation/v1.1")]
    public partial class ProductVersionLocal
    {
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string HWVersion { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string FWVersion { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.gematik.de/int/version/ProductInformation/v1.1")]
    public partial class ProductMiscellaneous
    {
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string ProductVendorName { get; set; }
    }
}
