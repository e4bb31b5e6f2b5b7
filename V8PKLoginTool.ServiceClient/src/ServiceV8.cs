/*
 * Talks to a remote service through query-string web requests. UserAuthenticate makes a
 * password-grant token request and stores the access token in the shared CommonConst.Token, but
 * only when no test address is given. Login and ZWZXLogin send the user's credentials, the client
 * version and that shared token to two login endpoints, then turn the JSON reply into a
 * Json_LoginResult. Every request builds its base address with GetServerUrlPrefix, so
 * UserAuthenticate must run first for the logins to carry a token.
 */
using CommonHelper;
using System;
using System.Collections;
using V8PKLoginTool.Models;

namespace V8PKLoginTool.ServiceClient
{
    public class ServiceV8
    {
        /// <summary>
        /// 等于Url
        /// </summary>
        public string Url
        {
            get { return CommonHelper.CommonConst.Url; }
        }

        /// <summary>
        /// 用户认证返回Token
        /// </summary>
        /// <param name="testUrl">测试用的服务地址，为空时使用默认地址</param>
        public void UserAuthenticate(string testUrl = null)
        {
            Json_AccessToken json_AccessToken = null;
            //【2.0】调用认证服务认证
            Hashtable parms = new Hashtable();
            parms["client_id"] = "your-client-id";
            parms["client_secret"] = "your-client-secret";
            parms["grant_type"] = "password";
            string authenticateMetho = "oauth/token.htm";
            try
            {
                string messageJson = "";
                string resultTmpStr = WebRequestHelper.QueryStrGetWebService(GetServerUrlPrefix(testUrl), authenticateMetho, out messageJson, parms, false, false);
                json_AccessToken = SerializeHelper.JsonDeserialize<Json_AccessToken>(resultTmpStr);
            }
            catch (Exception ex)
            {
                throw ex;
            }


            // A null deserialization result is turned into an ArgumentException, so callers never
            // get a half-finished authentication.
            if (json_AccessToken == null)
            {
                throw new ArgumentException("accessToken返回值为空，参数错误！！！");
            }
            // A call with a test address only checks that authentication succeeds. It leaves the
            // shared token untouched, so later logins keep using the token from the default
            // server.
            if (testUrl == null)
            {
                CommonConst.Token = json_AccessToken.access_token;
            }
        }


        /// <summary>
        /// V8登录默认使用的方法
        /// </summary>
        /// <param name="loginName">采点系统登录用户名</param>
        /// <param name="loginPassword">采点系统登录密码</param>
        /// <param name="version">客户端版本id</param>
        /// <returns></returns>
        public Json_LoginResult Login(string loginName, string loginPassword, string version)
        {
            Json_LoginResult login = null;
            //【2.0】调用认证服务认证
            Hashtable parms = new Hashtable();
            parms["loginName"] = loginName;
            parms["loginPassword"] = loginPassword;
            parms["version"] = version;
            // When no token has been stored yet, an empty string is sent instead of null.
            parms["access_token"] = CommonConst.Token == null ? "" : CommonConst.Token.ToString();
            string loginMethod = "third/pkClient/login.htm";
            try
            {
                string messageJson = "";
                string resultTmpStr = WebRequestHelper.QueryStrGetWebService(GetServerUrlPrefix(), loginMethod, out messageJson, parms, false, true);
                // The raw reply is logged before it is deserialized, so it is kept even if
                // deserialization throws.
                CommonHelper.Log.SaveAs(GetType(), "【V8login】接口JSON返回：" + resultTmpStr, null);
                login = SerializeHelper.JsonDeserialize<Json_LoginResult>(resultTmpStr);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // No null check is made here, so the caller gets whatever the deserializer returns,
            // and that may be null.
            return login;
        }

        /// <summary>
        /// 智文执行局登录方法
        /// </summary>
        /// <param name="loginName"></param>
        /// <param name="loginPassword"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        public Json_LoginResult ZWZXLogin(string loginName, string loginPassword, string version)
        {
            Json_LoginResult login = null;
            //【2.0】调用认证服务认证
            Hashtable parms = new Hashtable();
            parms["loginName"] = loginName;
            parms["loginPassword"] = loginPassword;
            parms["version"] = version;
            // Unlike Login, the token is passed as stored, so it is null if UserAuthenticate has
            // not run.
            parms["access_token"] = CommonConst.Token;
            string loginMethod = "third/pkClient/loginZWZX.htm";
            try
            {
                string messageJson = "";
                string resultTmpStr = WebRequestHelper.QueryStrGetWebService(GetServerUrlPrefix(), loginMethod, out messageJson, parms, false, true);
                login = SerializeHelper.JsonDeserialize<Json_LoginResult>(resultTmpStr);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return login;
        }

        /// <summary>
        /// 获前置系统的url地址
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public string GetServerUrlPrefix(string url = null)
        {
            string result = "";

            // Only null selects the default CommonConst.Url. An empty string is used as given, and
            // the default must not be null or EndsWith will throw.
            if (url == null)
            {
                result = Url;
            }
            else
            {
                result = url;
            }
            if (result.EndsWith("/"))
            {
                result = result.Substring(0, result.Length - 1);
            }
            return result;
        }
    }
}
