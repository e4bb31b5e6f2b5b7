/*
 * Loads and clears working data, clears timetables returning results per object type, and looks up
 * list rows by ids.
 */
using System.Collections.Generic;
using RenbeZo.Models;
using RenbeZo.Models.ClearSchool;
using RenbeZo.Models.Enums;

namespace RenbeZo.IServices
{
    /// <summary>
    /// 清除课表
    /// </summary>
    public interface IClearSchoolService
    {
        void LoadData();

        void ClearData();

        IEnumerable<ClearSchoolResultInfo> ClearSchool(ClearSchoolParamInfo param);

        IEnumerable<ClearSchoolItemInfo> GetItemObjectValues(TreeItemType itemType, params string[] itemIds);
    }
}
