/*
 * Calls HTTP endpoints addressed as URL/MethodName, with parameters taken from a Hashtable and
 * sent either as a URL query string or as a form-encoded POST body. Each query method builds an
 * HttpWebRequest, usually applies SetWebRequest for credentials and ten-minute timeouts, takes
 * POST bodies from EncodePars, and reads the reply as text or XML. The string-returning methods
 * log failures, including any error body the server sent, before rethrowing. ParsToString is
 * shared by both the query-string and the body encoding.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Net;
using System.IO;
using System.Web;
using System.Collections;
using System.Xml;
using System.Threading.Tasks;

namespace CommonHelper
{
    public static class WebRequestHelper
    {
        #region Query方法

        /// <summary>
        /// Sends the parameters in the query string with a GET and parses the reply as XML; a reply
        /// that is not XML makes LoadXml throw.
        /// </summary>
        private static XmlDocument QueryGetWebService(string URL, string MethodName, Hashtable Pars)
        {
            XmlDocument result = null;

            try
            {
                string pars = ParsToString(Pars);
                var fullUrl = URL + "/" + MethodName + "?" + pars;

                if (string.IsNullOrEmpty(pars))
                {
                    fullUrl = fullUrl.Substring(0, fullUrl.Length - 1);
                }

                //创建request对象
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(fullUrl);

                //设置request对象
                request.Method = "GET";
                request.ContentType = "application/x-www-form-urlencoded";
                SetWebRequest(request);

                //返回response对象
                result = ReadXmlResponse(request.GetResponse());
            }
            catch (Exception e)
            {                
                throw e;
            }
            return result;
        }

        /// <summary>
        /// POST variant of the XML query: the parameters go form-encoded in the body, and the reply
        /// must be well-formed XML.
        /// </summary>
        private static XmlDocument QueryPostWebService(string URL, string MethodName, Hashtable Pars)
        {
            XmlDocument result = null;
            try
            {
                //创建request对象
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(URL + "/" + MethodName);

                //设置request对象
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                SetWebRequest(request);
                byte[] data = EncodePars(Pars);
                WriteRequestData(request, data);

                //读取response对象
                result = ReadXmlResponse(request.GetResponse());
            }
            catch (Exception e)
            {
                throw e;
            }
            return result;
        }

        /// <summary>
        /// 以post方式调用webservice方法，并输出对应的get方式全Url
        /// </summary>
        /// <param name="URL">接口地址</param>
        /// <param name="MethodName">方法名</param>
        /// <param name="fullUrl">请求的全Url</param>
        /// <param name="Pars">参数</param>
        /// <returns></returns>
        public static string QueryStrGetWebService(this string URL, string MethodName, out string fullUrl, Hashtable Pars = null, bool isOnlyGetUrl = false, bool isWriteUrl = true)
        {
            var result = "";
            fullUrl = "";
            HttpWebResponse response = null;

            // The parameter string is built before the try so that reqUrl is available to the log
            // messages in both catch blocks.
            var pars = ParsToString(Pars);
            var reqUrl = URL + "/" + MethodName + "?" + pars;
            try
            {

                if (string.IsNullOrEmpty(pars))
                {
                    reqUrl = reqUrl.Substring(0, reqUrl.Length - 1);
                }

                // fullUrl reports a GET-style URL to the caller, but the request below is a POST
                // to the bare method URL with the parameters in the body.
                fullUrl = reqUrl;

                //创建request对象
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(URL + "/" + MethodName);

                //设置request对象
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                // SetWebRequest is not called here, so this request keeps the default credentials
                // and the default timeouts rather than ten minutes.
                request.KeepAlive = false;
                byte[] data = EncodePars(Pars);
                WriteRequestData(request, data);

                //返回response对象
                response = (HttpWebResponse)request.GetResponse();
                result = ReadStringResponse(response);
                response.Close();
            }
            catch (WebException e)
            {
                Log.SaveAs(typeof(WebRequestHelper), "WebException #1异常: ReqUrl=" + reqUrl, e);

                // A WebException from an HTTP error status carries the server's response, whose
                // body is read for the log; timeouts and connection failures have no response and
                // log an empty string.
                var resp = e.Response != null ? new StreamReader(e.Response.GetResponseStream()).ReadToEnd() : string.Empty;

                Log.SaveAs(typeof(WebRequestHelper), "WebException #2异常,服务器详细信息：" + resp);

                throw e;
            }
            catch (Exception ex)
            {
                Log.SaveAs(typeof(WebRequestHelper), "WebException #3异常: ReqUrl=" + reqUrl, ex);
                throw ex;
            }
            finally
            {

            }
            return result;
        }

        /// <summary>
        /// Posts form-encoded parameters with ten-minute timeouts and returns the raw reply text,
        /// logging the URL and any server error body before the exception propagates.
        /// </summary>
        public static string QueryStrPostWebService(string URL, string MethodName, Hashtable Pars = null)
        {
            string result = "";
            string reqUrl = URL + "/" + MethodName;

            HttpWebResponse response = null;

            try
            {
                //创建request对象
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(URL + "/" + MethodName);

                //设置request对象
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.KeepAlive = false;

                SetWebRequest(request);

                byte[] data = EncodePars(Pars);
                WriteRequestData(request, data);

                //返回response对象
                response = (HttpWebResponse)request.GetResponse();

                result = ReadStringResponse(response);

                response.Close();
                                
            }
            catch (WebException e)
            {

                var resp = e.Response != null ? new StreamReader(e.Response.GetResponseStream()).ReadToEnd() : string.Empty;

                Log.SaveAs(typeof(WebRequestHelper), "WebException异常: ReqUrl=" + reqUrl + ",服务器详细信息：" + resp, e);

                throw;
            }
            catch (Exception ex)
            {
                Log.SaveAs(typeof(WebRequestHelper), "ReqUrl=" + reqUrl + ", post异常:", ex);
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Asynchronous form POST that returns the reply text; the using blocks dispose the request
        /// and response streams, and failures are neither caught nor logged.
        /// </summary>
        public static async Task<string> HttpPost(string URL, string MethodName, Hashtable Pars)
        {
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(URL + "/" + MethodName);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            SetWebRequest(request);
            byte[] data = EncodePars(Pars);
            using (Stream stream = await request.GetRequestStreamAsync())
            {
                await stream.WriteAsync(data, 0, data.Length);
            }
            using (WebResponse response = await request.GetResponseAsync())
            {
                return ReadStringResponse(response);
            }
        }

        #endregion

        /// <summary>
        /// Returns the concatenated text of the root element and all its descendants, e.g.
        /// "&lt;a&gt;x&lt;b&gt;y&lt;/b&gt;&lt;/a&gt;" gives "xy"; input that is not XML throws from
        /// Parse.
        /// </summary>
        public static string ExtractInnerTextFromXml(string strXml)
        {
            string strResult = "";

            XElement el = null;
            try
            {
                el = XElement.Parse(strXml);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            if (el != null)
            {
                strResult = el.Value;
            }

            return strResult;
        }

        /// <summary>
        /// Builds a URL-encoded key=value list joined by '&amp;', returning an empty string for
        /// null or empty input.
        /// </summary>
        public static string ParsToString(Hashtable Pars)
        {
            StringBuilder sb = new StringBuilder();
            if (Pars == null || Pars.Count == 0)
            {
                return sb.ToString();
            }

            // Keys must be strings or the foreach cast throws; Hashtable order is not defined, so
            // the parameter order can vary between runs.
            foreach (string key in Pars.Keys)
            {
                if (sb.Length > 0)
                {
                    sb.Append("&");
                }

                // A null value is sent as an empty value, e.g. {a: "1 2", b: null} encodes as
                // "a=1+2&b=" in some order.
                var val = Pars[key] == null ? string.Empty : Pars[key].ToString();

                sb.Append(HttpUtility.UrlEncode(key) + "=" + HttpUtility.UrlEncode(val));
            }
            return sb.ToString();
        }

        #region 辅助方法

        private static void SetWebRequest(HttpWebRequest request)
        {
            request.Credentials = CredentialCache.DefaultCredentials;
            // 10 * 60 * 1000 = 600,000 ms, or ten minutes, both for the wait for a response and
            // for each stream read or write.
            request.Timeout = 10 * 60 * 1000;
            request.ReadWriteTimeout = 10 * 60 * 1000;
        }

        private static XmlDocument ReadXmlResponse(WebResponse response)
        {
            // The reply is decoded as UTF-8 whatever charset the server declares.
            StreamReader myreader = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
            string responseText = myreader.ReadToEnd();
            myreader.Close();

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(responseText);
            return doc;
        }

        private static string ReadStringResponse(WebResponse response)
        {
            string str = "";
            StreamReader myreader = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
            str = myreader.ReadToEnd();
            myreader.Close();
            return str;
        }

        private static byte[] EncodePars(Hashtable Pars)
        {
            if (Pars == null || Pars.Count == 0)
            {
                // No parameters yield a zero-length array, so WriteRequestData writes an empty
                // body.
                return Encoding.UTF8.GetBytes(string.Empty);
            }

            var data = ParsToString(Pars);

            return Encoding.UTF8.GetBytes(data);
        }

        private static void WriteRequestData(HttpWebRequest request, byte[] data)
        {
            Stream stream;
            // GetRequestStream opens the request, so Method and ContentType must be set before
            // this call; closing the stream completes the body before GetResponse.
            stream = request.GetRequestStream();
            stream.Write(data, 0, data.Length);
            stream.Close();
        }

        #endregion
    }
}
