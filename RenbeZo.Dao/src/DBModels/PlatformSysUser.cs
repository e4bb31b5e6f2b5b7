/*
 * Serializable data holder for one user: number, name, integer GENDER and TYPE, contact fields
 * MOBILE and EMAIL, a credential type and number, and text IS_DEL and CREATE_TIME.
 */
using System;

namespace RenbeZo.Dao.DBModels
{
    [Serializable]
    public class PlatformSysUser
    {
        private string id;

        public string ID
        {
            get { return id; }
            set { id = value; }
        }
        private string user_number;

        public string USER_NUMBER
        {
            get { return user_number; }
            set { user_number = value; }
        }
        private string name;

        public string NAME
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// GENDER and TYPE default to -1, so an instance built without them reads -1 rather than 0;
        /// the meaning of each number is not fixed by this type.
        /// </summary>
        private int gender = -1;

        public int GENDER
        {
            get { return gender; }
            set { gender = value; }
        }
        private string mobile;

        public string MOBILE
        {
            get { return mobile; }
            set { mobile = value; }
        }
        private string email;

        public string EMAIL
        {
            get { return email; }
            set { email = value; }
        }
        /// <summary>
        /// Credential type and number are both free text; nothing here checks their format or that
        /// they are set together.
        /// </summary>
        private string credential_type;

        public string CREDENTIAL_TYPE
        {
            get { return credential_type; }
            set { credential_type = value; }
        }
        private string credential_number;

        public string CREDENTIAL_NUMBER
        {
            get { return credential_number; }
            set { credential_number = value; }
        }
        private int type = -1;

        public int TYPE
        {
            get { return type; }
            set { type = value; }
        }
        /// <summary>
        /// IS_DEL is a string that is null until assigned.
        /// </summary>
        private string is_del;

        public string IS_DEL
        {
            get { return is_del; }
            set { is_del = value; }
        }
        private string create_time;

        public string CREATE_TIME
        {
            get { return create_time; }
            set { create_time = value; }
        }
    }
}
