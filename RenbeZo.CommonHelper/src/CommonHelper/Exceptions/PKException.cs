/*
 * Plain exception type whose only constructor passes the message straight to Exception.
 */
using System;

namespace CommonHelper.Exceptions
{
    /// <summary>
    /// 排课数据异常，消息直接提示给用户
    /// </summary>
    public class PKException : Exception
    {
        public PKException(string message) : base(message)
        {
        }
    }
}
