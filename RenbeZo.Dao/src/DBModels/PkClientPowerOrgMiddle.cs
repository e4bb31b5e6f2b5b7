/*
 * Serializable link row pairing a PK_CLIENT_POWER_ID with an org number, plus its own key and
 * creation time. All four values are strings, and there is no logic beyond get and set.
 */
using System;

namespace RenbeZo.Dao.DBModels
{
    [Serializable()]
    public class PkClientPowerOrgMiddle
    {
        private string id;
        /// <summary>
        /// The two link fields are plain ids, and this class does not check that the referenced
        /// rows exist.
        /// </summary>
        private string pk_client_power_id;
        private string platform_sys_org_no;
        private string create_time;

        public string ID
        {
            get
            {
                return id;
            }

            set
            {
                id = value;
            }
        }

        public string PK_CLIENT_POWER_ID
        {
            get
            {
                return pk_client_power_id;
            }

            set
            {
                pk_client_power_id = value;
            }
        }

        public string PLATFORM_SYS_ORG_NO
        {
            get
            {
                return platform_sys_org_no;
            }

            set
            {
                platform_sys_org_no = value;
            }
        }

        public string CREATE_TIME
        {
            get
            {
                return create_time;
            }

            set
            {
                create_time = value;
            }
        }
    }
}
