/*
 * Describes one file to download, with an optional hash and size. HasSha256 treats a blank hash as
 * absent and is not serialized.
 */
using System.Text.Json.Serialization;

namespace BrineNia.DownloadManager.Models;

public sealed class ManifestFile
{
    public string Name { get; set; } = "";
    public string Url { get; set; } = "";
    public string? Sha256 { get; set; }
    public long? Size { get; set; }

    [JsonIgnore]
    public bool HasSha256 => !string.IsNullOrWhiteSpace(Sha256);
}
