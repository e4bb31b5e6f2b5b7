/*
 * Sends a login page view to a Piwik tracking server. Load builds a tracking path from the host
 * part of the given URL plus product code, code and name, points the tracker at the product's home
 * page, and prints the server's reply to the console. GetUrlAddress extracts the host, and
 * DisplayDebugInfo writes the reply.
 */
using System;
using Piwik.Tracker;

namespace CommonHelper
{
    /// <summary>
    /// 网站管理系统统计接口
    /// </summary>
    public class PiwikHelper
    {
        /// <summary>
        /// 记录登录
        /// </summary>
        public static void Load(string url, string code, string name, string productCode)
        {
            // Only WebException is caught; other exceptions, such as a null url failing inside
            // GetUrlAddress, reach the caller.
            try
            {
                // 上传数据参数
                string urlParam = string.Format("{0}/{1}/{2}/{3}/Login&uid={4}", GetUrlAddress(url), productCode,code, name, name);
                // 开始调用piwik统计上传数据
                PiwikTracker piwikTracker = new PiwikTracker(1, "http://stats.example");
                piwikTracker.SetUserAgent(System.Environment.OSVersion.VersionString);
                piwikTracker.SetUrl(string.Format("{0}/{1}/home", url, productCode));
                DisplayDebugInfo(piwikTracker.DoTrackPageView(urlParam));
            }
            catch (System.Net.WebException e)
            {
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// 获取http底层路径
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private static string GetUrlAddress(string url)
        {
            int index = url.IndexOf("//");
            if (index >= 0)
                url = url.Substring(index + 2);
            int index1 = url.IndexOf('/');
            // A path that starts with '/' (index 0) is returned whole.
            if (index1 > 0)
                return url.Substring(0, index1);
            return url;
        }

        //Only for debugging purposes.
        private static void DisplayDebugInfo(TrackingResponse response)
        {
            Console.WriteLine("统计 DEBUG_LAST_REQUESTED_URL :");
            Console.WriteLine(response.RequestedUrl);
            Console.Write("\r\n");
            Console.WriteLine(response.HttpStatusCode);
        }
    }
}
