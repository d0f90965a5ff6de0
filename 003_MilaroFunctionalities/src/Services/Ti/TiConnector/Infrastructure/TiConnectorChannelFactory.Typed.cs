/*
 * Builds WCF client channels of the given channel type for calling a TI connector over HTTPS with
 * client-certificate authentication. Each call to CreateCommunicationAsync reads the
 * configuration, builds a transport-secured binding and passes it to CreateFactoryAsync. That
 * method applies the timeout and message size limits, looks up the endpoint address by a name
 * derived from the channel type, and attaches the client certificate and a custom server
 * certificate validator. A new factory and channel are built on every call.
 */
using System;
using System.ServiceModel;
using System.Threading.Tasks;
using Milaro.Functionalities.Services.Ti.TiConnector.Domain;
using Milaro.Functionalities.Services.Ti.TiConnector.Interfaces;
using GematikAdapter.TiCommunication.Implementation;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Infrastructure;

internal class TiConnectorChannelFactory<TClientChannel> : ITiConnectorChannelFactory<TClientChannel>
	where TClientChannel : IClientChannel
{
	private readonly ITiConnectorConfigurationProvider _tiConnectorConfigurationProvider;
	private readonly ITiConnectorInformationService _tiConnectorInformationService;
	private readonly ICertificateValidatorProvider _certificateValidatorProvider;

	public TiConnectorChannelFactory(ITiConnectorConfigurationProvider tiConnectorConfigurationProvider,
		ITiConnectorInformationService tiConnectorInformationService,
		ICertificateValidatorProvider certificateValidatorProvider)
	{
		this._tiConnectorConfigurationProvider = tiConnectorConfigurationProvider;
		this._tiConnectorInformationService = tiConnectorInformationService;
		this._certificateValidatorProvider = certificateValidatorProvider;
	}

	public async Task<TClientChannel> CreateCommunicationAsync()
	{
		var config = await _tiConnectorConfigurationProvider.GetConfigurationAsync();

		// Transport mode with the Certificate credential type means HTTPS plus a client
		// certificate; the certificate itself is set on the factory in CreateFactoryAsync.
		var binding = new BasicHttpBinding(BasicHttpSecurityMode.Transport)
		{
			Security = { Transport = { ClientCredentialType = HttpClientCredentialType.Certificate } }
		};

		var factory = await this.CreateFactoryAsync(binding, config);
		return factory.CreateChannel();
	}

	private async Task<ChannelFactory<TClientChannel>> CreateFactoryAsync(BasicHttpBinding binding, TiConnectorConfiguration config)
	{
		// The configured send timeout is read as milliseconds.
		binding.SendTimeout = TimeSpan.FromMilliseconds(config.SendTimeout);
		binding.MaxReceivedMessageSize = config.MaxReceivedMessageSize;

		// The lookup name is the channel type name with "PortTypeChannel" removed, so
		// EventServicePortTypeChannel becomes EventService; a name without that text is passed
		// unchanged.
		var channelName = typeof(TClientChannel).Name.Replace("PortTypeChannel", "");
		var endpointAddressString = await _tiConnectorInformationService.GetEndpointAddressAsync(channelName);

		var endpointAddress = new EndpointAddress(endpointAddressString);
		var factory = new ChannelFactory<TClientChannel>(binding, endpointAddress);
		factory.Credentials.ClientCertificate.Certificate = config.ClientCertificate;

		// Custom mode hands the server certificate check to the validator built from the
		// configured server certificates.
		factory.Credentials.ServiceCertificate.SslCertificateAuthentication = new System.ServiceModel.Security.X509ServiceCertificateAuthentication()
		{
			CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.Custom,
			CustomCertificateValidator = this._certificateValidatorProvider.GetCertificateValidator(config.ServerCertificates)
		};

		return factory;
	}
}
