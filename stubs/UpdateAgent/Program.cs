// Stand-in for the update agent update-agent.exe (not the real program): the device-hub client
// starts it with the path of a JSON command file (UpdateAgentClient). It installs nothing: it reads
// the command and appends one line to update-agent.log beside itself, naming the file, the command,
// the versions and each package with whether its file is there.
using System.Text.Json.Nodes;

var commandFile = args[0];
var command = JsonNode.Parse(File.ReadAllText(commandFile));
var packages = command["packages"]?.AsArray()
    .Select(package => $"{package["name"]}={package["localPath"]}{(File.Exists(package["localPath"]?.ToString()) ? "" : " (missing)")}");
var line = $"{commandFile}: {command["command"]} {command["sourceVersion"]} -> {command["targetVersion"]}" +
           $" replica {command["currentReplicaId"]} into {command["destinationBase"]}, packages {string.Join(", ", packages ?? [])}";
File.AppendAllText(Path.Combine(AppContext.BaseDirectory, "update-agent.log"), line + Environment.NewLine);
Console.WriteLine(line);
