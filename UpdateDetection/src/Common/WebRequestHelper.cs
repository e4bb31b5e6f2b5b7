/*
 * Builds GET URLs from a base address, a method name and a Hashtable of query parameters, sends
 * them and returns the response body as text. QueryStrGetWebService assembles the URL, can return
 * early with only the URL, and otherwise times the call to HttpGet. HttpGet applies fixed
 * connection settings through SetWebRequest and hands the response to ReadStringResponse.
 * ReadStringResponse picks gzip, deflate or plain reading from the Content-Encoding header.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.IO.Compression;
using System.Web;
using System.Collections;
using System.Diagnostics;

namespace UpdateDetection.Common
{
    /// <summary> 
    /// 访问Http帮助类
    /// </summary> 
    internal class WebRequestHelper
    {
        #region WebServise
        /// <summary>
        /// 从URL获取，地址需要进行URL编码
        /// </summary>
        /// <param name="URL">地址</param>
        /// <param name="MethodName">调用方法</param>
        /// <param name="Pars">参数</param>
        /// <returns></returns>
        public static string QueryStrGetWebService(string URL, string MethodName, out string fullUrl, Hashtable Pars = null, bool isOnlyGetUrl = false, bool isWriteUrl = true)
        {
            string str = "";
            fullUrl = "";
            string strPars = ParsToString(Pars);
            if (URL.Last() != '/')
            {
                URL += "/";
            }
            string httpUrl = URL + MethodName + "?" + strPars;
            // With no parameters the URL still ends in a bare "?", so that last character is cut
            // off.
            if (string.IsNullOrEmpty(strPars))
            {
                httpUrl = httpUrl.Substring(0, httpUrl.Length - 1);
            }
            fullUrl = httpUrl;
            if (isWriteUrl)
            {
                Console.WriteLine(fullUrl);
            }
            // In URL-only mode no request is sent, but fullUrl has already been filled in for the
            // caller.
            if (isOnlyGetUrl)
            {
                return string.Empty;
            }
            Stopwatch wa = new Stopwatch();
            wa.Start();
            str = HttpGet(httpUrl);
            wa.Stop();
            if (isWriteUrl)
            {
                Console.WriteLine("耗时：" + wa.Elapsed.TotalSeconds);
            }
            return str;
        }
        #endregion

        #region HTTP相关方法

        /// <summary>
        /// 从URL获取，地址需要进行URL编码
        /// </summary>
        /// <param name="url">当前URL</param>
        /// <returns></returns>
        public static string HttpGet(string url)
        {
            HttpWebRequest request = null;
            string responseStr = "";
            try
            {
                request = (HttpWebRequest)HttpWebRequest.Create(url);
                request.Method = "GET";
                request.ContentType = "application/x-www-form-urlencoded";
                SetWebRequest(request);
                responseStr = ReadStringResponse(request.GetResponse());
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return responseStr;
        }

        #region private

        /// <summary>
        /// 将Hashtable类型的参数转换明url类型
        /// </summary>
        /// <param name="Pars"></param>
        /// <returns></returns>
        private static string ParsToString(Hashtable Pars)
        {
            StringBuilder sb = new StringBuilder();
            if (Pars == null || Pars.Count == 0)
            {
                return sb.ToString();
            }
            // Each key is cast to string, so a non-string key throws InvalidCastException.
            // Hashtable order is unspecified, so parameter order in the URL can vary.
            foreach (string k in Pars.Keys)
            {
                if (sb.Length > 0)
                {
                    sb.Append("&");
                }
                // A null value gives "key=". Names and values are URL-encoded, so {a: "x y"}
                // becomes "a=x+y".
                string v = Pars[k] == null ? string.Empty : Pars[k].ToString();
                sb.Append(HttpUtility.UrlEncode(k) + "=" + HttpUtility.UrlEncode(v));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 设置http会话参数
        /// </summary>
        /// <param name="request"></param>
        private static void SetWebRequest(HttpWebRequest request)
        {
            System.GC.Collect();

            // This is a process-wide ServicePointManager setting, not a per-request one, and it
            // affects every later request in the process.
            System.Net.ServicePointManager.DefaultConnectionLimit = 200;
            request.Proxy = null;
            request.KeepAlive = false;
            // Timeout limits the wait in GetResponse to 10 s. ReadWriteTimeout limits each read
            // from the response stream to 60 s.
            request.Timeout = 10000;
            request.ReadWriteTimeout = 60000;
        }

        /// <summary>
        /// 获取http返回信息
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        private static string ReadStringResponse(WebResponse response)
        {
            string result = "";
            HttpWebResponse res = (HttpWebResponse)response;

            // ContentEncoding is empty when the header is absent, and that case falls through to
            // the plain UTF-8 branch.
            string head = res.ContentEncoding.ToLower();

            if ((head).Contains("gzip"))
            {
                using (GZipStream g = new GZipStream(res.GetResponseStream(), CompressionMode.Decompress))
                {
                    using (StreamReader sr = new StreamReader(g))
                    {
                        result = sr.ReadToEnd();
                    }
                }
            }
            else if (head.Contains("deflate"))
            {
                using (DeflateStream g = new DeflateStream(response.GetResponseStream(), CompressionMode.Decompress))
                {
                    using (StreamReader sr = new StreamReader(g, Encoding.UTF8))
                    {
                        result = sr.ReadToEnd();
                    }
                }
            }
            else
            {
                StreamReader r = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                result = r.ReadToEnd();
                r.Close();
            }
            // The response is closed on every branch after reading.
            response.Close();
            return result;
        }
        #endregion
        #endregion
    }
}
