using System;
using System.CodeDom.Compiler;

namespace TiConnector.Communication.Conn.CertificateService
{
    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://ws.gematik.de/conn/CertificateService/WSDL/v6.0", ConfigurationName="TiConnector.Communication.Conn.CertificateService.CertificateServicePortType")]
    public interface CertificateServicePortType
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://ws.gematik.de/conn/CertificateService/v6.0#CheckCertificateExpiration", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(Error), Action="http://ws.gematik.de/conn/CertificateService/v6.0#CheckCertificateExpiration", Name="Error", Namespace="http://ws.gematik.de/tel/error/v2.0")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<CheckCertificateExpirationResponse1> CheckCertificateExpirationAsync(CheckCertificateExpirationRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://ws.gematik.de/conn/CertificateService/v6.0#ReadCardCertificate", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(Error), Action="http://ws.gematik.de/conn/CertificateService/v6.0#ReadCardCertificate", Name="Error", Namespace="http://ws.gematik.de/tel/error/v2.0")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<ReadCardCertificateResponse1> ReadCardCertificateAsync(ReadCardCertificateRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://ws.gematik.de/conn/CertificateService/v6.0#VerifyCertificate", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(Error), Action="http://ws.gematik.de/conn/CertificateService/v6.0#VerifyCertificate", Name="Error", Namespace="http://ws.gematik.de/tel/error/v2.0")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<VerifyCertificateResponse1> VerifyCertificateAsync(VerifyCertificateRequest request);
    }

    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.gematik.de/conn/CertificateServiceCommon/v2.0")]
    public enum ReadCardCertificateCertRef
    {
        [System.Xml.Serialization.XmlEnumAttribute("C.AUT")]
        CAUT,

        [System.Xml.Serialization.XmlEnumAttribute("C.ENC")]
        CENC,

        [System.Xml.Serialization.XmlEnumAttribute("C.SIG")]
        CSIG,

        [System.Xml.Serialization.XmlEnumAttribute("C.QES")]
        CQES,
    }
}
