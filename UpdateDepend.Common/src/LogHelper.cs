/*
 * Sends error logs on to Log.SaveAs, passing the type, message and exception through unchanged.
 */
using System;
using CommonHelper;

namespace UpdateDepend.Common
{
    public static class LogHelper
    {
        public static void ErrorLog(Type type, string message, Exception ex)
        {
            Log.SaveAs(type, message, ex);
        }
    }
}
