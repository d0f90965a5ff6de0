/*
 * Holds one certificate's expiration date together with the card handle, ICCSN, subject common
 * name and serial number that identify it.
 */
using System;

namespace Milaro.Functionalities.Services.TiConnector.Domain
{
    public class CertificateExpiration
    {
        public string CtID { get; set; }
        public string CardHandle { get; set; }
        public string ICCSN { get; set; }
        public string SubjectCommonName { get; set; }
        public string SerialNumber { get; set; }
        public DateTime ExpirationDate { get; set; }

    }
}
