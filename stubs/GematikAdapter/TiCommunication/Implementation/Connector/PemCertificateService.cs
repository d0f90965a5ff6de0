// Stand-in for the outside TI adapter library GematikAdapter (not the real library): PEM reading
// with the X509Certificate2 APIs.
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using GematikAdapter.TiCommunication.Implementation.Connector.Interfaces;

namespace GematikAdapter.TiCommunication.Implementation.Connector;

public class PemCertificateService : IPemCertificateService
{
    public X509Certificate2 ClientCertificate { get; private set; }

    public X509Certificate2Collection ServerCertificates { get; private set; } = new();

    public void ReadCertificateFile(string path, string password)
    {
        (ClientCertificate, ServerCertificates) = Parse(File.ReadAllText(path), password);
    }

    public void ReadBase64PemCertificate(string base64Pem, string password)
    {
        (ClientCertificate, ServerCertificates) = Parse(Encoding.UTF8.GetString(Convert.FromBase64String(base64Pem)), password);
    }

    public string WriteCertificateFile(string base64Pem)
    {
        var folder = Path.Combine(Path.GetTempPath(), "GematikAdapter");
        Directory.CreateDirectory(folder);
        var fileName = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".pem");
        File.WriteAllBytes(fileName, Convert.FromBase64String(base64Pem));
        return fileName;
    }

    /// <summary>
    /// The first certificate that the PEM's private key fits becomes the client certificate (with the
    /// key); the others are the server certificates. Throws CryptographicException when no
    /// certificate fits the key (or there is no key, or the password is wrong).
    /// </summary>
    internal static (X509Certificate2 Client, X509Certificate2Collection Servers) Parse(string pem, string password)
    {
        var certificates = new X509Certificate2Collection();
        certificates.ImportFromPem(pem);
        var encrypted = pem.Contains("-----BEGIN ENCRYPTED PRIVATE KEY-----");

        X509Certificate2 client = null;
        var servers = new X509Certificate2Collection();
        Exception keyError = null;
        foreach (var certificate in certificates)
        {
            if (client == null)
            {
                try
                {
                    var certificatePem = certificate.ExportCertificatePem();
                    client = encrypted
                        ? X509Certificate2.CreateFromEncryptedPem(certificatePem, pem, password ?? "")
                        : X509Certificate2.CreateFromPem(certificatePem, pem);
                    continue;
                }
                catch (Exception e) when (e is ArgumentException or CryptographicException)
                {
                    keyError = e;
                }
            }

            servers.Add(certificate);
        }

        if (client == null)
        {
            throw new CryptographicException("No certificate in the PEM data fits its private key: " + keyError?.Message, keyError);
        }

        return (client, servers);
    }
}
