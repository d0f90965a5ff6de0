using Milaro.Core.Model;
using Milaro.Core.Models;
using Milaro.Functionalities.Api.Dto.Ti.EPrescription.Crypto;
using Milaro.Functionalities.Models;
using Milaro.Functionalities.Services.Ti.EPrescription.Interfaces;
using Milaro.Functionalities.Services.Ti.Mapping.Interfaces;
using GematikAdapter.EPrescription.Models;
using GematikAdapter.EPrescription.Workflows;
using GematikAdapter.TiCommunication.Responses;
using Microsoft.Extensions.Logging;

namespace Milaro.Functionalities.Services.Ti.EPrescription.Services;

/// <summary>
/// Service for handling cryptographic operations.
/// </summary>
public class CryptoService(
    MilaRoClientConfig dhcConfig,
    IWorkflowFactory workflowFactory,
    ICryptoMapper cryptoMapper,
    ILogger<CryptoService> logger) : ICryptoService
{
    private readonly MilaRoClientConfig _dhcConfig = dhcConfig;
    private readonly IWorkflowFactory _workflowFactory = workflowFactory;
    private readonly ICryptoMapper _cryptoMapper = cryptoMapper;
    private readonly ILogger<CryptoService> _logger = logger;

    /// <summary>
    /// Each route is described with only the configured authentication device id.
    /// </summary>
    public IRouteDescription Describe(SimpleRouteDescription description)
    {
        _logger.LogInformation($"Received a request to describe route {description.Key}");
        var devices = new List<DeviceName>
        {
            new(_dhcConfig.AuthenticationConfiguration.DeviceId)
        };
        return new DeviceNamesRouteDescription(description, devices);
    }

    /// <summary>
    /// Signs documents with a non-qualified signature.
    /// </summary>
    /// <param name="requestDto">
    /// The DTO containing the data that needs to be signed.
    /// </param>
    /// <returns>
    /// A collection of <see cref="SignNonQesResponseDto"/> objects, one for each signed document.
    /// </returns>
    public async Task<IEnumerable<SignNonQesResponseDto>> SignNonQesAsync(SignNonQesDto requestDto)
    {
        // The mapper builds the non-qualified signing request; unlike the billing service, this
        // path is not the qualified electronic signature.
        var request = _cryptoMapper.ToSignNonQesRequest(requestDto);
        var response = await _workflowFactory.ExecuteAsync<IEnumerable<SignDocumentResponse>, SignNonQesRequest>(
            request
        );

        // One response DTO is produced per signed document returned by the workflow.
        return _cryptoMapper.ToSignNonQesResponseDtos(response);
    }

    /// <summary>
    /// Decrypts an encrypted message using the specified <paramref name="requestDto"/>.
    /// </summary>
    /// <param name="requestDto">dto containing the encrypted data</param>
    /// <returns>a dto with a <see cref="DecryptMessageResponseDto"/> containing the decrypted data</returns>
    public async Task<DecryptMessageResponseDto> DecryptMessageAsync(DecryptMessageDto requestDto)
    {
        // Failures propagate as exceptions, since no error code mapping is done in this service.
        var request = new DecryptRequest(requestDto.Data);
        var response = await _workflowFactory.ExecuteAsync<DecryptResponse, DecryptRequest>(request);

        // Only the Data of the decrypt response is returned; any other fields are dropped.
        return new DecryptMessageResponseDto(response.Data);
    }
}
