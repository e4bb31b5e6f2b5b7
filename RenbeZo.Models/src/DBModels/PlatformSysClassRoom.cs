/*
 * Serializable entry for a named room with area, capacity, status and floor numbers plus building,
 * purpose, type and org strings, each in a private field behind a plain get/set property. No
 * property checks ranges, so a zero or negative capacity is stored unchanged.
 */
using System;

namespace RenbeZo.Models.DBModels
{
    [Serializable]
    public class PlatformSysClassRoom
    {
        #region STATICS
        #endregion

        #region FIELDS
        private string id;
        private string name;
        /// <summary>
        /// SQUARE, CAPACITY, STATUS and FLOOR_NUM start at -1; a test like CAPACITY &gt;= 30 is
        /// false for a room whose capacity was never set, because -1 &lt; 30, while a test like
        /// CAPACITY != 0 would pass it.
        /// </summary>
        private int square = -1;
        private int capacity = -1;
        private int status = -1;
        private int floor_num = -1;
        private string platform_sys_building_id;
        private string purpose;
        /// <summary>
        /// PURPOSE and TYPE are free strings; nothing here converts them to ClassRoomTypeEnum or
        /// any other enum.
        /// </summary>
        private string type;
        private string platform_sys_org_org_no;
        private string create_time;
        /// <summary>
        /// IS_DEL is a string starting as null, unlike the int IS_DEL of PlatformSysAdminClass and
        /// PlatformSysOrg, so code reading it has to handle null as well as its stored text.
        /// </summary>
        private string is_del;
        #endregion

        #region CONSTRUCTIONS
        #endregion

        #region PROPERTIES
        public string ID
        {
            get { return this.id; }
            set { this.id = value; }
        }

        public string NAME
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public int SQUARE
        {
            get { return this.square; }
            set { this.square = value; }
        }

        public int CAPACITY
        {
            get { return this.capacity; }
            set { this.capacity = value; }
        }

        public int STATUS
        {
            get { return this.status; }
            set { this.status = value; }
        }

        public int FLOOR_NUM
        {
            get { return this.floor_num; }
            set { this.floor_num = value; }
        }

        public string PLATFORM_SYS_BUILDING_ID
        {
            get { return this.platform_sys_building_id; }
            set { this.platform_sys_building_id = value; }
        }

        public string PURPOSE
        {
            get { return this.purpose; }
            set { this.purpose = value; }
        }

        public string TYPE
        {
            get { return this.type; }
            set { this.type = value; }
        }

        public string PLATFORM_SYS_ORG_ORG_NO
        {
            get { return this.platform_sys_org_org_no; }
            set { this.platform_sys_org_org_no = value; }
        }

        public string CREATE_TIME
        {
            get { return this.create_time; }
            set { this.create_time = value; }
        }

        public string IS_DEL
        {
            get { return this.is_del; }
            set { this.is_del = value; }
        }
        #endregion

        #region DELEGATES & EVENTS
        #endregion
    }
}
