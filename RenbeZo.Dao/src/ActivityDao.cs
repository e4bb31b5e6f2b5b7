/*
 * Reads the week-by-week teaching activities of a term from the local SQLite database by joining
 * PK_TEACHING_PROCESS rows to PK_TEACHING_ACTIVITY on the activity id.
 * SQLiteDBHelper.Instance.SelectList fills SysActivityWeek properties by the column aliases Week,
 * Name, Ico and IsSchedul, so changing an alias leaves the matching property unfilled. One
 * overload narrows the rows to a single admin class. The other returns every class of the term and
 * adds AdminClassId so the rows can be told apart.
 */
using System.Collections.Generic;
using System.Linq;
using RenbeZo.Models;
using RenbeZo.Global;
using System.Data.SQLite;

namespace RenbeZo.Dao
{
    public static class ActivityDao
    {
        public static IEnumerable<SysActivityWeek> Search(string termId,string classId)
        {
            SQLiteParameter[] parameters={
                                            new SQLiteParameter("@TermId",termId),
                                            new SQLiteParameter("@ClassId",classId)
                                         };
            // Rows whose name, icon or schedule flag is null are filtered out, so a process row
            // that the left join leaves without activity data is not returned.
            string sql = @"select ACTIVITY_WEEK as Week,
                                   ACTIVITY_NAME as Name,
                                   ACTIVITY_ICO as Ico,
                                   IS_PK AS IsSchedul from PK_TEACHING_PROCESS 
                                   left join PK_TEACHING_ACTIVITY
                                   on PK_TEACHING_PROCESS.PK_TEACHING_ACTIVITY_ID=PK_TEACHING_ACTIVITY.ID
                            where PK_TEACHING_PROCESS.PLATFORM_SYS_TERM_ID=@TermId 
                                  and TEACHING_ADMIN_CLASS_ID=@ClassId
                                  and Name is not null
                                  and Ico is not null
                                  and IsSchedul is not null";

            return SQLiteDBHelper.Instance.SelectList<SysActivityWeek>(sql, parameters);
        }


        /// <summary>
        /// Same query without the class filter. For a term with two classes the result mixes both,
        /// and AdminClassId tells them apart.
        /// </summary>
        public static IEnumerable<SysActivityWeek> Search(string termId)
        {
            SQLiteParameter[] parameters={
                                            new SQLiteParameter("@TermId",termId),
                                         };
            string sql = @"select ACTIVITY_WEEK as Week,
                                   ACTIVITY_NAME as Name,
                                   ACTIVITY_ICO as Ico,
TEACHING_ADMIN_CLASS_ID as AdminClassId,
                                   IS_PK AS IsSchedul from PK_TEACHING_PROCESS 
                                   left join PK_TEACHING_ACTIVITY
                                   on PK_TEACHING_PROCESS.PK_TEACHING_ACTIVITY_ID=PK_TEACHING_ACTIVITY.ID
                            where PK_TEACHING_PROCESS.PLATFORM_SYS_TERM_ID=@TermId 
                                  and Name is not null
                                  and Ico is not null
                                  and IsSchedul is not null";

            return SQLiteDBHelper.Instance.SelectList<SysActivityWeek>(sql, parameters);
        }
    }
}
