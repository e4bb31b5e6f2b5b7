/*
 * Serializable entry for a user with a number, a name, gender and type codes, mobile and email
 * strings, a credential type and number, a deletion marker and a creation time, each in a private
 * field behind a plain get/set property with no checks.
 */
using System;

namespace RenbeZo.Models.DBModels
{
    [Serializable]
    public class PlatformSysUser
    {
        #region STATICS
        #endregion

        #region FIELDS
        private string id;
        private string user_number;
        private string name;
        /// <summary>
        /// GENDER and TYPE start at -1, so an unset code is distinguishable from 0; neither is
        /// mapped to an enum or limited to a range here.
        /// </summary>
        private int gender = -1;
        /// <summary>
        /// MOBILE, EMAIL and CREDENTIAL_NUMBER are stored exactly as assigned, with no format
        /// check.
        /// </summary>
        private string mobile;
        private string email;
        private string credential_type;
        private string credential_number;
        private int type = -1;
        /// <summary>
        /// IS_DEL is a string starting as null, as in PlatformSysClassRoom and PlatformSysTerm, not
        /// the int IS_DEL of PlatformSysAdminClass and PlatformSysOrg.
        /// </summary>
        private string is_del;
        private string create_time;
        #endregion

        #region CONSTRUCTIONS
        #endregion

        #region PROPERTIES
        public string ID
        {
            get { return this.id; }
            set { this.id = value; }
        }

        public string USER_NUMBER
        {
            get { return this.user_number; }
            set { this.user_number = value; }
        }

        public string NAME
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public int GENDER
        {
            get { return this.gender; }
            set { this.gender = value; }
        }

        public string MOBILE
        {
            get { return this.mobile; }
            set { this.mobile = value; }
        }

        public string EMAIL
        {
            get { return this.email; }
            set { this.email = value; }
        }

        public string CREDENTIAL_TYPE
        {
            get { return this.credential_type; }
            set { this.credential_type = value; }
        }

        public string CREDENTIAL_NUMBER
        {
            get { return this.credential_number; }
            set { this.credential_number = value; }
        }

        public int TYPE
        {
            get { return this.type; }
            set { this.type = value; }
        }

        public string IS_DEL
        {
            get { return this.is_del; }
            set { this.is_del = value; }
        }

        public string CREATE_TIME
        {
            get { return this.create_time; }
            set { this.create_time = value; }
        }
        #endregion

        #region DELEGATES & EVENTS
        #endregion
    }
}
