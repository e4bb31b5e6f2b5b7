/*
 * LoginViewModel calls Login on a worker thread, CheckLogin to test an address, and SaveService
 * only after a passing test. It also calls both history searches and SearchLastService from Init.
 */
using System.Collections.ObjectModel;
using RenbeZo.Models;

namespace RenbeZo.IServices
{
    /// <summary>
    /// 登录
    /// </summary>
    public interface ILoginService
    {
        UserLoginResult Login(string loginName, string loginPass, bool isAutoLogin);

        bool CheckLogin(string testUrl);

        bool SaveService(string url);

        ObservableCollection<UserInfo> SearchHistory();

        ObservableCollection<ServiceInfo> SearchServiceHistory();

        string SearchLastService();
    }
}
