/*
 * Maps a TicketInfo XML element holding Realm, Name, Value, TTL and Error, as returned by the
 * account service.
 */
using System;
using System.Web;
using System.Xml.Serialization;

namespace MilaRo.DeviceDiscovery.Cloud
{
    [XmlRoot("TicketInfo")]
    public class Ticket
    {
        public DateTime BeginTime;
        private string _realm;
        private string _name;
        private string _value;
        private uint _ttl;
        private string _error;

        [XmlElement("Realm")]
        public string Realm
        {
            get { return _realm; }
            set { _realm = value; }
        }

        [XmlElement("Name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [XmlElement("Value")]
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        [XmlElement("TTL")]
        public uint TTL
        {
            get { return _ttl; }
            set { _ttl = value; }
        }

        [XmlElement("Error")]
        public string Error
        {
            get { return _error; }
            set { _error = value; }
        }

        /// <summary>
        /// BeginTime is set on construction, so for a deserialized ticket it records the moment the
        /// XML was read, not a time sent by the server.
        /// </summary>
        public Ticket()
        {
            BeginTime = DateTime.Now;
        }

    }
}
