/*
 * Serves the milaro telematik operations by delegating to the adapter's telematik service.
 * Describe answers route descriptions with this client's device id taken from MilaRoClientConfig.
 * SetConfigurationAsync runs the main flow: it writes the submitted certificate to a file, and the
 * file name becomes part of the request sent to the adapter. Only after the adapter accepts the
 * request does it read that file back with the password. The loaded client and server
 * certificates, together with the mapped workstations, are then pushed into the connector
 * configuration provider. If the adapter call throws, the provider is not updated. Any failure is
 * logged with its message and rethrown unchanged.
 */
using Milaro.Core.Model;
using Milaro.Core.Models;
using Milaro.Functionalities.Api.Dto.Ti.EPrescription.Telematik;
using Milaro.Functionalities.Models;
using Milaro.Functionalities.Services.Ti.Mapping.Interfaces;
using Milaro.Functionalities.Services.Ti.TiConnector.Domain;
using Milaro.Functionalities.Services.Ti.TiConnector.Interfaces;
using GematikAdapter.TiCommunication.Implementation.Connector.Interfaces;
using Microsoft.Extensions.Logging;

namespace Milaro.Functionalities.Services.Ti.EPrescription.Services;

/// <summary>
/// Adapts the milaro e-prescription telematik calls to the adapter service and keeps the
/// connector configuration provider in step with the configuration sent.
/// </summary>
public class TelematikService : Milaro.Functionalities.Services.Ti.EPrescription.Interfaces.ITelematikService
{
    private readonly MilaRoClientConfig _dhcConfig;
    private readonly GematikAdapter.EPrescription.Services.ITelematikService _erxTelematikService;
    private readonly ITelematikMapper _telematikMapper;
    private readonly IPemCertificateService _pemCertificateService;
    private readonly ITiConnectorConfigurationProvider _tiConnectorConfigurationProvider;
    private readonly ILogger<TelematikService> _logger;

    public TelematikService(MilaRoClientConfig dhcConfig, GematikAdapter.EPrescription.Services.ITelematikService erxTelematikService, ITelematikMapper telematikMapper, IPemCertificateService pemCertificateService, ITiConnectorConfigurationProvider tiConnectorConfigurationProvider, ILogger<TelematikService> logger)
    {
        _dhcConfig = dhcConfig;
        _erxTelematikService = erxTelematikService;
        _telematikMapper = telematikMapper;
        _pemCertificateService = pemCertificateService;
        _tiConnectorConfigurationProvider = tiConnectorConfigurationProvider;
        _logger = logger;
    }

    public IRouteDescription Describe(SimpleRouteDescription description)
    {
        _logger.LogInformation($"Received a request to describe route {description.Key}");

        // The route is always described with exactly one device name, the configured DeviceId.
        var deviceNames = new List<DeviceName> { new(_dhcConfig.AuthenticationConfiguration.DeviceId) };

        return new DeviceNamesRouteDescription(description, deviceNames);
    }

    public async Task<TelematikIdResponseDto> GetTelematikIdAsync()
    {
        var telematikId = await _erxTelematikService.GetTelematikIdAsync();

        return new TelematikIdResponseDto(telematikId);
    }

    public async Task SetConfigurationAsync(TelematikConfigurationDto requestDto)
    {
        try
        {
            var fileName = _pemCertificateService.WriteCertificateFile(requestDto.Certificate);
            var configurationRequest = _telematikMapper.ToTelematikConfigurationRequest(requestDto, fileName);
            await _erxTelematikService.SetConfigurationAsync(configurationRequest);

            var workstations = MapWorkstations(requestDto.TiWorkstations);

            // The certificate file must be read here, before ClientCertificate and
            // ServerCertificates are read on the next line.
            _pemCertificateService.ReadCertificateFile(fileName, requestDto.Password);
            _tiConnectorConfigurationProvider.SetConfiguration(requestDto.Url, requestDto.TiTenantId, requestDto.ClientSystemId, requestDto.WorkplaceId, _pemCertificateService.ClientCertificate, _pemCertificateService.ServerCertificates, workstations);
        }
        catch (Exception e)
        {
            _logger.LogError("Error while setting telematik configuration: " + e.Message);
            // A bare throw keeps the original exception and its stack trace. The log entry above
            // records only the message.
            throw;
        }
    }

    private List<TiConnectorConfigurationWorkstation> MapWorkstations(List<TiConfigWorkstationDto> workstations)
    {
        // Produces one workstation per DTO, in input order. A null list makes Select throw
        // ArgumentNullException.
        return workstations.Select(workstation => new TiConnectorConfigurationWorkstation(workstation.WorkstationIdStella, workstation.WorkstationNameStella, workstation.WorkstationNameConnector, workstation.IpAddress)).ToList();
    }
}
