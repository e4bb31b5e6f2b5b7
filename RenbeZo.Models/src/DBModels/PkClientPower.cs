/*
 * Holds one record's four values in private fields behind plain get/set properties, with no
 * validation or logic of its own.
 */
using System;

namespace RenbeZo.Models.DBModels
{
    /// <summary>
    /// Marks the class serializable, so the private backing fields are what a field-based
    /// serializer stores.
    /// </summary>
    [Serializable]
    public class PkClientPower
    {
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

        public string PLATFORM_SYS_USER_ID
        {
            get
            {
                return platform_sys_user_id;
            }
            set
            {
                platform_sys_user_id = value;
            }
        }

        public int TYPE
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }

        /// <summary>
        /// Kept as a string, so no date parsing or format check happens here.
        /// </summary>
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
        string id;
        string platform_sys_user_id;
        string create_time;
        /// <summary>
        /// A new instance reports TYPE as -1 rather than 0 until it is assigned.
        /// </summary>
        int type = -1;
    }
}
