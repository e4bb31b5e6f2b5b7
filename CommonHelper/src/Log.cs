/*
 * Writes messages to log4net at Error level, using a logger named after the given type.
 */
using System;

namespace CommonHelper
{
    public static class Log
    {
        public static void SaveAs(Type type, Object message, Exception ex = null)
        {
            log4net.ILog log = log4net.LogManager.GetLogger(type);
            if (ex == null)
            {
                log.Error(message);
            }
            else
            {
                log.Error(message + ":" + ex);
            }
        }

        public static void SaveLogAndUpload(Type type, Object message, Exception ex = null, string url = null)
        {
            // The URL is appended only when supplied, e.g. message "x" with url "u" logs "x
            // Url=u".
            SaveAs(type, url == null ? message : message + " Url=" + url, ex);
        }
    }
}
