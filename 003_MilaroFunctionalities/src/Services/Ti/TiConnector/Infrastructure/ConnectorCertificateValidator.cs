using System.IdentityModel.Selectors;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using GematikAdapter.Core.Exceptions;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Infrastructure;

public class ConnectorCertificateValidator : X509CertificateValidator
{
    private readonly X509Certificate2Collection _serverCertificates;

    public ConnectorCertificateValidator(X509Certificate2Collection serverCertificates)
    {
        _serverCertificates = serverCertificates;
    }

    /// <summary>
    /// Passes only if the chain builds and contains one of the server certificates byte for byte;
    /// any other result throws.
    /// </summary>
    public override void Validate(X509Certificate2 certificate)
    {
        if (certificate == null)
        {
            throw new ArgumentNullException(nameof(certificate));
        }

        X509Chain chain = new X509Chain();
        // The server certificates go into the extra store so the chain can be built through them
        // even when they are not installed in a system store.
        chain.ChainPolicy.ExtraStore.AddRange(_serverCertificates);
        // no revocation checks done, we don't have any http endpoints that could be checked
        chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
        // we additionally trust a certificate we received from the endpoint,
        // so the built chain has to contain one of those certificates
        chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;

        // AllowUnknownCertificateAuthority lets an untrusted root through, so
        // ChainContainsServerCertificate is the check that ties trust to the received
        // certificates.
        if (chain.Build(certificate) && ChainContainsServerCertificate(chain))
            return;

        // The message lists each chain status on its own line.
        throw new HttpBaseException(HttpStatusCode.InternalServerError,
            "Invalid server certificate: " +
            string.Join(Environment.NewLine, chain.ChainStatus.Select(s => s.StatusInformation)));
    }

    /// <summary>
    /// Compares raw DER bytes, so a certificate counts only if it is identical, not just the same
    /// subject.
    /// </summary>
    private bool ChainContainsServerCertificate(X509Chain chain)
    {
        return chain.ChainElements
            .Select(element => element.Certificate)
            .Any(chainCertificate => _serverCertificates
                .Any(serverCertificate => serverCertificate.RawData.SequenceEqual(chainCertificate.RawData)));
    }
}
