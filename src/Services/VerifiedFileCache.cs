/*
 * Records which downloaded files have been marked verified against their expected SHA-256. Entries
 * are keyed case-insensitively by manifest file name and loaded from a JSON file in the cache
 * directory at construction. Each change rewrites the whole file. A file counts as verified only
 * while the expected hash, the file length and the last-write time all match the recorded entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using BrineNia.DownloadManager.Models;

namespace BrineNia.DownloadManager.Services;

public sealed class VerifiedFileCache
{
    private const string CacheFileName = ".ralvedor-verified-files.json";
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = true,
        DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull
    };

    private readonly string _cacheFilePath;
    private readonly Dictionary<string, VerifiedFileEntry> _entries;

    public VerifiedFileCache(string cacheDirectory)
    {
        _cacheFilePath = Path.Combine(cacheDirectory, CacheFileName);
        _entries = Load(_cacheFilePath);
    }

    /// <summary>
    /// A manifest with no hash never counts as verified. If a recorded file is later overwritten,
    /// its last-write time changes, so this returns false even when the name and hash still match.
    /// </summary>
    public bool IsVerified(ManifestFile manifestFile, string filePath)
    {
        if (!manifestFile.HasSha256 || !File.Exists(filePath))
        {
            return false;
        }

        var fileInfo = new FileInfo(filePath);
        if (!_entries.TryGetValue(manifestFile.Name, out var entry))
        {
            return false;
        }

        // The hash is trimmed to match the trimmed value that MarkVerifiedAsync stores, and letter
        // case is ignored.
        return string.Equals(entry.Sha256, manifestFile.Sha256!.Trim(), StringComparison.OrdinalIgnoreCase) &&
               entry.Size == fileInfo.Length &&
               entry.LastWriteTimeUtcTicks == fileInfo.LastWriteTimeUtc.Ticks;
    }

    /// <summary>
    /// Stores the manifest's expected hash together with the file's current length and timestamp.
    /// It computes no hash itself.
    /// </summary>
    public async Task MarkVerifiedAsync(ManifestFile manifestFile, string filePath, CancellationToken cancellationToken)
    {
        if (!manifestFile.HasSha256 || !File.Exists(filePath))
        {
            return;
        }

        var fileInfo = new FileInfo(filePath);
        _entries[manifestFile.Name] = new VerifiedFileEntry
        {
            Name = manifestFile.Name,
            Sha256 = manifestFile.Sha256!.Trim(),
            Size = fileInfo.Length,
            LastWriteTimeUtcTicks = fileInfo.LastWriteTimeUtc.Ticks,
            VerifiedAtUtc = DateTime.UtcNow
        };

        await SaveAsync(cancellationToken);
    }

    public async Task RemoveAsync(string fileName, CancellationToken cancellationToken)
    {
        if (_entries.Remove(fileName))
        {
            await SaveAsync(cancellationToken);
        }
    }

    private async Task SaveAsync(CancellationToken cancellationToken)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(_cacheFilePath) ?? ".");
        // FileMode.Create truncates the file, so it holds exactly the current entries, sorted by
        // name.
        await using var stream = new FileStream(_cacheFilePath, FileMode.Create, FileAccess.Write, FileShare.None);
        await JsonSerializer.SerializeAsync(stream, _entries.Values.OrderBy(e => e.Name).ToList(), JsonOptions, cancellationToken);
    }

    /// <summary>
    /// Blank names are dropped, and names that differ only in case collapse to the last one in the
    /// file. A missing, unreadable or malformed file yields an empty cache instead of an error.
    /// </summary>
    private static Dictionary<string, VerifiedFileEntry> Load(string path)
    {
        try
        {
            if (!File.Exists(path))
            {
                return new Dictionary<string, VerifiedFileEntry>(StringComparer.OrdinalIgnoreCase);
            }

            var json = File.ReadAllText(path);
            var entries = JsonSerializer.Deserialize<List<VerifiedFileEntry>>(json, JsonOptions) ?? [];
            return entries
                .Where(e => !string.IsNullOrWhiteSpace(e.Name))
                .GroupBy(e => e.Name, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.Last(), StringComparer.OrdinalIgnoreCase);
        }
        catch
        {
            return new Dictionary<string, VerifiedFileEntry>(StringComparer.OrdinalIgnoreCase);
        }
    }

    private sealed class VerifiedFileEntry
    {
        public string Name { get; set; } = "";
        public string Sha256 { get; set; } = "";
        public long Size { get; set; }
        public long LastWriteTimeUtcTicks { get; set; }
        public DateTime VerifiedAtUtc { get; set; }
    }
}
