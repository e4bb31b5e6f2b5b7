/*
 * Event data for downloads: a completion notice with status, hint text and file name, and a
 * progress report. In the report, most numeric values sit beside a string form for display.
 * Nothing here computes or links the two, so whoever raises the event must keep each pair
 * consistent.
 */
using System;

namespace UpdateDepend.Models.Download
{
    public class DownloadCompletedEventArgs : EventArgs
    {
        public DownloadStatus Status { get; set; }

        public string Hint { get; set; }

        public string FileName { get; set; }
    }

    public class DownloadProgressEventArgs : EventArgs
    {
        public long FileSize { get; set; }
        public string FileSizeStr { get; set; }
        public long DownloadSize { get; set; }
        public string DownloadSizeStr { get; set; }
        public string DownloadSpeed { get; set; }
        public long DownloadTime { get; set; }
        public string DownloadTimeStr { get; set; }
        public int DownloadPercent { get; set; }
        public long RemainTime { get; set; }
        public string RemainTimeStr { get; set; }
        public long TotalTime { get; set; }
        public string TotalTimeStr { get; set; }
    }
}
