/*
 * Holds one membership row pairing a little-group ID with a user ID, both strings over private
 * fields with no logic. The class has no guard, so a null ID or a repeated pair is stored as
 * given.
 */
using System;

namespace RenbeZo.Models.DBModels
{
    /// <summary>
    /// 教学群组人员中间表
    /// </summary>
    [Serializable]
    public class PkTeachLittleGroupStuMiddle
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
        /// PK_TEACH_LITTLE_GROUP_ID
        /// </summary>
        private string pk_teach_little_group_id;
        public string PK_TEACH_LITTLE_GROUP_ID
        {
            get { return this.pk_teach_little_group_id; }
            set { this.pk_teach_little_group_id = value; }
        }
        /// <summary>
        /// PLATFORM_SYS_USER_ID
        /// </summary>
        private string platform_sys_user_id;
        public string PLATFORM_SYS_USER_ID
        {
            get { return this.platform_sys_user_id; }
            set { this.platform_sys_user_id = value; }
        }
    }
}
