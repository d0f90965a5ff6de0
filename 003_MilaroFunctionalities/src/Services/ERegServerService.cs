/*
 * Starts a local EReg server process when it is not already up, and stops it later.
 * StartERegServer builds a status probe and a server object from the same client config, then
 * waits for the probe's status. It launches the process only when that status is not up. In both
 * cases it returns the server object, which the caller later passes to StopERegServer.
 */
using Microsoft.Extensions.Logging;
using Milaro.Core.Common;
using Milaro.Functionalities.Models;
using System.IO;
using Milaro.Functionalities.Ereg;

namespace Milaro.Functionalities.Services
{
    public class ERegServerService
    {
        private readonly ILogger<ERegServerService> _logger;
        private readonly MilaRoClientConfig _configuration;

        public ERegServerService(ILogger<ERegServerService> logger, MilaRoClientConfig configuration)
        {
            _logger = logger;
            _configuration = configuration;
        }

        public ERegServer StartERegServer(TextWriter? output = null)
        {
            _logger.LogInformation("Evaluating if EReg needs to be started");

            var eregReady = new EregClientStatus(_configuration);
            // The server object is built before the status check so that the caller gets an
            // instance even when an already running server is reused; in that case StartServer is
            // never called on it.
            var eRegServer = ERegServer.WithEregClientWaitStrategy(AssemblyExtensions.GetAssemblyPath(), _configuration, _logger);

            var status = eregReady.WaitStatus();

            _logger.LogInformation($"EReg server status is: {status}");

            if (status.IsUp)
            {
                _logger.LogInformation("EReg server is already running on port 832");

                return eRegServer;
            }
            _logger.LogInformation("EReg should start. Let's start it");
            eRegServer.StartServer(output);
            _logger.LogInformation("Local EReg server started listening on port 832 (if default is not changed in Ereg xml config... this is hard-coded)");
            return eRegServer;
        }

        public void StopERegServer(ERegServer eRegServer)
        {
            // A null argument is ignored, and a process that has already exited is left alone, so
            // a second call after the process ended does nothing.
            if (eRegServer != null && !eRegServer.EregProcess.HasExited)
            {
                eRegServer.EregProcess.Kill();
            }
        }
    }
}
