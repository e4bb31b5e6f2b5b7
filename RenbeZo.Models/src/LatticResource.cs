/*
 * Turns the resource IDs held in one object into a SQL condition fragment on a schedule table
 * aliased sched. The fragment begins with and or or, so it only forms valid SQL when appended
 * after an existing condition. ID lists are joined through DataHelper.ConcatListSQLData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RenbeZo.Models
{
    /// <summary>
    ///占用课程 取数据(选修课)
    /// </summary>
    public class LatticResource
    {

        public IEnumerable<string> TeachClassIds { get; set; }

        public string TeachLittleGroupId { get; set; }

        public IEnumerable<string> AdminClassIds { get; set; }

        public IEnumerable<string> TeacherIds { get; set; }

        public IEnumerable<string> ClassRoomIds { get; set; }
        /// <summary>
        /// 转换为sql
        /// </summary>
        /// <returns></returns>
        public string ToSQLString()
        {
            // Throws only when both collections are null; empty collections pass this check and
            // can produce an empty string.
            if (TeachClassIds == null && TeacherIds == null)
            {
                throw new Exception("LatticResource出错，无教学资源#42#");
            }
            StringBuilder sqlstr = new StringBuilder();
            // A teacher ID may match either the major or the adjuvant teacher column. The
            // classroom and admin class filters are added only inside this branch, so they have no
            // effect when no teachers are given.
            if (this.TeacherIds != null && this.TeacherIds.Count() > 0)
            {
                sqlstr.Append(" and (sched.MAJOR_TEA_ID_STR in ("); sqlstr.Append(CommonHelper.DataHelper.ConcatListSQLData(TeacherIds)).Append(")");
                sqlstr.Append(" or sched.ADJUVANT_TEA_ID_STR in (").Append(CommonHelper.DataHelper.ConcatListSQLData(TeacherIds)).Append("))");

                if (this.ClassRoomIds != null && this.ClassRoomIds.Count() > 0)
                {
                    sqlstr.Append(" and sched.CLASS_ROOM_ID_STR in (").Append(CommonHelper.DataHelper.ConcatListSQLData(this.ClassRoomIds)).Append(")");
                }
                if (this.AdminClassIds != null && this.AdminClassIds.Count() > 0)
                {
                    sqlstr.Append(" and  sched.TEACHING_ADMIN_CLASS_ID_STR in (").Append(CommonHelper.DataHelper.ConcatListSQLData(this.AdminClassIds)).Append(")");
                }
            }

            if (this.TeachClassIds != null && TeachClassIds.Count() > 0)
            {
                sqlstr.Append(" or sched.PK_TEACH_CLASS_ID in (");
                sqlstr.Append(CommonHelper.DataHelper.ConcatListSQLData(TeachClassIds)).Append(")");
            }
            if (!string.IsNullOrEmpty(this.TeachLittleGroupId))
            {
                // The group ID is embedded in single quotes, with any single quote inside it
                // doubled.
                sqlstr.Append(" and sched.PK_TEACH_LITTLE_GROUP_ID='").Append(TeachLittleGroupId.Replace("'", "''")).Append("'");
            }
            return sqlstr.ToString();
        }
    }
}
