/*
 * Checks each file listed in a JSON download manifest against a folder and prints one status line
 * per file. A VerifiedFileCache in that folder lets files already recorded as verified skip
 * hashing. Other files that exist and have a manifest SHA-256 are hashed: a match is recorded, and
 * a mismatch drops any cached entry. Returns 1 when fewer than two arguments are given, and 0
 * after the loop.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading;
using BrineNia.DownloadManager.Models;
using BrineNia.DownloadManager.Services;

if (args.Length < 2)
{
    Console.WriteLine("Usage: VerifyDownload <manifest.json> <folder>");
    return 1;
}

var manifest = JsonSerializer.Deserialize<DownloadManifest>(File.ReadAllText(args[0]))!;
Console.WriteLine($"{manifest.ProductName} {manifest.Version}");

// The files lie in the manifest's cache subfolder when it gives one, and the cache file beside them.
var folder = Path.Combine(args[1], manifest.CacheSubDirectory ?? "");
var cache = new VerifiedFileCache(folder);
foreach (var file in manifest.Files)
{
    var path = Path.Combine(folder, file.Name);
    if (cache.IsVerified(file, path))
    {
        Console.WriteLine($"{file.Name}: verified before");
    }
    else if (File.Exists(path) && file.HasSha256)
    {
        await using var stream = File.OpenRead(path);
        var hash = Convert.ToHexString(await SHA256.HashDataAsync(stream));
        // Convert.ToHexString gives uppercase hex, so the manifest value is trimmed and compared
        // without regard to case.
        if (string.Equals(hash, file.Sha256!.Trim(), StringComparison.OrdinalIgnoreCase))
        {
            await cache.MarkVerifiedAsync(file, path, CancellationToken.None);
            Console.WriteLine($"{file.Name}: verified");
        }
        else
        {
            await cache.RemoveAsync(file.Name, CancellationToken.None);
            Console.WriteLine($"{file.Name}: SHA-256 mismatch");
        }
    }
    else
    {
        Console.WriteLine($"{file.Name}: not checked");
    }
}

return 0;
