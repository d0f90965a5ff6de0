/*
 * Runs e-prescription task steps (accept, reject, abort, close) and token fetching through the
 * workflow factory. Each outcome becomes a response DTO that carries either the result or an
 * ErrorData. Accept, reject and fetch first call CheckWorkstationAsync, which looks the
 * workstation id up in the connector configuration; abort and close skip that check. Most failures
 * are folded into the response: HTTP failures get a code from GetHttpBaseErrorCode, and other
 * exceptions get GenericErrorCode. IgnoreWorkstationException is rethrown wherever it is caught,
 * so it reaches the caller.
 */
using Milaro.Core.Model;
using Milaro.Core.Models;
using Milaro.Functionalities.Api.Dto.Ti.EPrescription.EPrescription;
using Milaro.Functionalities.Exceptions;
using Milaro.Functionalities.Models;
using Milaro.Functionalities.Services.Ti.EPrescription.Interfaces;
using Milaro.Functionalities.Services.Ti.TiConnector.Interfaces;
using GematikAdapter.EPrescription.Models;
using GematikAdapter.EPrescription.Workflows;
using Microsoft.Extensions.Logging;
using static Milaro.Functionalities.Helpers.ErxTokenHelper;
using static Milaro.Functionalities.Helpers.ErxErrorCodes;
using GematikAdapter.Core.Exceptions;

namespace Milaro.Functionalities.Services.Ti.EPrescription.Services;

public class EPrescriptionService(
    MilaRoClientConfig dhcConfig,
    IVsdService vsdService,
    IWorkflowFactory workflowFactory,
    ITiConnectorConfigurationProvider configurationProvider,
    ILogger<EPrescriptionService> logger) : IEPrescriptionService
{
    private readonly MilaRoClientConfig _dhcConfig = dhcConfig;
    private readonly IVsdService _vsdService = vsdService;
    private readonly IWorkflowFactory _workflowFactory = workflowFactory;
    private readonly ITiConnectorConfigurationProvider _configurationProvider = configurationProvider;
    private readonly ILogger<EPrescriptionService> _logger = logger;

    /// <summary>
    /// Same one-device description as the other e-prescription services, built from the
    /// authentication configuration's DeviceId.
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

    public async Task<AcceptErxResponse> AcceptAsync(AcceptErxRequest requestDto)
    {
        try
        {
            // The workstation check comes first, so an unknown workstation throws before the token
            // is parsed or any workflow runs.
            await CheckWorkstationAsync(requestDto.WorkstationId);

            // The token is split into prescription id and access code. A malformed token raises
            // InvalidTokenFormatException, which is handled by the first catch clause below.
            var (prescriptionId, accessCode) = ExtractPrescriptionIdAndAccessCodeFromToken(requestDto.Token);
            var request = new AcceptRequest(prescriptionId, accessCode);
            var taskDetailsFhirXml = await _workflowFactory.ExecuteAsync<string, AcceptRequest>(request);

            return new AcceptErxResponse(requestDto.WorkstationId, prescriptionId, taskDetailsFhirXml, null);
        }
        catch (InvalidTokenFormatException e)
        {
            // No prescription id is returned here because the token could not be read.
            return new AcceptErxResponse(requestDto.WorkstationId, null, null, new ErrorData(GenericErrorCode, e.Message));
        }
        catch (HttpBaseException e)
        {
            // The prescription id is read from the token again because the local variable from the
            // try block is not in scope here.
            return new AcceptErxResponse(
                requestDto.WorkstationId,
                ExtractPrescriptionIdFromToken(requestDto.Token),
                null,
                new ErrorData(GetHttpBaseErrorCode(e.HttpStatusCode), e.Message)
            );
        }
        catch (IgnoreWorkstationException)
        {
            // This clause sits before the catch-all Exception clause so that an unknown
            // workstation propagates instead of becoming an error response.
            throw;
        }
        catch (Exception e)
        {
            return new AcceptErxResponse(
                requestDto.WorkstationId,
                ExtractPrescriptionIdFromToken(requestDto.Token),
                null,
                new ErrorData(GenericErrorCode, e.Message)
            );
        }
    }

    public async Task<RejectErxResponse> RejectAsync(RejectErxRequest requestDto)
    {
        try
        {
            await CheckWorkstationAsync(requestDto.WorkstationId);

            var request = new RejectRequest(requestDto.PrescriptionId, requestDto.Secret);
            // The workflow's string result is discarded. Success is reported as true only when no
            // exception was thrown.
            await _workflowFactory.ExecuteAsync<string, RejectRequest>(request);

            return new RejectErxResponse(requestDto.WorkstationId, requestDto.PrescriptionId, true, null);
        }
        catch (HttpBaseException e)
        {
            return new RejectErxResponse(
                requestDto.WorkstationId,
                requestDto.PrescriptionId,
                false,
                new ErrorData(GetHttpBaseErrorCode(e.HttpStatusCode), e.Message)
            );
        }
        catch (IgnoreWorkstationException)
        {
            throw;
        }
        catch (Exception e)
        {
            return new RejectErxResponse(
                requestDto.WorkstationId,
                requestDto.PrescriptionId,
                false,
                new ErrorData(GenericErrorCode, e.Message)
            );
        }
    }

    /// <summary>
    /// Unlike accept and reject, abort performs no workstation check, and it has no clause that
    /// rethrows IgnoreWorkstationException.
    /// </summary>
    public async Task<AbortErxResponse> AbortAsync(AbortErxRequest requestDto)
    {
        try
        {
            var request = new AbortRequest(requestDto.PrescriptionId, requestDto.Secret);
            await _workflowFactory.ExecuteAsync<string, AbortRequest>(request);

            return new AbortErxResponse(requestDto.WorkstationId, requestDto.PrescriptionId, true, null);
        }
        catch (HttpBaseException e)
        {
            return new AbortErxResponse(
                requestDto.WorkstationId,
                requestDto.PrescriptionId,
                false,
                new ErrorData(GetHttpBaseErrorCode(e.HttpStatusCode), e.Message)
            );
        }
        catch (Exception e)
        {
            return new AbortErxResponse(
                requestDto.WorkstationId,
                requestDto.PrescriptionId,
                false,
                new ErrorData(GenericErrorCode, e.Message)
            );
        }
    }

    public async Task<CloseErxResponse> CloseAsync(CloseErxRequest requestDto)
    {
        try
        {
            var request = new CloseRequest(
                string.Empty,
                requestDto.PrescriptionId,
                requestDto.Secret,
                requestDto.DispenseFhirData
            );
            // The workflow's string result is returned unchanged in the response. On either error
            // path that field is null instead.
            var response = await _workflowFactory.ExecuteAsync<string, CloseRequest>(request);

            return new CloseErxResponse(requestDto.WorkstationId, requestDto.PrescriptionId, response, null);
        }
        catch (HttpBaseException e)
        {
            return new CloseErxResponse(
                requestDto.WorkstationId,
                requestDto.PrescriptionId,
                null,
                new ErrorData(GetHttpBaseErrorCode(e.HttpStatusCode), e.Message)
            );
        }
        catch (Exception e)
        {
            return new CloseErxResponse(
                requestDto.WorkstationId,
                requestDto.PrescriptionId,
                null,
                new ErrorData(GenericErrorCode, e.Message)
            );
        }
    }

    public async Task<FetchErxTokensResponse> FetchTokensAsync(FetchErxTokensRequest requestDto)
    {
        try
        {
            await CheckWorkstationAsync(requestDto.WorkstationId);

            // The KVNR and verification proof come back as a tuple. They are passed to
            // FetchTokensRequest in the opposite order, proof first.
            var (kvnr, verificationProof) = await _vsdService.GetVerificationProofData();
            var request = new FetchTokensRequest(verificationProof, kvnr);
            // The tokens come back as a JSON string and are passed on without parsing.
            var erxTokensJson = await _workflowFactory.ExecuteAsync<string, FetchTokensRequest>(request);

            return new FetchErxTokensResponse(requestDto.WorkstationId, erxTokensJson, null);
        }
        catch (HttpBaseException e)
        {
            return new FetchErxTokensResponse(
                requestDto.WorkstationId,
                null,
                new ErrorData(GetHttpBaseErrorCode(e.HttpStatusCode), e.Message)
            );
        }
        catch (IgnoreWorkstationException)
        {
            throw;
        }
        catch (Exception e)
        {
            return new FetchErxTokensResponse(requestDto.WorkstationId, null, new ErrorData(GenericErrorCode, e.Message));
        }
    }

    /// <summary>
    /// The configuration is fetched again on every call, so no result is cached between requests.
    /// The Guid is compared in its ToString form with ordinal, case-sensitive string equality. That
    /// form is lowercase with hyphens, for example "3f2504e0-4f89-11d3-9a0c-0305e82c3301", so a
    /// configured id written in uppercase or without hyphens does not match.
    /// </summary>
    private async Task CheckWorkstationAsync(Guid workstationIdStella)
    {
        var configuration = await _configurationProvider.GetConfigurationAsync();

        // Check if the provided WorkstationId exists in the configuration
        var workstationExists = configuration.Workstations.FirstOrDefault(w => w.WorkstationIdStella == workstationIdStella.ToString()) != null;

        if (!workstationExists)
        {
            // The message lists every configured workstation id. With no workstations configured,
            // nothing follows the colon.
            throw new IgnoreWorkstationException(
                $"WorkstationId {workstationIdStella} not found in the list: {string.Join(", ", configuration.Workstations.Select(w => w.WorkstationIdStella))}"
            );
        }
    }
}
