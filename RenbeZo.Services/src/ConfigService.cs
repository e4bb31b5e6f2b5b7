/*
 * Reads and writes appSettings entries in the running executable's configuration file, which is
 * opened once per instance when the field initializer runs. AddSetting replaces any existing key
 * and saves the file at once, while ReadSetting returns the stored value or an empty string. Both
 * methods catch every exception, log its message through Log.SaveAs and signal failure by their
 * return value instead of throwing.
 */
using CommonHelper;
using System;
using System.Configuration;
using System.Linq;

namespace RenbeZo.Services
{
    public class ConfigService : IDisposable
    {
        private const String M_UserName = "UserName";
        private const String M_Pwd = "Password";
        private string[] keys;
        /// <summary>
        /// ConfigurationUserLevel.None opens the application-wide config file beside the
        /// executable, not a per-user file.
        /// </summary>
        private Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

        public ConfigService()
        {
            keys = config.AppSettings.Settings.AllKeys;
        }

        /// <summary>
        /// 添加配置节点
        /// </summary>
        /// <param name="nodeName">节点名</param>
        /// <param name="nodeVal">节点值</param>
        public bool AddSetting(string nodeName, string nodeVal)
        {
            bool result = false;
            try
            {
                string[] keys = config.AppSettings.Settings.AllKeys;
                // Removing the key first leaves exactly one entry, holding nodeVal.
                if (keys.Contains(nodeName))
                {
                    //如果配置节点已经存在，则移除原有节点
                    config.AppSettings.Settings.Remove(nodeName);
                    config.AppSettings.Settings.Add(nodeName, nodeVal);
                }
                else
                {
                    config.AppSettings.Settings.Add(nodeName, nodeVal);
                }
                //保存
                config.Save();
                result = true;
            }
            catch (Exception ex)
            {
                Log.SaveAs(GetType(), "添加配置文件出现异常！行：61." + "异常信息：" + ex.Message, null);
            }
            return result;
        }

        /// <summary>
        /// 读取配置节点
        /// </summary>
        /// <param name="nodeName">节点名</param>
        public string ReadSetting(string nodeName)
        {
            string result = "";
            try
            {
                string[] keys = config.AppSettings.Settings.AllKeys;
                // An absent key yields "", so callers cannot tell it apart from an empty value.
                if (keys.Contains(nodeName))
                {
                    result = config.AppSettings.Settings[nodeName].Value;
                }
            }
            catch (Exception ex)
            {
                Log.SaveAs(GetType(), "配置文件读取出错！ 行：79。" + "异常信息：" + ex.Message, null);
            }
            return result;
        }

        /// <summary>
        /// 读取个人信息
        /// </summary>
        private void ReadPersonInfo(out string userName, out string password)
        {
            userName = "";
            password = "";

            // These lines read the settings loaded for the process, not the config object that
            // AddSetting saves to, and a missing key overwrites the "" default with null.
            userName = ConfigurationManager.AppSettings[M_UserName];
            password = ConfigurationManager.AppSettings[M_Pwd];
        }
        /// <summary>
        /// 释放文件资源
        /// </summary>
        public void Dispose()
        {
        }
    }
}
