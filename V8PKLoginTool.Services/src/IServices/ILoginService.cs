/*
 * Login-side service contract: user and server history as observable collections for binding,
 * checking and saving a server address, and two login variants returning UserLoginResult.
 */
using System.Collections.ObjectModel;
using V8PKLoginTool.Models;

namespace V8PKLoginTool.IServices
{
    public interface ILoginService
    {
        ObservableCollection<UserInfo> SearchHistory();

        string SearchLastService();

        ObservableCollection<ServiceInfo> SearchServiceHistory();

        /// <summary>
        /// 验证登录服务器地址是否正确
        /// </summary>
        bool CheckLogin(string testUrl);

        /// <summary>
        /// 保存服务端地址
        /// </summary>
        bool SaveService(string url);

        UserLoginResult Login(string loginName, string loginPass, bool isAutoLogin, bool isSelectRenbeZo);

        UserLoginResult ZWZXLogin(string loginName, string loginPass, bool isAutoLogin, bool isSelectRenbeZo);
    }
}
