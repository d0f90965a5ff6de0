/*
 * Defines the XmlSerializer shapes of the cloud service replies, each matched by its root or
 * element name. Ticket documents come as a single TicketInfo, a list of them or push Ticket
 * entries. Poll replies carry a RepID and messages, and service-locator replies carry a TTL and
 * Service entries that ServiceUrls.LocateUrls reads. Element names here must match the server's
 * XML exactly, spelling included.
 */
using System.Web;
using System.Xml.Serialization;

namespace MilaRo.DeviceDiscovery.Cloud
{
    //This class for Xml serial.
    [XmlRoot("LoginResponse")]
    public class LoginResponse
    {
        private Ticket _ticket;

        [XmlElement("TicketInfo")]
        public Ticket Ticket
        {
            get { return _ticket; }
            set { _ticket = value; }
        }
    }

    [XmlRoot("TicketInfos")]
    public class ST
    {
        private Ticket[] _tickets;

        /// <summary>
        /// With XmlElement on an array the TicketInfo elements sit directly under the root with no
        /// wrapper element; FetchSTByPwd reads only the first one.
        /// </summary>
        [XmlElement("TicketInfo")]
        public Ticket[] Tickets
        {
            get { return _tickets; }
            set { _tickets = value; }
        }

        public ST()
        {
        }
    }

    [XmlRoot("Ticket")]
    public class PT
    {
        private string _sid;
        private string _expired;
        private string _value;
        private string _error;

        [XmlElement("SID")]
        public string Sid
        {
            get { return _sid; }
            set { _sid = value; }
        }

        [XmlElement("Expired")]
        public string Expired
        {
            get { return _expired; }
            set { _expired = value; }
        }

        [XmlElement("Value")]
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        [XmlElement("Error")]
        public string Error
        {
            get { return _error; }
            set { _error = value; }
        }
    }

    [XmlRoot("PushTickets")]
    public class PushTicketArray
    {
        private PT[] _pt;

        [XmlElement("Ticket")]
        public PT[] PushTickets
        {
            get { return _pt; }
            set { _pt = value; }
        }
    }

    [XmlRoot("Message")]
    public class PollResponseMessage
    {
        private string _Realm;
        private string _body;

        /// <summary>
        /// The SID element is deserialized into the property named Realm.
        /// </summary>
        [XmlElement("SID")]
        public string Realm
        {
            get { return _Realm; }
            set { _Realm = value; }
        }

        [XmlElement("Body")]
        public string Body
        {
            get { return _body; }
            set { _body = value; }
        }
    }

    /// <summary>
    /// The root name must stay spelled "PollReponse" to match the replies being parsed.
    /// </summary>
    [XmlRoot("PollReponse")]
    public class PollResponse
    {
        private string _repID;
        private PollResponseMessage[] _messageArray;

        [XmlElement("RepID")]
        public string RepID
        {
            get { return _repID; }
            set { _repID = value; }
        }
        [XmlElement("Message")]
        public PollResponseMessage[] MessageArray
        {
            get { return _messageArray; }
            set { _messageArray = value; }
        }
    }

    [XmlRoot("Service")]
    public class Service
    {
        private string _sid;
        private string[] _address;

        [XmlElement("SID")]
        public string Sid
        {
            get { return _sid; }
            set { _sid = value; }
        }

        /// <summary>
        /// Repeated Address elements fill this array in document order; LocateUrls takes only the
        /// first.
        /// </summary>
        [XmlElement("Address")]
        public string[] Address
        {
            get { return _address; }
            set { _address = value; }
        }
    }

    [XmlRoot("Services")]
    public class Services
    {
        private string _ttl;
        private Service[] _service;

        /// <summary>
        /// TTL is kept as text and converted to seconds with Convert.ToInt32 by LocateUrls.
        /// </summary>
        [XmlElement("TTL")]
        public string Ttl
        {
            get { return _ttl; }
            set { _ttl = value; }
        }

        [XmlElement("Service")]
        public Service[] ServiceAddress
        {
            get { return _service; }
            set { _service = value; }
        }
    }

}
