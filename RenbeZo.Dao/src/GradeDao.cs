/*
 * Reads all PLATFORM_SYS_GRADE rows into SysGrade objects through column aliases.
 */
using System.Collections.Generic;
using RenbeZo.Global;
using RenbeZo.Models;

namespace RenbeZo.Dao
{
    public static class GradeDao
    {
        public static IEnumerable<SysGrade> Search()
        {
            // The status and deletion condition sits inside a SQL comment, so inactive and deleted
            // grades are returned too.
            string sql = @"select ID AS GradeId,
                           YEAR AS GradeYear,
                           NAME AS GradeName 
                           from PLATFORM_SYS_GRADE /*where STATUS=1 and IFNULL(IS_DEL,0)=0*/";
            return SQLiteDBHelper.Instance.SelectList<SysGrade>(sql, null);
        }
    }
}
