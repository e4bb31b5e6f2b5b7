/*
 * Declares reading and saving the history of server addresses and users, reading the last address,
 * and cancelling automatic login; the save methods report success as bool.
 */
using System.Collections.Generic;
using RenbeZo.Models;

namespace RenbeZo.IServices
{
    /// <summary>
    /// 登录用户与服务器地址的历史记录
    /// </summary>
    public interface ILoginInfoService
    {
        IEnumerable<ServiceInfo> SearchServiceHistory();

        bool SaveService(string url);

        IEnumerable<UserInfo> SearchUserHistory();

        bool SaveUserInfo(UserInfo userInfo);

        string SearchLastService();

        bool CancelAutoLogin();
    }
}
