using System.IO.Compression;
using Newtonsoft.Json.Linq;
using Xunit;
using static Milaro.Tests.ProgramFixture;

namespace Milaro.Tests.Jobs;

/// <summary>
/// The program started as its start batch starts it: from the folder dhc.1.0.0 of an installation
/// (Root, holding DHC.bat and MANIFEST), so what the update jobs write to "../" stays in Root. The
/// device-hub stand-in serves Root/updates; the Wingesfar stand-in is placed in Root/wg/bin and the
/// update-agent stand-in in Root/stella/update-agent, where the settings given to the program point.
/// </summary>
public class InstalledProgramFixture : ProgramFixture
{
    public string Root => WorkingDirectory;
    public string Current => Path.Combine(Root, "dhc.1.0.0");
    public string HubUrl => $"http://127.0.0.1:{HubPort}";
    protected virtual bool AutoUpdate => false;
    protected override string ProgramDirectory => Current;

    protected override IDictionary<string, string> Environment => new Dictionary<string, string>
    {
        ["WingesfarConfiguration__Path"] = Path.Combine(Root, "wg"),
        ["UpdateConfiguration__Url"] = $"{HubUrl}/updates",
        ["UpdateConfiguration__AutoUpdateEnabled"] = AutoUpdate.ToString(),
        ["UpdateConfiguration__StellaBasePath"] = Path.Combine(Root, "stella"),
        ["AuthenticationConfiguration__ReplicaId"] = "3"
    };

    /// <summary>
    /// Offers a release of the given version on the update server (MANIFEST and zip); its program
    /// only records the arguments it was started with in started.txt.
    /// </summary>
    public void PublishVersion(string version)
    {
        var release = Directory.CreateDirectory(Path.Combine(Root, "release-" + version)).FullName;
        Directory.CreateDirectory(Path.Combine(release, "config"));
        File.WriteAllText(Path.Combine(release, "config", "authentication.json"), "{\"AuthenticationConfiguration\":{\"ReplicaId\":0}}");
        var program = Path.Combine(release, "milaro-client.exe");
        File.WriteAllText(program, "#!/bin/sh\necho \"$@\" > started.txt\n");
        File.SetUnixFileMode(program, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        ZipFile.CreateFromDirectory(release, Path.Combine(Updates, $"milaro-client-{version}.selfcontained.zip"));
        File.WriteAllText(Path.Combine(Updates, "MANIFEST"), version + "\n");
    }

    /// <summary>
    /// The release is unpacked beside the running version, started, and staged in the start batch.
    /// </summary>
    public async Task AssertInstalled(string version)
    {
        var folder = Path.Combine(Root, "dhc." + version);
        await WaitUntil(() => Task.FromResult(File.Exists(Path.Combine(folder, "started.txt")) && File.Exists(Path.Combine(Root, "MANIFEST.new"))));
        Assert.Equal("--wait-playground-port --start-local-server=false", File.ReadAllText(Path.Combine(folder, "started.txt")).Trim());
        Assert.Equal(4, (int)JObject.Parse(File.ReadAllText(Path.Combine(folder, "config", "authentication.json")))["AuthenticationConfiguration"]["ReplicaId"]);
        Assert.Equal($"cd dhc.{version}{System.Environment.NewLine}start milaro-client.exe", File.ReadAllText(Path.Combine(Root, "DHC.bat.new")));
        Assert.Equal(version, File.ReadAllText(Path.Combine(Root, "MANIFEST.new")));
    }

    private static void Place(string standIn, string folder)
    {
        Directory.CreateDirectory(folder);
        foreach (var file in Directory.GetFiles(Output(standIn, "")))
            File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
    }

    protected override void Prepare()
    {
        Directory.CreateDirectory(Path.Combine(Current, "config"));
        Directory.CreateDirectory(Updates);
        File.WriteAllText(Path.Combine(Root, "DHC.bat"), "cd dhc.1.0.0\r\nstart milaro-client.exe");
        File.WriteAllText(Path.Combine(Root, "MANIFEST"), "1.0.0.0");
        Place("stubs/Wingesfar", Path.Combine(Root, "wg", "bin"));
        Place("stubs/UpdateAgent", Path.Combine(Root, "stella", "update-agent"));
        if (AutoUpdate) PublishVersion("1.0.1");
    }
}

public class AutoUpdateFixture : InstalledProgramFixture
{
    protected override bool AutoUpdate => true;
}
