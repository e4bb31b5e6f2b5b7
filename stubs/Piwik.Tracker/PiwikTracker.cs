// Stand-in for the Piwik (Matomo) tracking client, which no package registry here serves.
// It holds only the members CommonHelper.PiwikHelper calls. A page view is sent as a plain GET
// to the tracker address; the statistics service itself is not rebuilt.
using System;
using System.Net;

namespace Piwik.Tracker
{
    public class TrackingResponse
    {
        public string RequestedUrl { get; set; }

        public HttpStatusCode HttpStatusCode { get; set; }
    }

    public class PiwikTracker
    {
        private readonly int siteId;
        private readonly string apiUrl;
        private string userAgent;
        private string pageUrl;

        public PiwikTracker(int idSite, string apiUrl)
        {
            siteId = idSite;
            this.apiUrl = apiUrl;
        }

        public void SetUserAgent(string userAgent)
        {
            this.userAgent = userAgent;
        }

        public void SetUrl(string url)
        {
            pageUrl = url;
        }

        public TrackingResponse DoTrackPageView(string documentTitle)
        {
            string url = string.Format("{0}/piwik.php?idsite={1}&rec=1&action_name={2}&url={3}", apiUrl, siteId,
                Uri.EscapeDataString(documentTitle ?? string.Empty), Uri.EscapeDataString(pageUrl ?? string.Empty));
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.UserAgent = userAgent;
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                return new TrackingResponse { RequestedUrl = url, HttpStatusCode = response.StatusCode };
            }
        }
    }
}
