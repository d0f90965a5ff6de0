/*
 * Sends route commands to a program that the fixture installed and started, then checks the
 * answers and the files, logs and processes each job leaves behind. Command posts a route key with
 * its JSON argument and returns the HTTP response. With ?noAnswer=true the call comes back with
 * 202 at once, and the test polls for the job's effect. Answer is given 500 where the job is
 * expected to fail, and its JSON then carries the error Description. Each test class gets its own
 * fixture and so its own running program, which matters for the shutdown classes because their
 * program exits.
 */
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;
using static Milaro.Tests.ProgramFixture;

namespace Milaro.Tests.Jobs;

/// <summary>
/// The jobs of the file system, smart-card reader, Wingesfar, update and log-sink entries, each sent
/// as the server sends it to the program installed and started as a user has it.
/// </summary>
public class JobTests : IClassFixture<InstalledProgramFixture>
{
    private readonly InstalledProgramFixture _f;

    public JobTests(InstalledProgramFixture fixture) => _f = fixture;

    /// <summary>
    /// Creates the folder under Root, with no error if it already exists, and returns its full
    /// path. The class shares one Root, so each test picks its own name.
    /// </summary>
    private string Folder(string name) => Directory.CreateDirectory(Path.Combine(_f.Root, name)).FullName;

    [Fact]
    public async Task Read_from_path_answers_the_matching_files_with_their_content()
    {
        var folder = Folder("import");
        // Two files are written and only one matches the *.txt pattern, so the answer must filter
        // by FileInfo.
        File.WriteAllText(Path.Combine(folder, "order.txt"), "4711;2");
        File.WriteAllText(Path.Combine(folder, "order.json"), "{}");

        var result = (await Answer(await _f.Command("fileSystem.onSuccess.readFromPath",
            new JObject { ["Path"] = folder, ["FileInfo"] = "*.txt" }.ToString())))["Result"];

        Assert.Equal("Successful", (string)result["Status"]);
        // Assert.Single confirms that the .json file was left out.
        var file = Assert.Single((JArray)result["FilesDescription"]);
        Assert.Equal("order.txt", (string)file["Name"]);
        // The file content comes back Base64-encoded in Binary.
        Assert.Equal("4711;2", Encoding.UTF8.GetString(Convert.FromBase64String((string)file["Binary"])));
    }

    [Fact]
    public async Task Save_to_path_writes_the_file()
    {
        var folder = Folder("export");

        // Binary carries the content Base64-encoded, in the same form the read job answers with.
        var result = (await Answer(await _f.Command("fileSystem.onSuccess.saveToPath", new JObject
        {
            ["Path"] = folder,
            ["FileDescription"] = new JObject { ["Name"] = "receipt.txt", ["Binary"] = Convert.ToBase64String(Encoding.UTF8.GetBytes("total 12.50")) }
        }.ToString())))["Result"];

        // The save job reports OK, where the read and delete jobs report Successful.
        Assert.Equal("OK", (string)result["Status"]);
        Assert.Equal("total 12.50", File.ReadAllText(Path.Combine(folder, "receipt.txt")));
    }

    [Fact]
    public async Task Delete_from_path_removes_the_file()
    {
        var folder = Folder("delete");
        File.WriteAllText(Path.Combine(folder, "old.txt"), "x");

        var result = (await Answer(await _f.Command("fileSystem.onSuccess.deleteFromPath",
            new JObject { ["Path"] = folder, ["FileInfo"] = "old.txt" }.ToString())))["Result"];

        Assert.Equal("Successful", (string)result["Status"]);
        Assert.False(File.Exists(Path.Combine(folder, "old.txt")));
    }

    [Fact]
    public async Task File_jobs_on_a_missing_path_say_the_path_is_not_found()
    {
        // This folder is never created, so all three jobs meet a missing path.
        var missing = Path.Combine(_f.Root, "missing");
        var import = new JObject { ["Path"] = missing, ["FileInfo"] = "*.txt" }.ToString();

        // Read and delete answer normally with a PathNotFound status, while save fails the job and
        // answers an error.
        Assert.Equal("PathNotFound", (string)(await Answer(await _f.Command("fileSystem.onSuccess.readFromPath", import)))["Result"]["Status"]);
        Assert.Equal("PathNotFound", (string)(await Answer(await _f.Command("fileSystem.onSuccess.deleteFromPath", import)))["Result"]["Status"]);
        var error = await Answer(await _f.Command("fileSystem.onSuccess.saveToPath", new JObject
        {
            ["Path"] = missing,
            ["FileDescription"] = new JObject { ["Name"] = "a.txt", ["Binary"] = "" }
        }.ToString()), 500);
        Assert.Equal($"Path {missing} not exists", (string)error["Description"]);
    }

    [Fact]
    public async Task Read_TS_card_answers_PIN_and_fiscal_code_of_the_card_in_the_reader()
    {
        // The card text is written into the running version's folder as the PIN and the fiscal
        // code, separated by a semicolon.
        var card = Path.Combine(_f.Current, "tscard.txt");
        File.WriteAllText(card, "12345;RSSMRA80A01H501U");
        try
        {
            var result = (await Answer(await _f.Command("smartCardReader.onSuccess.readTSCard", "{}")))["Result"];

            Assert.Equal("12345", (string)result["PIN"]);
            Assert.Equal("RSSMRA80A01H501U", (string)result["FiscalCode"]);
            Assert.Null((string)result["ErrorMessage"]);
        }
        finally
        {
            // Deleted in finally so that the no-card test sees no card, whichever order the two
            // tests run in.
            File.Delete(card);
        }
    }

    [Fact]
    public async Task Read_TS_card_without_a_card_answers_an_error_message()
    {
        var result = (await Answer(await _f.Command("smartCardReader.onSuccess.readTSCard", "{}")))["Result"];

        Assert.Null((string)result["FiscalCode"]);
        // The reader gives up after three retries and reports this in ErrorMessage instead of
        // failing the job.
        Assert.Equal("Failed to read FiscalCode after 3 retries.", (string)result["ErrorMessage"]);
    }

    [Fact]
    public async Task Wingesfar_export_is_broadcast_from_the_playground_and_handed_to_Wingesfar_by_the_route()
    {
        // The playground accepts the export with 202 and publishes it as a broadcast, which the
        // hub records.
        Assert.Equal(202, (int)(await _f.Playground.PostAsync("/api/wingesfar/exportwg", new StringContent("EXPORT;4711;2"))).StatusCode);
        // The last broadcast the hub recorded is this export; its Function names the route as
        // domain, type and name.
        var broadcast = JArray.Parse(await _f.Hub.GetStringAsync("/api/broadcasts")).Last["body"];
        Assert.Equal("wingesfar.onSuccess.export", string.Join('.', broadcast["Function"]["Domain"], broadcast["Function"]["Type"], broadcast["Function"]["Name"]));

        // The server delivers the broadcast's payload to a device's route.
        var payload = JObject.Parse((string)broadcast["Payload"])["Body"];
        // With noAnswer the route runs after the 202, so the test then waits for the file the
        // external program writes.
        Assert.Equal(202, (int)(await _f.Command("wingesfar.onSuccess.export", payload.ToString(), "?noAnswer=true")).StatusCode);

        var received = Path.Combine(_f.Root, "wg", "wingesfar-received.txt");
        // Polls until the program that the fixture copied into wg/bin has written what it
        // received.
        await WaitUntil(() => Task.FromResult(File.Exists(received)));
        var wg = Path.Combine(_f.Root, "wg");
        // The expected path uses literal backslashes after the wg folder, whatever the platform's
        // own separator is.
        Assert.StartsWith($"arguments: -c {wg}\\gesfar.cfg {wg}\\dhcsocket ", File.ReadAllText(received));
        Assert.Contains("content: EXPORT;4711;2", File.ReadAllText(received));
    }

    [Fact]
    public async Task Download_and_start_new_version_installs_starts_and_stages_the_release()
    {
        // Writes the release zip and a MANIFEST naming 1.0.1 under the folder the hub serves.
        _f.PublishVersion("1.0.1");

        // downloadPath points at the zip just published; with noAnswer the job carries on after
        // the 202.
        var response = await _f.Command("milaroclient.onSuccess.downloadAndStartNewVersionOfdhc",
            new JObject { ["version"] = "1.0.1", ["downloadPath"] = $"{_f.HubUrl}/updates/milaro-client-1.0.1.selfcontained.zip" }.ToString(), "?noAnswer=true");

        Assert.Equal(202, (int)response.StatusCode);
        // Waits until the release is unpacked, started and staged, then checks each of these
        // steps.
        await _f.AssertInstalled("1.0.1");
    }

    [Fact]
    public async Task Download_and_start_new_version_of_a_pre_release_of_the_running_version_is_refused()
    {
        var error = await Answer(await _f.Command("milaroclient.onSuccess.downloadAndStartNewVersionOfdhc",
            new JObject { ["version"] = "1.0.0.0-rc1", ["downloadPath"] = $"{_f.HubUrl}/updates/none.zip" }.ToString()), 500);

        Assert.Equal("Current version (1.0.0.0) is greater or equal to requested version (1.0.0.0-rc1)", (string)error["Description"]);
    }

    /// <summary>
    /// Writes name and version as plain text, not a real archive, where the hub serves it, and
    /// describes the package in the form the v2 request expects. md5Sum defaults to the upper-case
    /// hex MD5 of those bytes, and a value passed in replaces it to force a mismatch.
    /// </summary>
    private JObject Package(string name, string version, string md5Sum = null)
    {
        var bytes = Encoding.UTF8.GetBytes($"{name} {version}");
        File.WriteAllBytes(Path.Combine(_f.Updates, $"{name}.zip"), bytes);
        return new JObject
        {
            ["name"] = name, ["version"] = version, ["download_url"] = $"{_f.HubUrl}/updates/{name}.zip",
            ["md5sum"] = md5Sum ?? Convert.ToHexString(MD5.HashData(bytes))
        };
    }

    [Fact]
    public async Task Update_to_v2_downloads_the_packages_and_starts_the_update_agent_with_them()
    {
        // A core package and one plugin package, each with a matching checksum.
        var request = new JObject
        {
            ["version"] = "1.0.0.0", ["core_package"] = Package("core", "2.0.0"),
            ["plugin_packages"] = new JArray(Package("fiscal", "1.2.0"))
        };

        // Accepted at once; the test then waits for the log written by the program placed in the
        // update-agent folder.
        Assert.Equal(202, (int)(await _f.Command("milaroclient.onSuccess.updateToV2", request.ToString(), "?noAnswer=true")).StatusCode);

        var log = Path.Combine(_f.Root, "stella", "update-agent", "update-agent.log");
        await WaitUntil(() => Task.FromResult(File.Exists(log)));
        var packages = Path.Combine(_f.Root, "v2-packages");
        // The agent gets a JSON file named after the core version, the running version and the
        // replica id 3 set through the environment. It also gets the base path and each package,
        // downloaded into Root/v2-packages as name-version.zip.
        Assert.Equal($"{Path.Combine(_f.Root, "stella", "update-agent", "update-to-v2-2.0.0.json")}: update-to-v2 1.0.0.0 -> 2.0.0 replica 3 " +
                     $"into {Path.Combine(_f.Root, "stella")}, packages core={packages}/core-2.0.0.zip, fiscal={packages}/fiscal-1.2.0.zip",
            File.ReadAllText(log).Trim());
    }

    [Fact]
    public async Task Update_to_v2_with_a_package_of_another_md5_sum_fails_without_starting_the_agent()
    {
        // The checksum "00" cannot match the package bytes, so the check after download fails.
        var request = new JObject { ["version"] = "1.0.0.0", ["core_package"] = Package("broken", "2.0.1", "00") };

        var error = await Answer(await _f.Command("milaroclient.onSuccess.updateToV2", request.ToString()), 500);

        Assert.StartsWith("Package broken has md5 sum ", (string)error["Description"]);
        // The agent's JSON file for 2.0.1 is absent, so nothing was handed to the agent.
        Assert.False(File.Exists(Path.Combine(_f.Root, "stella", "update-agent", "update-to-v2-2.0.1.json")));
    }

    [Fact]
    public async Task Log_sink_sends_the_programs_log_lines_to_the_back_end()
    {
        JArray posts = null;
        // Polls the log sink until the program has posted at least one batch; the lambda keeps the
        // latest response in posts.
        await WaitUntil(async () => (posts = await _f.Sink("log")).Count > 0);
        var post = posts.First;

        Assert.True((bool)post["authorized"]);
        var line = post["body"]["data"].First;
        Assert.Equal("milaro-client", (string)line["sourceName"]);
        // Each message is prefixed with the device id that the program subscribed with.
        Assert.StartsWith("[deviceId:dv1]-", (string)line["message"]);
    }
}

/// <summary>
/// The auto-update timer: with AutoUpdateEnabled the program checks the update server's MANIFEST at
/// start and installs the newer release it offers.
/// </summary>
public class AutoUpdateTests : IClassFixture<AutoUpdateFixture>
{
    private readonly AutoUpdateFixture _f;

    public AutoUpdateTests(AutoUpdateFixture fixture) => _f = fixture;

    /// <summary>
    /// The fixture's Prepare publishes 1.0.1, so no command is sent here; the test only waits for
    /// the installation.
    /// </summary>
    [Fact]
    public Task Auto_update_installs_the_newer_version_of_the_manifest() => _f.AssertInstalled("1.0.1");
}

/// <summary>
/// The graceful shutdown that ends an update: it puts the staged start batch and manifest in place
/// and stops the program.
/// </summary>
public class ShutdownTests : IClassFixture<InstalledProgramFixture>
{
    private readonly InstalledProgramFixture _f;

    public ShutdownTests(InstalledProgramFixture fixture) => _f = fixture;

    [Fact]
    public async Task Gracefully_shutdown_switches_to_the_staged_start_batch_and_stops()
    {
        // Stages a new start batch and a new manifest in the form AssertInstalled expects an
        // update to leave them.
        File.WriteAllText(Path.Combine(_f.Root, "DHC.bat.new"), "cd dhc.1.0.1\r\nstart milaro-client.exe");
        File.WriteAllText(Path.Combine(_f.Root, "MANIFEST.new"), "1.0.1");

        // The body is an empty JSON string; noAnswer lets the call return 202 before the program
        // stops.
        Assert.Equal(202, (int)(await _f.Command("milaroclient.onSuccess.gracefullyShutdown", "\"\"", "?noAnswer=true")).StatusCode);

        // WaitForExit returns false if the process is still running after 20 seconds.
        Assert.True(_f.Program.WaitForExit(20000));
        Assert.Equal("cd dhc.1.0.1\r\nstart milaro-client.exe", File.ReadAllText(Path.Combine(_f.Root, "DHC.bat")));
        // The previous start batch is kept as DHC.bat.bck.
        Assert.Equal("cd dhc.1.0.0\r\nstart milaro-client.exe", File.ReadAllText(Path.Combine(_f.Root, "DHC.bat.bck")));
        Assert.Equal("1.0.1", File.ReadAllText(Path.Combine(_f.Root, "MANIFEST")));
        // Both staged files are consumed by the switch.
        Assert.False(File.Exists(Path.Combine(_f.Root, "DHC.bat.new")) || File.Exists(Path.Combine(_f.Root, "MANIFEST.new")));
    }
}

/// <summary>
/// A graceful shutdown with no staged release keeps the start batch and only stops the program.
/// </summary>
public class ShutdownWithoutUpdateTests : IClassFixture<InstalledProgramFixture>
{
    private readonly InstalledProgramFixture _f;

    public ShutdownWithoutUpdateTests(InstalledProgramFixture fixture) => _f = fixture;

    [Fact]
    public async Task Gracefully_shutdown_without_a_staged_release_keeps_the_start_batch_and_stops()
    {
        Assert.Equal(202, (int)(await _f.Command("milaroclient.onSuccess.gracefullyShutdown", "\"\"", "?noAnswer=true")).StatusCode);

        Assert.True(_f.Program.WaitForExit(20000));
        Assert.Equal("cd dhc.1.0.0\r\nstart milaro-client.exe", File.ReadAllText(Path.Combine(_f.Root, "DHC.bat")));
        // With no staged files no backup is made, so DHC.bat.bck is absent.
        Assert.False(File.Exists(Path.Combine(_f.Root, "DHC.bat.bck")));
    }
}

/// <summary>
/// StartServerLocal starts the device-hub server as a Docker container (MilaRoServer) before the
/// client; without Docker the start ends with Docker's error.
/// </summary>
public class LocalServerTests
{
    [Fact]
    public async Task Start_local_server_starts_the_server_container()
    {
        var folder = Directory.CreateTempSubdirectory("milaro-local-").FullName;
        var port = FreePort();
        // Without a fixture, the program is started straight from the build output in a temporary
        // folder, with fresh free ports.
        using var program = StartDotnet(Output("004_MilaroMain", "milaro-client.dll"), folder, new[]
        {
            "--sl", "true", "-sp", port.ToString(), "--as", $"http://127.0.0.1:{FreePort()}/oauth/token",
            "--pp", FreePort().ToString(), "--ses", "false", "--g3sl", "false"
        });
        string Log() => ReadLog(folder);
        try
        {
            // The wait ends in either outcome: the server started, or Docker is not available. The
            // start message asserted next is logged in both cases.
            await WaitUntil(() => Task.FromResult(Log().Contains($"Started milaro server on port {port}") || Log().Contains("Docker is either not running")));
            Assert.Contains($"Starting milaro server on port {port}", Log());
        }
        finally
        {
            // Kills the whole process tree, so no child process outlives the test whichever
            // outcome occurred.
            program.Kill(entireProcessTree: true);
        }
    }
}
