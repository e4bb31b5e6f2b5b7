/*
 * Builds request addresses for the cloud update service: each method fills a Hashtable of query
 * parameters and takes the composed address from WebRequestHelper's out argument.
 */
using System.Collections;

namespace UpdateDetection.Common
{
    /// <summary>
    /// 云平台升级服务地址
    /// </summary>
    internal static class UrlHelper
    {
        public static string GetUpdateInfoUrl(string address, string productCode, string proVersionCode, string dependProductCode, string dependProVersionCode, string localDependProVersionCode)
        {
            Hashtable pars = new Hashtable();
            pars["productCode"] = productCode;
            pars["proVersionCode"] = proVersionCode;
            pars["dependProductCode"] = dependProductCode;
            pars["dependProVersionCode"] = dependProVersionCode;
            pars["localDependProVersionCode"] = localDependProVersionCode;
            string fullUrl;
            // The address is the service base; the relative endpoint and the parameters are joined
            // to it inside WebRequestHelper.
            WebRequestHelper.QueryStrGetWebService(address, "update/getUpdateInfo.htm", out fullUrl, pars, true, false);
            return fullUrl;
        }

        public static string GetDownloadFileUrl(string address, string attachmentId)
        {
            Hashtable pars = new Hashtable();
            pars["attachmentId"] = attachmentId;
            string fullUrl;
            // Same call and flags as GetUpdateInfoUrl; only the endpoint and the single
            // attachmentId parameter differ.
            WebRequestHelper.QueryStrGetWebService(address, "update/downloadFile.htm", out fullUrl, pars, true, false);
            return fullUrl;
        }
    }
}
