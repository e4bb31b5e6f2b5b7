/*
 * Keeps login history in an XML file, with server addresses under root/ServiceInfos and one saved
 * user under root/UserInofs. The Search methods read every matching element, sort it newest first
 * and return an empty list if anything fails. The Save methods load or create the document, update
 * or add one element and write the whole file back. Passwords are stored encoded with
 * EncryptHelper and the class key and decoded on read. SearchLastService builds on
 * SearchServiceHistory, and CancelAutoLogin edits the same file in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using RenbeZo.Models;
using RenbeZo.IServices;
using CommonHelper;

namespace RenbeZo.Services
{
    /// <summary>
    /// XML 存储登录历史服务
    /// </summary>
    public class XmlLoginInfoService : ILoginInfoService
    {
        /// <summary>
        /// Relative path, so it is resolved against the process's current working directory rather
        /// than the application folder.
        /// </summary>
        private static string _configFileName = "loginInfo.xml";

        /// <summary>
        /// Key passed to EncryptHelper in both SaveUserInfo and SearchUser, so stored passwords are
        /// written and read with the same key.
        /// </summary>
        private const string SECRET_KEY = "<SECRET_KEY_PLACEHOLDER>";

        /// <summary>
        /// 获取服务器历史
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ServiceInfo> SearchServiceHistory()
        {
            try
            {
                // SearchService is an iterator, so its body runs only when the result is
                // enumerated, which is done here so exceptions thrown then are caught by this try. The same
                // applies to SearchUserHistory.
                return SearchService().ToList();
            }
            catch (Exception ex)
            {
                // Any load or parse failure is logged and yields an empty history instead of an
                // exception.
                Log.SaveAs(GetType(), "获取服务器地址失败", ex);
                return new List<ServiceInfo>();
            }

        }
        private IEnumerable<ServiceInfo> SearchService()
        {
            if (File.Exists(_configFileName))
            {
                var doc = new XmlDocument();
                // A null XmlResolver stops the loader from fetching external resources referenced
                // by the file.
                doc.XmlResolver = null;
                doc.Load(_configFileName);
                // //ServiceInfo matches such elements at any depth, not only under
                // root/ServiceInfos.
                var lst = doc.SelectNodes("//ServiceInfo").Cast<XmlElement>()
                    .Select(xmlNode => new ServiceInfo
                    {
                        UseUrl = GetAttributeValue(xmlNode, "Inturl"),
                        CreateTime = GetAttributeDateTimeValue(xmlNode, "CreateTime")
                    });
                // Newest first; a missing or unparseable CreateTime becomes DateTime.MinValue and
                // sorts last.
                foreach (var it in lst.OrderByDescending(it => it.CreateTime))
                {
                    yield return it;
                }
            }
        }

        private DateTime GetAttributeDateTimeValue(XmlElement element, string attribute)
        {
            var value = GetAttributeValue(element, attribute);
            var result = new DateTime();
            // GetAttribute returns an empty string for a missing attribute, which TryParse
            // rejects, leaving the default DateTime.
            DateTime.TryParse(value, out result);
            return result;
        }

        private string GetAttributeValue(XmlElement element, string attribute)
        {
            return element.GetAttribute(attribute);
        }

        /// <summary>
        /// 保存服务器信息
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public bool SaveService(string url)
        {
            try
            {
                var doc = new XmlDocument();
                doc.XmlResolver = null;
                if (File.Exists(_configFileName))
                {
                    doc.Load(_configFileName);
                }
                XmlNode root = doc.SelectSingleNode("root");
                if (root == null)
                {
                    root = doc.CreateElement("root");
                    doc.AppendChild(root);
                }
                var docServiceInfo = root.SelectSingleNode("ServiceInfos");
                if (docServiceInfo == null)
                {
                    docServiceInfo = doc.CreateElement("ServiceInfos");
                    root.AppendChild(docServiceInfo);
                }

                XmlNode node = null;
                foreach (XmlElement item in docServiceInfo.SelectNodes("ServiceInfo"))
                {
                    // Match is by exact Inturl text, with a null url compared as an empty string.
                    if (item.GetAttribute("Inturl") == (url ?? string.Empty))
                    {
                        node = item;
                        break;
                    }
                }
                // A new address gets both attributes, while a known one only has CreateTime
                // refreshed, which moves it to the front of SearchServiceHistory.
                if (node == null)
                {
                    node = doc.CreateElement("ServiceInfo");
                    var element = (XmlElement)node;
                    element.SetAttribute("Inturl", url);
                    // GetAttributeDateTimeValue reads this format back when the history is loaded.
                    element.SetAttribute("CreateTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    docServiceInfo.AppendChild(node);
                }
                else
                {
                    var element = (XmlElement)node;
                    element.SetAttribute("CreateTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                }

                doc.Save(_configFileName);
                return true;
            }
            catch (Exception ex)
            {
                Log.SaveAs(GetType(), "保存服务器信息失败", ex);
                return false;
            }
        }

        /// <summary>
        /// 获取用户信息历史
        /// </summary>
        /// <returns></returns>
        public IEnumerable<UserInfo> SearchUserHistory()
        {
            try
            {
                return SearchUser().ToList();
            }
            catch (Exception ex)
            {
                Log.SaveAs(GetType(), "获取服务器地址失败", ex);
                return new List<UserInfo>();
            }

        }
        private IEnumerable<UserInfo> SearchUser()
        {
            if (File.Exists(_configFileName))
            {
                var doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(_configFileName);
                // Each UserInfo element's LoginPass is decoded with the class key. IsAutoLogin is
                // true only for the exact text "True", which is what bool.ToString writes in
                // SaveUserInfo.
                var lst = doc.SelectNodes("//UserInfo").Cast<XmlElement>()
                    .Select(xmlNode => new UserInfo
                    {
                        UserId = GetAttributeValue(xmlNode, "UserId"),
                        LoginName = GetAttributeValue(xmlNode, "LoginName"),
                        LoginPass = new EncryptHelper().Decode(
                                        GetAttributeValue(xmlNode, "LoginPass"),
                                        SECRET_KEY),
                        LoginTime = GetAttributeDateTimeValue(
                                        xmlNode,
                                        "LoginTime"),
                        IsAutoLogin = GetAttributeValue(xmlNode, "IsAutoLogin") == "True"
                    });
                // Newest login first, with the same parse rules as CreateTime.
                foreach (var it in lst.OrderByDescending(it => it.LoginTime))
                {
                    yield return it;
                }
            }
        }

        /// <summary>
        /// 保存用户信息
        /// </summary>
        /// <param name="userInfo"></param>
        /// <returns></returns>
        public bool SaveUserInfo(UserInfo userInfo)
        {
            // A null user is rejected before the file is touched.
            if (userInfo == null)
            {
                return false;
            }
            try
            {
                var doc = new XmlDocument();
                doc.XmlResolver = null;
                if (File.Exists(_configFileName))
                {
                    doc.Load(_configFileName);
                }
                XmlNode root = doc.SelectSingleNode("root");
                if (root == null)
                {
                    root = doc.CreateElement("root");
                    doc.AppendChild(root);
                }
                // The element name UserInofs must stay as written to match files already saved.
                var docServiceInfo = root.SelectSingleNode("UserInofs");
                if (docServiceInfo == null)
                {
                    docServiceInfo = doc.CreateElement("UserInofs");
                    root.AppendChild(docServiceInfo);
                }

                // Only one user is kept: the first child of UserInofs is overwritten each time,
                // and a new UserInfo element is created only when there is none. If that first
                // child is not an element, the cast below throws and false is returned.
                var node = docServiceInfo.FirstChild;
                if (node == null)
                {
                    node = doc.CreateElement("UserInfo");
                    docServiceInfo.AppendChild(node);
                }
                var element = (XmlElement)node;
                element.SetAttribute("LoginName", userInfo.LoginName);
                element.SetAttribute("LoginPass",
                    new EncryptHelper().Encode(
                        userInfo.LoginPass, SECRET_KEY));
                element.SetAttribute("UserId", userInfo.UserId);
                element.SetAttribute("IsAutoLogin", userInfo.IsAutoLogin.ToString());
                element.SetAttribute("LoginTime", userInfo.LoginTime.ToString("yyyy-MM-dd HH:mm:ss"));

                doc.Save(_configFileName);
                return true;
            }
            catch (Exception ex)
            {
                Log.SaveAs(GetType(), "保存服务器信息失败", ex);
                return false;
            }
        }

        /// <summary>
        /// 查找最后一次使用的服务地址
        /// </summary>
        /// <returns></returns>
        public string SearchLastService()
        {
            // Relies on SearchServiceHistory sorting newest first, so the first entry is the most
            // recently saved address. Returns null when there is no history or reading failed.
            var lst = this.SearchServiceHistory();
            var result = lst.FirstOrDefault();
            if (result == null)
            {
                return null;
            }
            else
            {
                return result.UseUrl;
            }
        }

        /// <summary>
        /// 取消自动登录
        /// </summary>
        /// <returns></returns>
        public bool CancelAutoLogin()
        {
            try
            {
                // No file means nothing to change, reported as false.
                if (!File.Exists(_configFileName))
                {
                    return false;
                }
                var docServiceInfo = new XmlDocument();
                docServiceInfo.XmlResolver = null;
                docServiceInfo.Load(_configFileName);
                // Only the first UserInfo element in the document is changed, which is the single
                // record SaveUserInfo keeps.
                var node = docServiceInfo.SelectSingleNode("//UserInfo");
                if (node != null)
                {
                    var element = (XmlElement)node;
                    element.SetAttribute("IsAutoLogin", false.ToString());
                }
                // The file is saved and true returned even when no UserInfo element was found.
                docServiceInfo.Save(_configFileName);
                return true;
            }
            catch (Exception ex)
            {
                Log.SaveAs(GetType(), "设置取消自动登录失败", ex);
                return false;
            }
        }

        
    }
}
