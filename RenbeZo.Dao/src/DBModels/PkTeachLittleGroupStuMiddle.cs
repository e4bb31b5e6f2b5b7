/*
 * Pairs one little group id with one user id, one pair per object, as three strings passed
 * straight through their properties.
 */
using System;

namespace RenbeZo.Dao.DBModels
{
    [Serializable]
    public class PkTeachLittleGroupStuMiddle
    {
        private string id;
        /// <summary>
        /// Neither id is checked, so the same pair can appear in several objects, and null ids are
        /// stored as given.
        /// </summary>
        private string pk_teach_little_group_id;
        private string platform_sys_user_id;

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

        public String PK_TEACH_LITTLE_GROUP_ID
        {
            get
            {
                return this.pk_teach_little_group_id;
            }
            set
            {
                this.pk_teach_little_group_id = value;
            }
        }

        public String PLATFORM_SYS_USER_ID
        {
            get
            {
                return this.platform_sys_user_id;
            }
            set
            {
                this.platform_sys_user_id = value;
            }
        }

    }

}
