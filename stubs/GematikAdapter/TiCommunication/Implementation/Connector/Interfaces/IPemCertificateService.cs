// Stand-in for the outside TI adapter library GematikAdapter (not the real library): reads the
// connector's certificates from PEM data and keeps the last ones read.
using System.Security.Cryptography.X509Certificates;

namespace GematikAdapter.TiCommunication.Implementation.Connector.Interfaces;

public interface IPemCertificateService
{
    /// <summary>The certificate of the last read whose public key matches the PEM's private key, with that key.</summary>
    X509Certificate2 ClientCertificate { get; }

    /// <summary>All other certificates of the last read.</summary>
    X509Certificate2Collection ServerCertificates { get; }

    /// <summary>Reads a PEM file; password decrypts an "ENCRYPTED PRIVATE KEY" block.</summary>
    void ReadCertificateFile(string path, string password);

    /// <summary>Reads the base64 of a PEM file's text.</summary>
    void ReadBase64PemCertificate(string base64Pem, string password);

    /// <summary>Writes the base64 of a PEM file's text to a new file and returns that file's path.</summary>
    string WriteCertificateFile(string base64Pem);
}
