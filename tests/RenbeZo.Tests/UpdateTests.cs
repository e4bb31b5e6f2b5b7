/*
 * Fetches the package the fixture's server offers through the download helper HttpDownloadNew and
 * compares the saved file with the same bytes fetched directly by WebClient. It then checks that
 * an unknown attachment id ends in Fail. Download wraps the event-based helper: it collects
 * progress, keeps the completion arguments and blocks the caller for up to 30 seconds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using UpdateDepend.Common.Download;
using UpdateDepend.Models.Download;
using Xunit;

namespace RenbeZo.Tests
{
    /// <summary>
    /// UpdateDepend.Common's download helper fetching the update package that the stand-in offers. The update check itself
    /// (UpdateDetectionHelper) can't be loaded under Mono: its field updateWindow is a WPF Window.
    /// </summary>
    [Collection("server")]
    public class UpdateTests
    {
        private readonly ServerFixture server;

        public UpdateTests(ServerFixture server)
        {
            this.server = server;
        }

        private static DownloadCompletedEventArgs Download(string address, string fileName, long fileSize, List<DownloadProgressEventArgs> progress)
        {
            DownloadCompletedEventArgs result = null;
            var done = new ManualResetEventSlim();
            IDownloadHelper helper = new HttpDownloadNew();
            // Progress events are appended under a lock because they may be raised on another
            // thread than the waiting test.
            helper.DownloadProgress += (s, e) => { lock (progress) progress.Add(e); };
            helper.DownloadCompleted += (s, e) => { result = e; done.Set(); };
            helper.StartDownload(address, fileName, fileSize);
            // A download that never completes fails the test after 30 seconds instead of hanging
            // it.
            Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
            return result;
        }

        [Fact]
        public void OfferedPackageDownloadsWithProgress()
        {
            string address = server.Url + "/update/downloadFile.htm?attachmentId=renbezo-1000";
            // The direct fetch supplies both the expected bytes and the fileSize passed to the
            // helper.
            byte[] package = new WebClient().DownloadData(address);
            string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".zip");
            var progress = new List<DownloadProgressEventArgs>();
            try
            {
                var done = Download(address, fileName, package.Length, progress);
                Assert.Equal(DownloadStatus.Success, done.Status);
                Assert.Equal(fileName, done.FileName);
                Assert.Equal(package, File.ReadAllBytes(fileName));
                Assert.NotEmpty(progress);
                // Every progress event should report the full size that was passed in.
                Assert.All(progress, p => Assert.Equal(package.Length, p.FileSize));

                // Reuses the same target file name, so the finally block's single delete also
                // covers this second attempt.
                var missing = Download(server.Url + "/update/downloadFile.htm?attachmentId=none", fileName, package.Length, new List<DownloadProgressEventArgs>());
                Assert.Equal(DownloadStatus.Fail, missing.Status);
            }
            finally
            {
                // The temporary file is removed even when an assertion fails.
                File.Delete(fileName);
            }
        }
    }
}
