/*
 * A serializable data holder with four plain get/set properties, each backed by its own private
 * field with no checks or conversion.
 */
using System;

namespace RenbeZo.Dao.DBModels
{
    [Serializable]
    public class PkClientPower
    {
        public PkClientPower()
        {
        }

        private string id;
        public string ID
        {
            get { return id; }
            set { this.id = value; }
        }

        private string platform_sys_user_id;
        public string PLATFORM_SYS_USER_ID
        {
            get { return platform_sys_user_id; }
            set { this.platform_sys_user_id = value; }
        }

        /// <summary>
        /// Starts at -1, so an instance whose TYPE was never assigned reads -1 rather than 0.
        /// </summary>
        private int type = -1;
        public int TYPE
        {
            get { return type; }
            set { this.type = value; }
        }

        /// <summary>
        /// The creation time is kept as a string, so no date parsing or format check happens here.
        /// </summary>
        private string create_time;
        public string CREATE_TIME
        {
            get { return create_time; }
            set { this.create_time = value; }
        }

    }
}
