namespace TiConnector.Communication.EventService
{
    /// <summary>
    /// Event the connector pushes over CETP to a subscriber.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.9037.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/EventService/v7.2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://ws.gematik.de/conn/EventService/v7.2", IsNullable=false)]
    public partial class Event
    {
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Topic { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Type { get; set; }
    }
}
