/*
 * Updates the client side by side. A version zip is downloaded and unpacked into a sibling folder
 * named after it, and the current config is merged into it. The replica id is raised by one, older
 * version folders are deleted, the new executable is started, and a start batch and manifest
 * pointing at it are written. AutoUpdateMilaRoClient reads the remote MANIFEST first and only
 * proceeds when that version is newer. UpdateToV2 instead downloads core and plugin packages,
 * checks their md5 sums and passes them to the update agent. Paths are relative to the working
 * directory, with ParentFolder as its parent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Milaro.Functionalities.Contracts;
using Milaro.Functionalities.Models;
using Microsoft.Extensions.Logging;
using Milaro.Core.Common.Exceptions;
using Milaro.Core.Http;
using Milaro.Core.Update;
using Milaro.Core;
using Milaro.Core.Helpers;
using Milaro.Core.Models;

namespace Milaro.Functionalities.Services;

public class UpdateService : IDhcUpdater, IUpdaterV2
{
    private readonly MilaRoClientConfig _configuration;
    private readonly ILogger<UpdateService> _log;
    private readonly string _currentVersion;
    private readonly HttpDownloader _downloader;
    private readonly IUpdateAgentClient _updateAgentClient;
    private const string ParentFolder = "../";
    private const string MilaroClientExe = "milaro-client.exe";
    private const string FolderPrefix = "dhc.";
    private const string V2PackagesFolder = "v2-packages";

    public UpdateService(ILogger<UpdateService> log, HttpClient httpClient, MilaRoClientConfig configuration, IUpdateAgentClient updateAgentClient)
    {
        _updateAgentClient = updateAgentClient;
        // HttpClient only allows Timeout to be changed before its first request, so this expects a
        // client that has not been used yet.
        httpClient.Timeout = TimeSpan.FromSeconds(300);
        _log = log;
        _configuration = configuration;
        _currentVersion = _configuration.Version;
        _downloader = new HttpDownloader(httpClient);
    }

    public void UpdateMilaRoClient(UpdateDto updateDto)
    {
        // Equal or older versions are rejected here, before anything is downloaded.
        if (!DhcNeedsToUpdate(updateDto.Version))
        {
            throw new DhUpdateException($"Current version ({_currentVersion}) is greater or equal to requested version ({updateDto.Version})");
        }
        
        //DOWNLOAD NEW VERSION
        var zipFilename = DownloadNewVersion(updateDto);

        //UNZIP
        var newVersionFolder = Path.GetFileNameWithoutExtension(zipFilename);
        // For example, the zip dhc.2.3.1.zip gives the folder dhc.2.3.1, which is extracted to
        // ../dhc.2.3.1 beside the running version's folder.
        var extractionPath = Path.Combine(ParentFolder, newVersionFolder);
        // Every later step edits files inside extractionPath, so extraction comes first. The
        // replica id is raised after the config merge, so the merged authentication file carries
        // the new value.
        ExtractZipTo(zipFilename, extractionPath);

        //COPY CONFIG
        MergeConfigFiles(extractionPath);

        //RAISE REPLICAID
        RaiseReplicaId(extractionPath);
        
        //CLEAN OLDER VERSIONS
        CleanOldMilaRoClient();
        
        //INIT NEW VERSION
        StartNewVersion(extractionPath);
        
        //CREATE HEAD FOR START BATCH
        WriteNewStartBatch(newVersionFolder, updateDto);
    }

    /// <summary>
    /// Downloads the v2 packages, checks their md5 sums and hands them to the update agent, which
    /// installs them; the request's Version is the running v1 version.
    /// </summary>
    public void UpdateToV2(V2UpdateRequestDto requestDto)
    {
        var packagesFolder = Path.GetFullPath(Path.Combine(ParentFolder, V2PackagesFolder));
        Directory.CreateDirectory(packagesFolder);
        // The core package comes first, followed by any plugin packages, and a null plugin list
        // counts as empty. Each package is downloaded and checked as the list is built, so a
        // checksum mismatch throws before the agent is called.
        var packages = new[] { requestDto.CorePackage }.Concat(requestDto.PluginPackages ?? new List<V2PackageRef>())
            .Select(package => new AgentPackageRef { Name = package.Name, LocalPath = DownloadPackage(package, packagesFolder) })
            .ToList();

        // The current working directory is passed as the source installation. The core package's
        // version becomes the target version.
        _updateAgentClient.ExecuteUpdate(new AgentUpdateCommand
        {
            CurrentReplicaId = _configuration.AuthenticationConfiguration.ReplicaId,
            SourceFolder = Environment.CurrentDirectory,
            SourceVersion = requestDto.Version,
            TargetVersion = requestDto.CorePackage.Version,
            DestinationBase = _configuration.UpdateConfiguration.StellaBasePath,
            Packages = packages
        });
    }

    private string DownloadPackage(V2PackageRef package, string packagesFolder)
    {
        _log.LogInformation($"Downloading package {package.Name} {package.Version} from {package.DownloadUrl}");
        var bytes = _downloader.Download(package.DownloadUrl).GetBytes();
        // Convert.ToHexString produces uppercase hex, so the comparison below ignores case and
        // also accepts lowercase sums.
        var md5Sum = Convert.ToHexString(MD5.HashData(bytes));
        // A null or empty expected sum skips the comparison entirely.
        if (!string.IsNullOrEmpty(package.Md5Sum) && !md5Sum.Equals(package.Md5Sum, StringComparison.OrdinalIgnoreCase))
        {
            throw new DhUpdateException($"Package {package.Name} has md5 sum {md5Sum}, expected {package.Md5Sum}");
        }

        // For example, package core at version 2.0.0 is saved as core-2.0.0.zip, and an existing
        // file with that name is overwritten.
        var localPath = Path.Combine(packagesFolder, $"{package.Name}-{package.Version}.zip");
        File.WriteAllBytes(localPath, bytes);
        return localPath;
    }

    public void AutoUpdateMilaRoClient()
    {
        _log.LogInformation("Check for updates for MilaRo Client");
        try
        {
            var remoteVersionDto = RetrieveLastVersionDto();
            if (!DhcNeedsToUpdate(remoteVersionDto.Version))
            {
                _log.LogInformation($"Current version ({_currentVersion}) is greater or equal to available remote version ({remoteVersionDto.Version})");
                return;
            }

            UpdateMilaRoClient(remoteVersionDto);
        }
        catch (Exception e)
        {
            // Failures from the manifest fetch or any update step are logged by message only and
            // not rethrown, so this method does not throw to its caller.
            _log.LogError(e.Message);
        }
    }

    private void StartNewVersion(string extractionPath)
    {
        _log.LogInformation("starting the new version of dhc from " + extractionPath);
        // The new client runs from its own folder with --wait-playground-port and
        // --start-local-server=false. This method does not wait for it.
        Process? newProcess = Process.Start(new ProcessStartInfo(Path.Combine(extractionPath, MilaroClientExe))
        {
            WorkingDirectory = extractionPath,
            CreateNoWindow = true,
            Arguments = "--wait-playground-port --start-local-server=false"
        });
        // Process.Start returns null when no new process was started. This is only logged, and
        // UpdateMilaRoClient still goes on to write the start batch.
        if (newProcess == null)
        {
            _log.LogError("unknown error while starting dhc from " + extractionPath);
            return;
        }

        _log.LogInformation($"started the new version of dhc from {extractionPath} with PID {newProcess.Id}");
    }
    
    private void WriteNewStartBatch(string newVersionFolder, UpdateDto updateDto)
    {
        _log.LogInformation("updating start batch");
        // The batch changes into the new folder and starts its executable, e.g. "cd dhc.2.3.1"
        // then "start milaro-client.exe". The manifest file receives the bare version string.
        File.WriteAllText(Path.Combine(ParentFolder, Constants.DhcBatchNewVersionName),StartBatch(newVersionFolder), Encoding.ASCII);
        _log.LogInformation("updated start batch");
        _log.LogInformation("updating manifest");
        File.WriteAllText(Path.Combine(ParentFolder, Constants.DhcNewManifestName), updateDto.Version, Encoding.ASCII);
        _log.LogInformation("updated manifest");
    }

    private static string StartBatch(string newVersionFolder) => $"cd {newVersionFolder}{Environment.NewLine}start {MilaroClientExe}";

    private void RaiseReplicaId(string extractionPath)
    {
        // The new installation gets the running id plus one, e.g. 7 becomes 8. Only the file in
        // extractionPath is written, so the running config keeps its own id.
        var newReplicaId = _configuration.AuthenticationConfiguration.ReplicaId + 1;
        JsonHelper.Set(Path.Combine(extractionPath, Constants.ConfigDirectory, Constants.AuthenticationConfigFile), "AuthenticationConfiguration.ReplicaId", newReplicaId);
        _log.LogInformation($"ReplicaId raised to {newReplicaId}");
    }

    private void MergeConfigFiles(string extractionPath)
    {
        var mergingPath = Path.Combine(extractionPath, Constants.ConfigDirectory);

        _log.LogInformation("Merging configurations from config into "+mergingPath);
        // The source is the running installation's config directory, resolved against the current
        // working directory.
        JsonHelper.MergeDir(Constants.ConfigDirectory, mergingPath);
        _log.LogInformation("Merged configurations from config into "+mergingPath);
    }

    private void ExtractZipTo(string zipFilename, string extractionPath)
    {
        _log.LogInformation("Unzipping "+zipFilename+" into "+extractionPath);
        Zip.UnzipTo(zipFilename, extractionPath);
        // The zip is deleted only after a successful extraction. If unzipping throws, the zip
        // stays on disk.
        File.Delete(zipFilename);
        _log.LogInformation("Unzipped "+zipFilename+" into "+extractionPath);
    }

    private string DownloadNewVersion(UpdateDto updateDto)
    {
        var url = updateDto.DownloadPath;
        _log.LogInformation("Downloading file from "+url);
        var downloadResult = _downloader.Download(url);
        _log.LogInformation("Downloaded file from "+url);

        // The zip is saved in the current directory as e.g. dhc.2.3.1.zip. The dhc. prefix carries
        // over to the folder name, which is how RetrieveOlderDhcDirectories finds version folders.
        var zipFilename = FolderPrefix+updateDto.Version+".zip";
        downloadResult.SaveTo(zipFilename);
        _log.LogInformation("Saved file from "+url+" to "+zipFilename);
        return zipFilename;
    }

    private bool DhcNeedsToUpdate(string incomingVersion)
    {
        var parseIncomingResult = DhcVersion.Of(incomingVersion);
        // True only when incoming is strictly greater, e.g. 2.3.1 against 2.3.0. If incoming fails
        // to parse, the current version is not parsed, and either parse error goes to ThrowIfError
        // instead of a comparison.
        return parseIncomingResult.SelectMany(incoming => DhcVersion.Of(_currentVersion), (incoming, current) => incoming > current).ThrowIfError();
    }

    private UpdateDto RetrieveLastVersionDto()
    {
        var versionUrl = _configuration.UpdateConfiguration.Url+"/MANIFEST";
        var downloadResult = _downloader.Download(versionUrl);
        var manifest = Encoding.UTF8.GetString(downloadResult.GetBytes());
        // Strips every CR and LF, so a trailing newline in the manifest does not break version
        // parsing or the download URL built from it.
        manifest = Regex.Replace(manifest, @"\r\n?|\n", string.Empty);
        if (DhcVersion.Of(manifest).IsLeft)
        {
            throw new Exception("Impossible to retrieve last version available for MilaRoClient");
        }
        // For example, a manifest of 2.3.1 yields the path
        // Url/milaro-client-2.3.1.selfcontained.zip.
        return new UpdateDto()
        {
            DownloadPath = _configuration.UpdateConfiguration.Url+"/milaro-client-"+manifest+".selfcontained.zip",
            Version = manifest
        };
    }

    private static List<DirectoryInfo> RetrieveOlderDhcDirectories()
    {
        var currentDirectory = Path.GetFullPath(ParentFolder);
        var dirsWithVersion = new List<KeyValuePair<DhcVersion, DirectoryInfo>>();

        var dirs = Directory.GetDirectories(currentDirectory).Map(x => new DirectoryInfo(x));
        foreach (var dir in dirs)
        {
            if (dir.Name.StartsWith(FolderPrefix))
            {
                // Replace removes every occurrence of the prefix, e.g. dhc.2.3.1 becomes 2.3.1.
                // Folders whose remainder does not parse are skipped.
                var parseResult = DhcVersion.Of(dir.Name.Replace(FolderPrefix, string.Empty));
                if (parseResult.IsLeft) continue;
                dirsWithVersion.Add(new KeyValuePair<DhcVersion, DirectoryInfo>(parseResult.Case as DhcVersion, dir));
            }
        }

        dirsWithVersion = dirsWithVersion.OrderBy(x => x.Key).ToList();

        // Keeps the two highest versions, usually the new one and the running one. For example,
        // folders 1.0, 1.1, 2.0 and 2.1 leave only 1.0 and 1.1 for deletion, and with two or fewer
        // folders nothing is returned.
        dirsWithVersion = dirsWithVersion.SkipLast(2).ToList();
        return dirsWithVersion.Map(x => x.Value).ToList();
    }
    private void CleanOldMilaRoClient()
    {
        _log.LogInformation("Check for clean older MilaRo Client directories");
        var olderDirectories = RetrieveOlderDhcDirectories();
        foreach (var dir in olderDirectories)
        {
            _log.LogInformation("Cleaning older directory: "+dir.FullName);
            // Deletes recursively. An exception here stops the cleanup and the rest of
            // UpdateMilaRoClient.
            dir.Delete(true);
        }
    }
}
