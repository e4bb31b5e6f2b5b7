/*
 * Persistence contract for login history: saved server addresses and users, the last server used,
 * and switching auto-login off.
 */
using System.Collections.Generic;
using V8PKLoginTool.Models;

namespace V8PKLoginTool.IServices
{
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
