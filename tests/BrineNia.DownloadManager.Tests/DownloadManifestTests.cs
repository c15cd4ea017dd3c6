/*
 * Checks how DownloadManifest maps to and from JSON with System.Text.Json. A full document fills
 * product, installer and file fields. SuccessExitCodes falls back to [0] when the installer omits
 * it, and HasSha256 stays out of serialized output.
 */
using System.Text.Json;
using BrineNia.DownloadManager.Models;
using Xunit;

namespace BrineNia.DownloadManager.Tests;

public sealed class DownloadManifestTests
{
    [Fact]
    public void Json_FillsManifestInstallerAndFiles()
    {
        const string json = """
            {
              "ProductName": "Sample", "Version": "2.1.0", "CacheSubDirectory": "cache",
              "Installer": { "FileName": "setup.exe", "Arguments": "/quiet", "SuccessExitCodes": [0, 3010] },
              "Files": [ { "Name": "setup.exe", "Url": "https://example.test/setup.exe", "Sha256": "ab12", "Size": 42 } ]
            }
            """;

        var manifest = JsonSerializer.Deserialize<DownloadManifest>(json)!;

        Assert.Equal("Sample", manifest.ProductName);
        Assert.Equal("2.1.0", manifest.Version);
        Assert.Equal("cache", manifest.CacheSubDirectory);
        Assert.Equal("/quiet", manifest.Installer.Arguments);
        // Exact equality with [0, 3010] shows the listed codes replace the default instead of
        // adding to it.
        Assert.Equal([0, 3010], manifest.Installer.SuccessExitCodes);
        var file = Assert.Single(manifest.Files);
        Assert.Equal("https://example.test/setup.exe", file.Url);
        Assert.Equal(42, file.Size);
        // The short "ab12" still counts, so HasSha256 does not need a full-length digest.
        Assert.True(file.HasSha256);
    }

    [Fact]
    public void SuccessExitCodes_DefaultToZero()
    {
        // Only the installer file name is present, and deserializing must still succeed.
        var manifest = JsonSerializer.Deserialize<DownloadManifest>("""{ "Installer": { "FileName": "setup.exe" } }""")!;

        Assert.Equal([0], manifest.Installer.SuccessExitCodes);
    }

    [Fact]
    public void HasSha256_IsNotWritten()
    {
        var json = JsonSerializer.Serialize(new ManifestFile { Name = "a.bin", Sha256 = "ab12" });

        Assert.DoesNotContain("HasSha256", json);
    }
}
