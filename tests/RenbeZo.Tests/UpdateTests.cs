using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Serialization;
using UpdateDepend.Common.Download;
using UpdateDepend.Models.Download;
using UpdateDetection.Common;
using UpdateDetection.Enum;
using UpdateDetection.Model;
using Xunit;

namespace RenbeZo.Tests
{
    /// <summary>
    /// The update check of 006 and 004's download helper against the stand-in. UpdateDetectionHelper itself can't be loaded under
    /// Mono (its field updateWindow is a WPF Window), so the check's steps are run here as its GetTokenInfo, GetVersion and
    /// GetUpdateUrl make them, through 006's own UpdateConfig, WebRequestHelper, UrlHelper and SerializeHelper.
    /// </summary>
    [Collection("server")]
    public class UpdateTests
    {
        private readonly ServerFixture server;

        public UpdateTests(ServerFixture server)
        {
            this.server = server;
        }

        private static string DeadUrl()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return "http://127.0.0.1:" + port;
        }

        /// <summary>
        /// Writes Config\UpdateConfig.xml under the program folder and asks as the check does; returns the update service's reply.
        /// </summary>
        private static JsonUpdateStatusInfo Check(string url, string address, string version)
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config");
            Directory.CreateDirectory(dir);
            using (var file = File.Create(Path.Combine(dir, "UpdateConfig.xml")))
            {
                new XmlSerializer(typeof(UpdateConfigInfo)).Serialize(file, new UpdateConfigInfo
                {
                    Address = address, ProductCode = "RenbeZo", ProVersionCode = version, DependProductCode = "Platform",
                    DependProVersionCode = "1", IsRemine = "false", RemineVersion = ""
                });
            }
            UpdateConfig.Instance.Clear();
            UpdateConfigInfo config = UpdateConfig.Instance.Config;
            string fullUrl;
            var pars = new Hashtable { ["client_id"] = "YOUR_CLIENT_ID", ["client_secret"] = "YOUR_CLIENT_SECRET", ["grant_type"] = "password" };
            string token = SerializeHelper.JsonDeserialize<JsonAccessTokenInfo>(WebRequestHelper.QueryStrGetWebService(url, "oauth/token.htm", out fullUrl, pars, false, false)).TokenValue;
            pars = new Hashtable { ["version"] = string.Empty, ["access_token"] = token };
            var platform = SerializeHelper.JsonDeserialize<JsonVersionInfo>(WebRequestHelper.QueryStrGetWebService(url, "third/version/getCurrentVersion.htm", out fullUrl, pars, false, true));
            Assert.Equal(1, platform.Status);
            string infoUrl = UrlHelper.GetUpdateInfoUrl(config.Address, config.ProductCode, config.ProVersionCode, config.DependProductCode, platform.Version, config.DependProVersionCode);
            return SerializeHelper.JsonDeserialize<JsonUpdateStatusInfo>(WebRequestHelper.HttpGet(infoUrl));
        }

        [Fact]
        public void CurrentVersionHasNothingToDo()
        {
            Assert.Equal(JsonUpdateStatus.NoRefresh, Check(server.Url, server.Url, "1000").Status);
        }

        [Fact]
        public void NewerVersionIsOfferedWithItsDownloadAddress()
        {
            var info = Check(server.Url, server.Url, "900");
            Assert.Equal(JsonUpdateStatus.Success, info.Status);
            Assert.Equal("1000", info.Result.NewesProVersionCode);
            Assert.False(info.Result.IsMustUpdate);
            Assert.True(info.Result.FileSize > 0);
            // The address StartUpdateExe hands to Update.exe.
            Assert.Equal(server.Url + "/update/downloadFile.htm?attachmentId=" + info.Result.AttachmentId,
                UrlHelper.GetDownloadFileUrl(UpdateConfig.Instance.Config.Address, info.Result.AttachmentId));
        }

        [Fact]
        public void UnreachableServerFailsTheFirstStep()
        {
            // CheckUpdate catches this at the token step and reports GetDependVersionError (the program may not run).
            var e = Assert.Throws<WebException>(() => Check(DeadUrl(), DeadUrl(), "1000"));
            Assert.Equal(WebExceptionStatus.ConnectFailure, e.Status);
        }

        private static DownloadCompletedEventArgs Download(string address, string fileName, long fileSize, List<DownloadProgressEventArgs> progress)
        {
            DownloadCompletedEventArgs result = null;
            var done = new ManualResetEventSlim();
            IDownloadHelper helper = new HttpDownloadNew();
            helper.DownloadProgress += (s, e) => { lock (progress) progress.Add(e); };
            helper.DownloadCompleted += (s, e) => { result = e; done.Set(); };
            helper.StartDownload(address, fileName, fileSize);
            Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
            return result;
        }

        [Fact]
        public void OfferedPackageDownloadsWithProgress()
        {
            var info = Check(server.Url, server.Url, "900");
            string address = UrlHelper.GetDownloadFileUrl(server.Url, info.Result.AttachmentId);
            string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".zip");
            var progress = new List<DownloadProgressEventArgs>();
            try
            {
                var done = Download(address, fileName, info.Result.FileSize, progress);
                Assert.Equal(DownloadStatus.Success, done.Status);
                Assert.Equal(fileName, done.FileName);
                Assert.Equal(info.Result.FileSize, new FileInfo(fileName).Length);
                Assert.NotEmpty(progress);
                Assert.All(progress, p => Assert.Equal(info.Result.FileSize, p.FileSize));

                var missing = Download(UrlHelper.GetDownloadFileUrl(server.Url, "none"), fileName, info.Result.FileSize, new List<DownloadProgressEventArgs>());
                Assert.Equal(DownloadStatus.Fail, missing.Status);
            }
            finally
            {
                File.Delete(fileName);
            }
        }
    }
}
