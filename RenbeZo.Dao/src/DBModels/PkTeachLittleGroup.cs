/*
 * Holds one little group: its name, a teaching group id and a term id, all stored as strings
 * through properties that do no checks.
 */
using System;

namespace RenbeZo.Dao.DBModels
{
    [Serializable]
    public class PkTeachLittleGroup
    {
        private string id;
        /// <summary>
        /// GROUP_NAME is free text; duplicate names across groups are not prevented here.
        /// </summary>
        private string group_name;
        /// <summary>
        /// PK_TEACH_GROUP_ID is not checked against any group, so a null or unknown id is kept as
        /// given.
        /// </summary>
        private string pk_teach_group_id;
        private string platform_sys_term_id;

        public String ID
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }

        public String GROUP_NAME
        {
            get
            {
                return this.group_name;
            }
            set
            {
                this.group_name = value;
            }
        }

        public String PK_TEACH_GROUP_ID
        {
            get
            {
                return this.pk_teach_group_id;
            }
            set
            {
                this.pk_teach_group_id = value;
            }
        }

        public String PLATFORM_SYS_TERM_ID
        {
            get
            {
                return this.platform_sys_term_id;
            }
            set
            {
                this.platform_sys_term_id = value;
            }
        }

    }

}
