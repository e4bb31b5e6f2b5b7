/*
 * Declares reading and updating configuration by key, plus sync, preview and clear operations
 * keyed by term and user ids. Most of these report success as bool; DetectionPCIsData and
 * PrewviewSchool return nothing.
 */
using System.Collections.Generic;

namespace RenbeZo.IServices
{
    /// <summary>
    /// 主窗口：配置、同步与上传课表
    /// </summary>
    public interface IShellService
    {
        string GetConfig(string key);

        string GetConfigNode(string key);

        bool UpdateConfig(string key, string value);

        void DetectionPCIsData();

        bool SyncSchoolTable(string termId, string userNo);

        bool GetSyncAllPCResults(string tid, string uId);

        void PrewviewSchool(string termId, string userId);

        bool ClearUploadedSchool(string termId, string userNo, List<int> weeks);

        bool IsHaveInvalidCourse();

        bool UpdateLastHistoryAutoLogin();
    }
}
