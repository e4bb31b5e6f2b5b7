/*
 * Wraps CollectionDao in static calls that insert, delete and look up collected view-level
 * entries, and turns away empty ids before they reach the DAO. The list search adds display data
 * to each DAO row: a full name fetched from CommonDataHelper by view level, and a short name cut
 * from it. SearchStatus gives each requested id a tree-button state, based on the ids that
 * PkResultStatusService returns.
 */
using System.Collections.Generic;
using RenbeZo.Dao;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Models.System;

namespace RenbeZo.Services
{
    public static class CollectionService
    {
        #region Public Methods

        public static bool Insert(ViewLevelEnum viewLevel, string viewLevelId, out string keyId)
        {
            // Assigned first so the out parameter is set even when the empty-id guard returns
            // false.
            keyId = string.Empty;

            if (string.IsNullOrEmpty(viewLevelId)) { return false; }

            return CollectionDao.Insert(viewLevel, viewLevelId, out keyId);
        }

        public static bool Delete(string keyId)
        {
            if (string.IsNullOrEmpty(keyId)) { return false; }

            return CollectionDao.Delete(keyId);
        }

        public static bool DeleteAll()
        {

            return CollectionDao.DeleteAll();
        }

        public static List<CollectionInfo> Search(ViewLevelEnum viewLevel)
        {
            List<CollectionInfo> list = CollectionDao.Search(viewLevel);
            // A null or empty DAO result is passed back unchanged, so callers can receive null.
            if (list == null || list.Count == 0) { return list; }
            list.ForEach(n =>
               {
                   switch (n.ViewLevel)
                   {
                       case ViewLevelEnum.Class:
                           n.ViewLevelFullName = CommonDataHelper.GetAdminClassName(n.ViewLevelId);
                           break;
                       case ViewLevelEnum.Teacher:
                           n.ViewLevelFullName = CommonDataHelper.GetTeacherName(n.ViewLevelId);
                           break;
                       // School rows get no name lookup and keep whatever full name the row
                       // already holds.
                       case ViewLevelEnum.School:
                           break;
                       default:
                           // Any view level other than Class, Teacher or School is named as a
                           // classroom.
                           n.ViewLevelFullName = CommonDataHelper.GetClassRoomName(n.ViewLevelId, true);
                           break;
                   }
                   // A 20-character name becomes its first 16 characters plus "...", 19 in all. A
                   // name of 16 or fewer is copied as is.
                   if (n.ViewLevelFullName.Length > 16)
                   {
                       n.ViewLevelName = n.ViewLevelFullName.Substring(0, 16) + "...";
                   }
                   else
                   {
                       n.ViewLevelName = n.ViewLevelFullName;
                   }
               });

            return list;
        }

        public static string Search(ViewLevelEnum viewLevel, string viewLevelId)
        {
            if (string.IsNullOrEmpty(viewLevelId)) { return null; }
            object val = CollectionDao.Search(viewLevel, viewLevelId);
            // A null DAO result gives null; anything else is returned as its string form.
            if (val != null) { return val.ToString(); }

            return null;
        }

        public static Dictionary<string, TreeItemState> SearchStatus(ViewLevelEnum viewLevel, List<string> viewLevelIds)
        {
            Dictionary<string, TreeItemState> states = new Dictionary<string, TreeItemState>();
            // Null or empty input returns null rather than the empty dictionary created above.
            if (viewLevelIds == null || viewLevelIds.Count == 0) { return null; }
            ServiceLeftTreeDao2.Instance.PkAdminTeachclassMiddle = CommonDataHelper.ClassMiddle;

            // 已参加
            List<string> ids1 = PkResultStatusService.Search(viewLevel, TreeItemState.ButtonPkDisabled, TreeItemState.ButtonStaresDisabled);
            foreach (string tid in viewLevelIds)
            {
                // Empty ids are skipped and get no entry.
                if (string.IsNullOrEmpty(tid)) { continue; }
                // Ids found among the participated results get the disabled state; all others get
                // ButtonPk2. Each id must appear only once, because Dictionary.Add throws on a
                // repeated key.
                if (ids1.Contains(tid))
                {
                    states.Add(tid, TreeItemState.ButtonPkDisabled);
                }
                else
                {
                    states.Add(tid, TreeItemState.ButtonPk2);
                }
            }

            return states;
        }
        #endregion
    }
}
