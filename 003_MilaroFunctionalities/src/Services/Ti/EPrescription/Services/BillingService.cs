using Milaro.Core.Model;
using Milaro.Core.Models;
using Milaro.Functionalities.Api.Dto.Ti.EPrescription.Billing;
using Milaro.Functionalities.Models;
using Milaro.Functionalities.Services.Ti.EPrescription.Interfaces;
using Milaro.Functionalities.Services.Ti.Mapping.Interfaces;
using GematikAdapter.EPrescription.Models;
using GematikAdapter.EPrescription.Workflows;
using GematikAdapter.TiCommunication.Responses;
using Microsoft.Extensions.Logging;

namespace Milaro.Functionalities.Services.Ti.EPrescription.Services;

/// <summary>
/// Service for handling billing-related operations.
/// </summary>
public class BillingService(
    MilaRoClientConfig dhcConfig,
    IWorkflowFactory workflowFactory,
    IBillingMapper billingMapper,
    ILogger<BillingService> logger) : IBillingService
{
    private readonly MilaRoClientConfig _dhcConfig = dhcConfig;
    private readonly IWorkflowFactory _workflowFactory = workflowFactory;
    private readonly IBillingMapper _billingMapper = billingMapper;
    private readonly ILogger<BillingService> _logger = logger;

    /// <summary>
    /// Every route of this service is described with a single device, the one configured as this
    /// client's authentication device id.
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
    /// Requests the receipt for a e-prescription with the specified <paramref name="requestDto"/>.
    /// </summary>
    /// <param name="requestDto">dto containing the task id and the secret</param>
    /// <returns>a dto with a <see cref="ReceiptResponseDto"/> containing the receipt data</returns>

    public async Task<ReceiptResponseDto> ReceiptAsync(ReceiptDto requestDto)
    {
        // The task id and secret are passed through unchanged; any failure from the workflow
        // propagates to the caller as an exception, unlike the e-prescription operations that turn
        // failures into error codes.
        var request = new ReceiptRequest(requestDto.TaskId, requestDto.Secret);
        // The workflow result is the raw FHIR XML string, which is wrapped as is without parsing.
        var taskDetailsFhirXml = await _workflowFactory.ExecuteAsync<string, ReceiptRequest>(request);

        return new ReceiptResponseDto(taskDetailsFhirXml);
    }

    /// <summary>
    /// Signs a bill with a qualified electronic signature with the specified <paramref name="requestDto"/>.
    /// </summary>
    /// <param name="requestDto">dto containing the data to sign</param>
    /// <returns>a list of dtos with a <see cref="SignQesResponseDto"/> for each signed document</returns>
    public async Task<IEnumerable<SignQesResponseDto>> SignQesAsync(SignQesDto requestDto)
    {
        // The mapper owns the translation in both directions, so fields added to the DTO must also
        // be mapped here to reach the signing workflow.
        var request = _billingMapper.ToSignQesRequest(requestDto);
        var responses = await _workflowFactory.ExecuteAsync<IEnumerable<SignDocumentResponse>, SignQesRequest>(request);

        // The response holds one DTO per signed document, in whatever order the mapper yields
        // them.
        return _billingMapper.ToSignQesResponseDtos(responses);
    }

    /// <summary>
    /// Adds an ChargeItem with the specified <paramref name="requestDto"/>
    /// </summary>
    /// <param name="requestDto">dto containing the task id, the secret and the charge item</param>
    /// <returns>a dto with a <see cref="ChargeItemAddResponseDto"/> containing the fhir bundle xml</returns>
    public async Task<ChargeItemAddResponseDto> AddChargeItemAsync(ChargeItemAddDto requestDto)
    {
        // Adding a charge item is keyed by task id and secret, while editing and reading it are
        // keyed by prescription id and access code.
        var request = new ChargeItemAddRequest(requestDto.TaskId, requestDto.Secret, requestDto.ChargeItem);
        var chargeItemFhirXml = await _workflowFactory.ExecuteAsync<string, ChargeItemAddRequest>(request);

        return new ChargeItemAddResponseDto(chargeItemFhirXml);
    }

    /// <summary>
    /// Edits an ChargeItem with the specified <paramref name="requestDto"/>
    /// </summary>
    /// <param name="requestDto">dto containing the prescription id, the access code and the charge item</param>
    /// <returns>a dto with a <see cref="ChargeItemEditResponseDto"/> containing the fhir bundle xml</returns>
    public async Task<ChargeItemEditResponseDto> EditChargeItemAsync(ChargeItemEditDto requestDto)
    {
        // Editing uses the prescription id and access code, not the task id and secret used when
        // the item was added.
        var request = new ChargeItemEditRequest(
            requestDto.PrescriptionId,
            requestDto.AccessCode,
            requestDto.ChargeItem
        );

        var chargeItemFhirXml = await _workflowFactory.ExecuteAsync<string, ChargeItemEditRequest>(request);

        return new ChargeItemEditResponseDto(chargeItemFhirXml);
    }

    /// <summary>
    /// Gets a ChargeItem with the specified <paramref name="requestDto"/>
    /// </summary>
    /// <param name="requestDto">dto containing the prescription id and the access code</param>
    /// <returns>a dto with a <see cref="ChargeItemGetResponseDto"/> containing the fhir bundle xml</returns>
    public async Task<ChargeItemGetResponseDto> GetChargeItemAsync(ChargeItemGetDto requestDto)
    {
        var request = new ChargeItemGetRequest(
            requestDto.PrescriptionId,
            requestDto.AccessCode
        );

        // Exceptions from the workflow are not caught here, so callers see failures as exceptions.
        var chargeItemFhirXml = await _workflowFactory.ExecuteAsync<string, ChargeItemGetRequest>(request);

        return new ChargeItemGetResponseDto(chargeItemFhirXml);
    }
}
