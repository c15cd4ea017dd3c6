/*
 * Runs VerifiedFileCache against a fresh temporary folder per test, holding one small Setup.exe,
 * which Dispose deletes with its contents. The tests show that a verified mark survives into a new
 * cache on the same folder. Changing the manifest hash, the file's last write time or its size
 * voids the mark. Files without a hash and removed entries are not verified, names and hashes
 * match ignoring case, and a corrupt cache file loads as empty.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using BrineNia.DownloadManager.Models;
using BrineNia.DownloadManager.Services;
using Xunit;

namespace BrineNia.DownloadManager.Tests;

public sealed class VerifiedFileCacheTests : IDisposable
{
    private const string Hash = "ABCDEF0123456789";
    private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
    private readonly string _filePath;
    private readonly ManifestFile _manifestFile = new() { Name = "Setup.exe", Sha256 = Hash };

    public VerifiedFileCacheTests()
    {
        _filePath = Path.Combine(_folder, "Setup.exe");
        File.WriteAllText(_filePath, "installer");
    }

    public void Dispose() => Directory.Delete(_folder, true);

    [Fact]
    public async Task MarkedFile_IsVerifiedByNewCacheOnSameFolder()
    {
        await new VerifiedFileCache(_folder).MarkVerifiedAsync(_manifestFile, _filePath, CancellationToken.None);

        Assert.True(new VerifiedFileCache(_folder).IsVerified(_manifestFile, _filePath));
    }

    [Fact]
    public async Task ChangedFileOrManifestHash_IsNotVerified()
    {
        var cache = new VerifiedFileCache(_folder);
        await cache.MarkVerifiedAsync(_manifestFile, _filePath, CancellationToken.None);

        Assert.False(cache.IsVerified(new ManifestFile { Name = "Setup.exe", Sha256 = "0000" }, _filePath));

        // Moving the last write time back five minutes keeps content and size but still voids the
        // mark.
        File.SetLastWriteTimeUtc(_filePath, File.GetLastWriteTimeUtc(_filePath).AddMinutes(-5));
        Assert.False(cache.IsVerified(_manifestFile, _filePath));

        await cache.MarkVerifiedAsync(_manifestFile, _filePath, CancellationToken.None);
        var lastWrite = File.GetLastWriteTimeUtc(_filePath);
        File.WriteAllText(_filePath, "installer, longer");
        // Restoring the old timestamp leaves size as the only change, so this failure shows length
        // is checked too.
        File.SetLastWriteTimeUtc(_filePath, lastWrite);
        Assert.False(cache.IsVerified(_manifestFile, _filePath));
    }

    [Fact]
    public async Task RemovedEntryOrMissingHash_IsNotVerified()
    {
        var cache = new VerifiedFileCache(_folder);
        var noHash = new ManifestFile { Name = "Readme.txt" };
        // Marking a file that has no Sha256 does not throw, but it leaves the file unverified.
        await cache.MarkVerifiedAsync(noHash, _filePath, CancellationToken.None);
        Assert.False(cache.IsVerified(noHash, _filePath));

        await cache.MarkVerifiedAsync(_manifestFile, _filePath, CancellationToken.None);
        Assert.False(cache.IsVerified(new ManifestFile { Name = "Setup.exe" }, _filePath));

        await cache.RemoveAsync("Setup.exe", CancellationToken.None);
        Assert.False(cache.IsVerified(_manifestFile, _filePath));
        // A fresh cache on the same folder also misses the entry, so removal is persisted.
        Assert.False(new VerifiedFileCache(_folder).IsVerified(_manifestFile, _filePath));
    }

    [Fact]
    public async Task Names_MatchRegardlessOfCase()
    {
        await new VerifiedFileCache(_folder).MarkVerifiedAsync(_manifestFile, _filePath, CancellationToken.None);

        var upperCase = new ManifestFile { Name = "SETUP.EXE", Sha256 = Hash.ToLowerInvariant() };
        Assert.True(new VerifiedFileCache(_folder).IsVerified(upperCase, _filePath));
    }

    [Fact]
    public async Task UnreadableCacheFile_StartsEmpty()
    {
        await new VerifiedFileCache(_folder).MarkVerifiedAsync(_manifestFile, _filePath, CancellationToken.None);
        // Takes the first .json file in the folder as the cache file. Overwriting it with broken
        // JSON must not make loading throw.
        File.WriteAllText(Directory.GetFiles(_folder, "*.json")[0], "{ not json");

        Assert.False(new VerifiedFileCache(_folder).IsVerified(_manifestFile, _filePath));
    }
}
