/*
 * Holds the outcomes offered by the cancel-download dialog.
 */
namespace BrineNia.DownloadManager.ViewModels;

public enum CancelDownloadChoice
{
    ContinueDownload,
    CancelAndKeepCache,
    CancelAndDeleteCache
}
