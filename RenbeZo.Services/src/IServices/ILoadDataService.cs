/*
 * Declares term listing, server time, login checks, term data download and term id settings.
 * DownLoadData and the two plan loaders report through an Action<int, bool> callback instead of a
 * return value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RenbeZo.Models;

namespace RenbeZo.IServices
{
    /// <summary>
    /// 选择学期与下载学期数据
    /// </summary>
    public interface ILoadDataService
    {
        ObservableCollection<TermInfo> SearchTerms();

        DateTime GetServerTime();

        bool CheckUserLogin();

        void SaveLoginResult(string userId, string tid);

        void DownLoadData(string termId, string userId, Action<int, bool> action);

        void GetJXTechPlanById(string uid, string tid, Action<int, bool> action);

        void GetWebJxjhData(string uid, string tid, Action<int, bool> action);

        Dictionary<string, object> GetNewlyLoginUrl();

        /// <summary>
        /// The params array lets a caller pass one team id, several, or none.
        /// </summary>
        void CleanScheduleResultByTeamID(params string[] teamids);

        bool SaveAsTermId(string termId);

        string GetTermIdConfig();

        bool GetDataByTermId(string id);

        bool GetShowReasons();

        bool LoginIsLoadDate();

        void SaveUserInitDataInfo();

        UserInfo GetUserLoginInfo();
    }
}
