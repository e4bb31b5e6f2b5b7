/*
 * Provides small static HTTP and formatting helpers. HttpGet and HttpPost return the response body
 * decoded as UTF-8 and swallow every exception by returning an empty string, so callers cannot
 * tell a failure from an empty body. GetTimeStr and GetByteSizeStr turn durations and byte counts
 * into display text for download progress.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Text;

namespace UpdateDepend.Common.Download
{
    /// <summary>
    /// http助手类
    /// </summary>
    public class HttpHelper
    {

        /// <summary>
        /// 以GET方式请求
        /// </summary>
        /// <param name="url">请求的地址</param>
        /// <returns>请求结果</returns>
        public static string HttpGet(string url)
        {
            string result = string.Empty;
            try
            {
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                request.Method = "GET";
                // GetResponse throws on non-success status codes, so these also yield an empty
                // string.
                HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                using (Stream stream = response.GetResponseStream())
                {
                    StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                    result = reader.ReadToEnd();
                    reader.Close();
                }
                response.Close();
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// 以POST方式请求
        /// </summary>
        /// <param name="url">请求的地址</param>
        /// <param name="postDataStr">POST的数据</param>
        /// <returns>请求结果</returns>
        public static string HttpPost(string url, string postDataStr)
        {
            string result = string.Empty;
            try
            {
                // The string is encoded to UTF-8 bytes as it is, so postDataStr must already be
                // URL-encoded form data.
                byte[] data = Encoding.UTF8.GetBytes(postDataStr);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = data.Length;

                Stream newStream = request.GetRequestStream();
                newStream.Write(data, 0, data.Length);
                newStream.Close();

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                Stream stream = response.GetResponseStream();
                StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                result = reader.ReadToEnd();
                reader.Close();
                stream.Close();
            }
            catch (Exception)
            {
            }
            return result;
        }
        /// <summary>
        /// TimeSpan转换为字符串类型
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static string GetTimeStr(TimeSpan time)
        {
            // More than 3 days returns a fixed text. Otherwise hours come from TotalHours and can
            // exceed 23; for example, 1 day 2 h 5 min 9 s gives 26:05:09.
            if (time.TotalDays > 3)
            {
                return "超过3天";
            }
            else
            {
                return string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
            }
        }


        /// <summary>
        /// 获得文件大小的字符串表示法
        /// </summary>
        /// <param name="fileSize"></param>
        /// <returns></returns>
        public static string GetByteSizeStr(long fileSize)
        {
            string sizeStr = "";
            long tempSize = 0;
            tempSize = fileSize;
            // Units step by 1024, so 1536 gives 1.50 K and 5 242 880 gives 5.00 M. Values under
            // 1024, including negatives, print as bytes with two decimals, for example 500.00
            // Byte.
            if (tempSize < 1024)
            {
                sizeStr = tempSize.ToString("F2") + " Byte";
            }
            else if (tempSize >= 1024 && tempSize < 1048576)
            {
                double tmp = tempSize / 1024d;
                sizeStr = tmp.ToString("F2") + " K";
            }
            else if (tempSize >= 1048576 && tempSize < 1073741824)
            {
                double tmp = tempSize / 1024d / 1024d;
                sizeStr = tmp.ToString("F2") + " M";
            }
            else if (tempSize >= 1073741824)
            {
                sizeStr = (tempSize / 1024d / 1024d / 1024d).ToString("F2") + " G";
            }
            return sizeStr;
        }
    }
}
