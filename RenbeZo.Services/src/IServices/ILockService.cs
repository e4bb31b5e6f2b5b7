/*
 * Declares loading, clearing, listing lockable week items and locking or unlocking them.
 * LockSchool has two overloads: one takes plain ids and returns nothing, the other maps week items
 * to week numbers and returns an int.
 */
using System.Collections.Generic;
using RenbeZo.Models.Enums;
using RenbeZo.Models.Lock;

namespace RenbeZo.IServices
{
    /// <summary>
    /// 批量锁定课表
    /// </summary>
    public interface ILockService
    {
        void LoadData();

        void ClearData();

        IEnumerable<LockWeekItem> SearchWeekItem(TreeItemType itemType, string itemObjectId, string termId, string[] adminDomain, TreeItemType viewType = TreeItemType.None);

        void LockSchool(IEnumerable<string> schoolIds, bool isLock);

        int LockSchool(Dictionary<LockWeekItem, List<int>> lockParm, int curWeek, bool isLock);

        int BatchLockSchool(string termId, int curWeek, bool isLock, string[] adminDomain);
    }
}
