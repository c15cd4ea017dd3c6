/*
 * Describes one download: product name and version, an optional cache subfolder, the files to
 * fetch, and the installer to run. The installer counts as successful when its exit code appears
 * in SuccessExitCodes, which by default holds only 0.
 */
using System.Collections.Generic;

namespace BrineNia.DownloadManager.Models;

public sealed class DownloadManifest
{
    public string ProductName { get; set; } = "BrineNia";
    public string Version { get; set; } = "1.0.0";
    public string? CacheSubDirectory { get; set; }
    public InstallerDefinition Installer { get; set; } = new();
    public List<ManifestFile> Files { get; set; } = [];
}

public sealed class InstallerDefinition
{
    public string FileName { get; set; } = "";
    public string? Arguments { get; set; }
    public int[] SuccessExitCodes { get; set; } = [0];
}
