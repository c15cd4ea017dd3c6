/*
 * Modal dialog that asks what to do about a download being cancelled. The caller reads Choice
 * after ShowDialog returns, because setting DialogResult closes the window.
 */
using System.Windows;
using BrineNia.DownloadManager.ViewModels;

namespace BrineNia.DownloadManager.Dialogs;

public partial class CancelDownloadDialog : Window
{
    public CancelDownloadDialog()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The default is to continue, so closing the window without pressing a button leaves the
    /// download running.
    /// </summary>
    public CancelDownloadChoice Choice { get; private set; } = CancelDownloadChoice.ContinueDownload;

    private void DeleteFilesButton_Click(object sender, RoutedEventArgs e)
    {
        Choice = CancelDownloadChoice.CancelAndDeleteCache;
        DialogResult = true;
    }

    private void KeepFilesButton_Click(object sender, RoutedEventArgs e)
    {
        Choice = CancelDownloadChoice.CancelAndKeepCache;
        DialogResult = true;
    }

    private void BackButton_Click(object sender, RoutedEventArgs e)
    {
        Choice = CancelDownloadChoice.ContinueDownload;
        DialogResult = false;
    }
}
