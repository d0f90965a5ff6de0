/*
 * Checks how EPrescriptionService reports failures for abort, accept and reject when the workflow
 * factory throws. FailingWorkflows fails every workflow call with one chosen exception and records
 * the request first. WorkstationConfiguration lists the only workstation the service should serve.
 * Adapter HTTP exceptions are expected to become "GEM-" plus the status code, any other exception
 * ERX-999, and requests from an unconfigured workstation must throw before any workflow is
 * reached.
 */
using System.Net;
using GematikAdapter.Core.Exceptions;
using Milaro.Functionalities.Api.Dto.Ti.EPrescription.EPrescription;
using Milaro.Functionalities.Exceptions;
using Milaro.Functionalities.Models;
using Milaro.Functionalities.Services.Ti.EPrescription.Services;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Milaro.Tests.TiRules;

/// <summary>
/// How the e-prescription service answers when the adapter's workflow fails.
/// </summary>
public class EPrescriptionErrorTests
{
    /// <summary>
    /// The same id is used in the configuration and in the requests, so those requests count as
    /// coming from a known workstation.
    /// </summary>
    private static readonly Guid Workstation = Guid.NewGuid();

    /// <summary>
    /// A new service is built for each case, so every case gets its own failure exception.
    /// </summary>
    private static EPrescriptionService Service(FailingWorkflows workflows) =>
        new(new MilaRoClientConfig(), null, workflows, new WorkstationConfiguration(Workstation), NullLogger<EPrescriptionService>.Instance);

    [Fact]
    public async Task Adapter_HTTP_failures_become_GEM_codes_and_other_failures_ERX_999()
    {
        // NotFound is 404, which gives "GEM-404", and the exception message becomes the error
        // text.
        var abort = await Service(new FailingWorkflows(new HttpBaseException(HttpStatusCode.NotFound, "gone")))
            .AbortAsync(new AbortErxRequest(Workstation, "160.1", "s"));
        Assert.Equal((false, new ErrorData("GEM-404", "gone")), (abort.Success, abort.Error));

        // The prescription id "160.2" is read from the accept token even though the workflow
        // fails; Conflict gives GEM-409.
        var accept = await Service(new FailingWorkflows(new HttpBaseException(HttpStatusCode.Conflict, "taken")))
            .AcceptAsync(new AcceptErxRequest(Workstation, "Task/160.2/$accept?ac=code"));
        Assert.Equal(("160.2", new ErrorData("GEM-409", "taken")), (accept.PrescriptionId, accept.Error));

        // An exception that is not an HTTP exception gives ERX-999 and keeps its message.
        var reject = await Service(new FailingWorkflows(new InvalidOperationException("boom")))
            .RejectAsync(new RejectErxRequest(Workstation, "160.3", "s"));
        Assert.Equal((false, new ErrorData("ERX-999", "boom")), (reject.Success, reject.Error));

        // A token without the expected shape yields no prescription id and ERX-999; the message is
        // not asserted here.
        var badToken = await Service(new FailingWorkflows(new InvalidOperationException("unused")))
            .AcceptAsync(new AcceptErxRequest(Workstation, "not a token"));
        Assert.Null(badToken.PrescriptionId);
        Assert.Equal("ERX-999", badToken.Error.ErrorCode);
    }

    [Fact]
    public async Task An_unknown_workstation_is_ignored_before_the_workflow_runs()
    {
        // A Forbidden failure would surface as a GEM code if the workflow ran; the empty request
        // list at the end shows it never does.
        var workflows = new FailingWorkflows(new HttpBaseException(HttpStatusCode.Forbidden, "x"));

        // Guid.NewGuid never matches the configured id, so the workstation is unknown.
        await Assert.ThrowsAsync<IgnoreWorkstationException>(() =>
            Service(workflows).AcceptAsync(new AcceptErxRequest(Guid.NewGuid(), "Task/160.1/$accept?ac=code")));
        await Assert.ThrowsAsync<IgnoreWorkstationException>(() =>
            Service(workflows).RejectAsync(new RejectErxRequest(Guid.NewGuid(), "160.1", "s")));

        Assert.Empty(workflows.Requests);
    }
}
