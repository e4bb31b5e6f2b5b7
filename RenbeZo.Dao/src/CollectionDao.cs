/*
 * Keeps the user's collected schedule views in pk_schedule_collection, one row per view level and
 * viewed id, scoped to CommonConst.TermId. Insert hands back the generated Guid key, which Delete
 * later takes. DeleteAll clears only the current term. The write methods report true when at least
 * one row changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using RenbeZo.Models.Enums;
using RenbeZo.Models;
using RenbeZo.Global;

namespace RenbeZo.Dao
{
    public static class CollectionDao
    {
        public static bool Insert(ViewLevelEnum viewLevel, string viewLevelId,out string keyId)
        {
            string sql = "insert into pk_schedule_collection(ID,ViewLevel,ViewLevelId,TermId) values(@ID,@ViewLevel,@ViewLevelId,@TermId)";
            SQLiteParameter[] parameters = { 
                                               new SQLiteParameter("@ID",DbType.String){Value=keyId=Guid.NewGuid().ToString()},
                                               new SQLiteParameter("@ViewLevel",DbType.Int32){Value=viewLevel.GetHashCode()},
                                               new SQLiteParameter("@ViewLevelId",DbType.String){Value=viewLevelId},
                                               new SQLiteParameter("@TermId",DbType.String){Value=CommonConst.TermId}
                                           };

            return SQLiteDBHelper.Instance.ExecuteNonQuery(sql, parameters) > 0;
        }

        public static bool Delete(string keyId)
        {
            string sql = "delete from pk_schedule_collection where ID=@ID";
            SQLiteParameter[] parameters = { 
                                               new SQLiteParameter("@ID",DbType.String){Value=keyId}};
            // False means no row had that key.
            return SQLiteDBHelper.Instance.ExecuteNonQuery(sql, parameters) > 0;
        }


        public static bool DeleteAll()
        {
            string sql = "delete from pk_schedule_collection where TermId=@TermId";
            SQLiteParameter[] parameters = { 
                                               new SQLiteParameter("@TermId",DbType.String){Value=CommonConst.TermId}
                                           };
            // Returns false when the term had no collections, which is not an error.
            return SQLiteDBHelper.Instance.ExecuteNonQuery(sql, parameters) > 0;
        }

        public static List<CollectionInfo> Search(ViewLevelEnum viewLevel)
        {
            // Rows of the current term and the given level are mapped onto CollectionInfo by
            // column name.
            string sql = "select ID,ViewLevel,ViewLevelId from pk_schedule_collection where TermId=@TermId and ViewLevel=@ViewLevel";
            SQLiteParameter[] parameters = {
                                               new SQLiteParameter("@ViewLevel",DbType.Int32){Value=viewLevel.GetHashCode()},                                               
                                               new SQLiteParameter("@TermId",DbType.String){Value=CommonConst.TermId}
                                           };
            return SQLiteDBHelper.Instance.SelectList<CollectionInfo>(sql, parameters);
        }

        public static object Search(ViewLevelEnum viewLevel,string viewLevelId)
        {
            string sql = "select ID from pk_schedule_collection where ViewLevel=@ViewLevel and ViewLevelId=@ViewLevelId and TermId=@TermId";
            SQLiteParameter[] parameters = {
                                               new SQLiteParameter("@ViewLevel",DbType.Int32){Value=viewLevel.GetHashCode()},
                                               new SQLiteParameter("@ViewLevelId",DbType.String){Value=viewLevelId},
                                               new SQLiteParameter("@TermId",DbType.String){Value=CommonConst.TermId}
                                           };
            // Returns the scalar result of the ID lookup as an untyped object. This is the key
            // that Delete expects.
            return SQLiteDBHelper.Instance.ExecuteScalar(sql, parameters);
        }
    }
}
