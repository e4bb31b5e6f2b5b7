/*
 * Keeps login history in one XML file, resolved against the current working directory: server
 * addresses as ServiceInfo elements under root/ServiceInfos, and the user record as a UserInfo
 * element under root/UserInofs. Reads run through lazy iterators, which the public search methods
 * materialize inside a try block so that file and XML errors are logged and turn into empty lists.
 * Each save loads the file (or starts an empty document), creates any missing element, sets
 * attributes and rewrites the whole file, returning false on any exception. Passwords are encoded
 * with EncryptHelper and SECRET_KEY before being written and decoded with the same key when read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using V8PKLoginTool.IServices;
using System.Xml;
using System.IO;
using V8PKLoginTool.Models;
using CommonHelper;

namespace V8PKLoginTool.Services
{
    public class LoginInfoService : ILoginInfoService
    {
        /// <summary>
        /// Key passed to EncryptHelper for both Encode and Decode, so stored passwords can only be
        /// read back while this value stays the same.
        /// </summary>
        private const string SECRET_KEY = "zaqwsxcde";

        private static string _configFileName = "V8loginInfo.xml";

        /// <summary>
        /// 查询所有历史记录
        /// </summary>
        public IEnumerable<ServiceInfo> SearchServiceHistory()
        {
            try
            {
                // ToList forces the deferred iterator to run inside this try; without it, errors
                // would be thrown later, wherever the caller enumerates, and would bypass this
                // catch.
                return SearchService().ToList();
            }
            catch (Exception ex)
            {
                Log.SaveAs(this.GetType(), "获取服务器地址失败", ex);
                return new List<ServiceInfo>();
            }
        }

        /// <summary>
        /// 查询登录服务端地址
        /// </summary>
        /// <returns></returns>
        private IEnumerable<ServiceInfo> SearchService()
        {
            // A missing file gives an empty sequence, not an exception.
            if (!File.Exists(_configFileName))
            {
                yield break;
            }

            XmlDocument xDoc = new XmlDocument();
            xDoc.Load(_configFileName);

            // "//ServiceInfo" matches at any depth, not only under root/ServiceInfos.
            var uis = xDoc.SelectNodes("//ServiceInfo").Cast<XmlElement>().Select
                (
                xmlNode => new ServiceInfo()
                {
                    UseUrl = GetAttributeValue(xmlNode, "Inturl"),
                    CreateTime = GetAttributeDateTimeValue(xmlNode, "CreateTime"),
                }
                );

            // Newest first, so SearchLastService takes the most recently saved address; entries
            // with an unparsable CreateTime become DateTime.MinValue and sort last.
            foreach (var tmpUIItem in uis.OrderByDescending(it => it.CreateTime))
                yield return tmpUIItem;

        }

        /// <summary>
        /// TryParse leaves result at default(DateTime), that is DateTime.MinValue, when the
        /// attribute is missing or unparsable, so this never throws on bad data.
        /// </summary>
        private DateTime GetAttributeDateTimeValue(XmlElement element, string attribute)
        {
            string value = GetAttributeValue(element, attribute);
            DateTime result;

            DateTime.TryParse(value, out result);

            return result;

        }

        private string GetAttributeValue(XmlElement element, string attribute)
        {
            // XmlElement.GetAttribute returns an empty string, not null, for a missing attribute,
            // which is why callers compare against "" and "True" safely.
            return element.GetAttribute(attribute);
        }

        /// <summary>
        /// 保存服务端地址
        /// </summary>
        public bool SaveService(string url)
        {
            try
            {
                XmlDocument xDoc = new XmlDocument();
                // Without an existing file the document starts empty and the root and container
                // elements are created below.
                if (File.Exists(_configFileName))
                {
                    xDoc.Load(_configFileName);
                }


                // Finds the document element only if it is named "root"; if the file has a
                // different document element, AppendChild below throws because a document allows
                // one element, and the method returns false.
                XmlNode root = xDoc.SelectSingleNode("root");
                if (root == null)
                {
                    root = xDoc.CreateElement("root");
                    xDoc.AppendChild(root);
                }

                XmlNode serverInfos = root.SelectSingleNode("ServiceInfos");
                if (serverInfos == null)
                {
                    serverInfos = xDoc.CreateElement("ServiceInfos");
                    root.AppendChild(serverInfos);
                }

                // Looks for an existing entry with the same URL, so each address is stored once; a
                // null url is compared as "", which also matches an entry whose Inturl is absent.
                XmlNode serverInfo = serverInfos.ChildNodes.OfType<XmlElement>()
                    .FirstOrDefault(it => it.Name == "ServiceInfo" && it.GetAttribute("Inturl") == (url ?? string.Empty));
                if (serverInfo == null)
                {
                    serverInfo = xDoc.CreateElement("ServiceInfo");

                    XmlElement serverInfoE = serverInfo as XmlElement;

                    serverInfoE.SetAttribute("Inturl", url);
                    // Same "yyyy-MM-dd HH:mm:ss" format that GetAttributeDateTimeValue parses
                    // back.
                    serverInfoE.SetAttribute("CreateTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

                    serverInfos.AppendChild(serverInfo);
                }
                else
                {
                    (serverInfo as XmlElement).SetAttribute("CreateTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                }

                xDoc.Save(_configFileName);
                return true;
            }
            catch (Exception ex)
            {
                Log.SaveAs(this.GetType(), "保存服务器信息失败", ex);
                return false;
            }
        }

        /// <summary>
        /// 查询所有历史记录
        /// </summary>
        public IEnumerable<UserInfo> SearchUserHistory()
        {
            try
            {
                return SearchUser().ToList();
            }
            catch (Exception ex)
            {
                Log.SaveAs(this.GetType(), "获取服务器地址失败", ex);
                return new List<UserInfo>();
            }
        }

        private IEnumerable<UserInfo> SearchUser()
        {
            if (!File.Exists(_configFileName))
            {
                yield break;
            }

            XmlDocument xDoc = new XmlDocument();
            xDoc.Load(_configFileName);

            var uis = xDoc.SelectNodes("//UserInfo").Cast<XmlElement>().Select
                (
                xmlNode => new UserInfo()
                {
                    
                    UserId = GetAttributeValue(xmlNode, "UserId"),
                    LoginName = GetAttributeValue(xmlNode, "LoginName"),
                    LoginPass = new EncryptHelper().Decode(GetAttributeValue(xmlNode, "LoginPass"), SECRET_KEY),
                    LoginTime = GetAttributeDateTimeValue(xmlNode, "LoginTime"),
                    IsV8PKlogin = GetAttributeValue(xmlNode,"IsV8PKlogin")=="True",
                    IsAutoLogin = GetAttributeValue(xmlNode,"IsAutoLogin")=="True",
                }
                );

            foreach (var tmpUIItem in uis.OrderByDescending(it => it.LoginTime))
                yield return tmpUIItem;


        }

        /// <summary>
        /// 保存登录用户信息
        /// </summary>
        public bool SaveUserInfo(UserInfo userInfo)
        {
            // A null record returns false without touching the file.
            if (userInfo == null)
            {
                return false;
            }

            try
            {
                XmlDocument xDoc = new XmlDocument();
                if (File.Exists(_configFileName))
                {
                    xDoc.Load(_configFileName);
                }


                XmlNode root = xDoc.SelectSingleNode("root");
                if (root == null)
                {
                    root = xDoc.CreateElement("root");
                    xDoc.AppendChild(root);
                }

                XmlNode userInfos = root.SelectSingleNode("UserInofs");
                if (userInfos == null)
                {
                    userInfos = xDoc.CreateElement("UserInofs");
                    root.AppendChild(userInfos);
                }

                // The first child is reused when present, so each save overwrites the single
                // stored user instead of adding another entry.
                XmlNode userInfoX = userInfos.FirstChild;
                if (userInfoX == null)
                {
                    userInfoX = xDoc.CreateElement("UserInfo");

                    userInfos.AppendChild(userInfoX);
                }

                var userElement = userInfoX as XmlElement;
                userElement.SetAttribute("LoginName", userInfo.LoginName);
                userElement.SetAttribute("LoginPass", new EncryptHelper().Encode(userInfo.LoginPass, SECRET_KEY));
                userElement.SetAttribute("UserId", userInfo.UserId);
                userElement.SetAttribute("IsAutoLogin", userInfo.IsAutoLogin.ToString());
                userElement.SetAttribute("IsV8PKlogin", userInfo.IsV8PKlogin.ToString());
                // Written in the same format as CreateTime so SearchUser can parse it back into
                // LoginTime.
                userElement.SetAttribute("LoginTime", userInfo.LoginTime.ToString("yyyy-MM-dd HH:mm:ss"));

                xDoc.Save(_configFileName);
                return true;
            }
            catch (Exception ex)
            {
                Log.SaveAs(this.GetType(), "保存服务器信息失败", ex);
                return false;
            }
        }

        /// <summary>
        /// 查询上次登录的服务端地址
        /// </summary>
        /// <returns></returns>
        public string SearchLastService()
        {
            // History is sorted newest first and errors are already swallowed, so this is the
            // latest saved address, or null when the file is absent, empty or unreadable.
            var info = this.SearchServiceHistory().FirstOrDefault();

            if (info == null)
                return null;
            return info.UseUrl;
        }

        /// <summary>
        /// Returns false only when the file is missing or an exception occurs; it returns true even
        /// when no UserInfo element exists, in which case the file is saved unchanged.
        /// </summary>
        public bool CancelAutoLogin()
        {
            try
            {
                if (!File.Exists(_configFileName))
                {
                    return false;
                }

                XmlDocument xDoc = new XmlDocument();

                xDoc.Load(_configFileName);

                // Only the first UserInfo in document order is changed, which matches the single
                // record SaveUserInfo maintains.
                var userInfoX = xDoc.SelectSingleNode("//UserInfo");

                if (userInfoX != null)
                {
                    (userInfoX as XmlElement).SetAttribute("IsAutoLogin", "False");
                }

                xDoc.Save(_configFileName);

                return true;
            }
            catch (Exception ex)
            {
                Log.SaveAs(this.GetType(), "设置取消自动登录失败", ex);
                return false;
            }
        }
    }
}
