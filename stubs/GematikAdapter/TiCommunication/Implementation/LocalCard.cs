// Stand-in for the outside TI adapter library GematikAdapter (not the real library): the card the
// adapter signs and decrypts with - an RSA key made at start and a self-signed certificate for it.
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;

namespace GematikAdapter.TiCommunication.Implementation;

internal sealed class LocalCard
{
    private readonly RSA _key = RSA.Create(2048);
    private readonly X509Certificate2 _certificate;

    public LocalCard()
    {
        var request = new CertificateRequest("CN=GematikAdapter stand-in card", _key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        request.CertificateExtensions.Add(new X509KeyUsageExtension(
            X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.NonRepudiation | X509KeyUsageFlags.KeyEncipherment, true));
        _certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
    }

    /// <summary>A CMS signed-data message enclosing the document and the card's certificate.</summary>
    public byte[] Sign(byte[] document)
    {
        var signedCms = new SignedCms(new ContentInfo(document), detached: false);
        signedCms.ComputeSignature(new CmsSigner(SubjectIdentifierType.IssuerAndSerialNumber, _certificate, _key)
        {
            IncludeOption = X509IncludeOption.EndCertOnly
        });
        return signedCms.Encode();
    }

    /// <summary>Opens a CMS enveloped-data message encrypted for the card's certificate.</summary>
    public byte[] Decrypt(byte[] envelopedMessage)
    {
        var envelopedCms = new EnvelopedCms();
        envelopedCms.Decode(envelopedMessage);
        envelopedCms.Decrypt(envelopedCms.RecipientInfos[0], _key);
        return envelopedCms.ContentInfo.Content;
    }
}
