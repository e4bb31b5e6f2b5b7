/*
 * Holds one little-group record: its ID, name, parent group ID and term, each a string property
 * over a private field with no logic. PkTeachLittleGroupStuMiddle refers to a group through
 * PK_TEACH_LITTLE_GROUP_ID, and PkScheduleResultsClient carries a field of the same name.
 */
using System;

namespace RenbeZo.Models.DBModels
{
    /// <summary>
    /// 教学群组
    /// </summary>
    [Serializable]
    public class PkTeachLittleGroup
    {
        /// <summary>
        /// ID
        /// </summary>
        private string id;
        public string ID
        {
            get { return this.id; }
            set { this.id = value; }
        }
        /// <summary>
        /// GROUP_NAME
        /// </summary>
        private string group_name;
        public string GROUP_NAME
        {
            get { return this.group_name; }
            set { this.group_name = value; }
        }
        /// <summary>
        /// PK_TEACH_GROUP_ID
        /// </summary>
        private string pk_teach_group_id;
        /// <summary>
        /// Only stores the parent ID; nothing here loads or checks the parent group.
        /// </summary>
        public string PK_TEACH_GROUP_ID
        {
            get { return this.pk_teach_group_id; }
            set { this.pk_teach_group_id = value; }
        }
        /// <summary>
        /// PLATFORM_SYS_TERM_ID
        /// </summary>
        private string platform_sys_term_id;
        public string PLATFORM_SYS_TERM_ID
        {
            get { return this.platform_sys_term_id; }
            set { this.platform_sys_term_id = value; }
        }
    }
}
