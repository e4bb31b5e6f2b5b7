/*
 * Contract for a downloader started with an address, target file name and expected size, steered
 * by pause and cancel flags, and reporting through progress and completion events.
 */
namespace UpdateDepend.Models.Download
{
    public delegate void DownloadCompletedHandel(object sender, DownloadCompletedEventArgs arg);

    public delegate void DownloadProgressHandel(object sender, DownloadProgressEventArgs arg);

    public interface IDownloadHelper
    {
        bool IsCancelDownload { get; set; }

        bool IsPauseDownload { get; set; }

        event DownloadCompletedHandel DownloadCompleted;

        event DownloadProgressHandel DownloadProgress;

        void StartDownload(string address, string fileName, long fileSize);
    }
}
