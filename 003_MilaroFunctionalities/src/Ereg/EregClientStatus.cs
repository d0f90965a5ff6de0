/*
 * Judges server readiness by asking an ereg client for its status. Each call configures a new
 * client from MilaRoClientConfig and binds its GetStatus, so either a configuration error or a
 * status error yields Left.
 */
using Milaro.EReg.Models;
using Milaro.EReg.Services;
using Milaro.Functionalities.Models;
using LanguageExt;
using Microsoft.Extensions.Logging;

namespace Milaro.Functionalities.Ereg;

public class EregClientStatus : IEregServerWaitStrategy
{
    private readonly MilaRoClientConfig _config;

    public EregClientStatus(MilaRoClientConfig config)
    {
        _config = config;
    }

    public bool Wait()
    {
        return !IsReady();
    }

    public WaitStatus WaitStatus()
    {
        var either = GetStatus();
        // Right becomes Ok, which is up with readiness taken from the status, and Left becomes Ko.
        // IsReady maps Left to false.
        var status = either.Map<WaitStatus>(Milaro.Functionalities.Ereg.WaitStatus.Ok);
        return status.IfLeft(Milaro.Functionalities.Ereg.WaitStatus.Ko);
    }

    public bool IsReady()
    {
        var eitherStatus = GetStatus();
        return eitherStatus.Map(status => status.EregIsReady).IfLeft(false);
    }

    public Either<EregError, IEregStatus> GetStatus()
    {
        var clientEither = ERegClient.Configure(_config.ERegConfiguration, _config.PrinterModelConfigs, _config.VatDepartments);
        return clientEither.Bind(client => client.GetStatus());
    }
}
