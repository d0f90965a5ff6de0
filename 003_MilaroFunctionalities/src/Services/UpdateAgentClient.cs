using System.Diagnostics;
using Milaro.Core.Update;
using Milaro.Functionalities.Models;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Milaro.Functionalities.Services;

/// <summary>
/// Hands the command to the update agent installed under UpdateConfiguration.StellaBasePath: the
/// command is written as JSON beside the agent, which is started with the file's path and carries
/// on after this client stops.
/// </summary>
public class UpdateAgentClient : IUpdateAgentClient
{
    private const string AgentFolder = "update-agent";
    private const string AgentExe = "update-agent.exe";
    private readonly ILogger<UpdateAgentClient> _log;
    private readonly MilaRoClientConfig _configuration;

    public UpdateAgentClient(ILogger<UpdateAgentClient> log, MilaRoClientConfig configuration)
    {
        _log = log;
        _configuration = configuration;
    }

    public void ExecuteUpdate(AgentUpdateCommand command)
    {
        var agentFolder = Path.Combine(_configuration.UpdateConfiguration.StellaBasePath, AgentFolder);
        var agent = Path.Combine(agentFolder, AgentExe);
        if (!File.Exists(agent))
        {
            throw new UpdateAgentException($"Update agent not found at {agent}");
        }

        var commandFile = Path.Combine(agentFolder, $"{command.Command}-{command.TargetVersion}.json");
        File.WriteAllText(commandFile, JsonConvert.SerializeObject(command, Formatting.Indented));
        var process = Process.Start(new ProcessStartInfo(agent, $"\"{commandFile}\"") { WorkingDirectory = agentFolder })
                      ?? throw new UpdateAgentException($"Update agent {agent} did not start");
        _log.LogInformation($"Update agent started with {commandFile}, PID {process.Id}");
    }
}
