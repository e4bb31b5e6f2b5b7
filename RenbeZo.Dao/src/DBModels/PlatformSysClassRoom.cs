/*
 * Serializable data holder for one room record: a name, integer SQUARE, CAPACITY, STATUS and
 * FLOOR_NUM, the building through PLATFORM_SYS_BUILDING_ID, the organisation through
 * PLATFORM_SYS_ORG_ORG_NO, and text PURPOSE, TYPE, CREATE_TIME and IS_DEL.
 */
using System;

namespace RenbeZo.Dao.DBModels
{
    [Serializable]
    public class PlatformSysClassRoom
    {
        private string id;

        public string ID
        {
            get { return id; }
            set { id = value; }
        }
        private string name;

        public string NAME
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// Integer fields default to -1, so an unset SQUARE, CAPACITY, STATUS or FLOOR_NUM is
        /// distinguishable from a real zero.
        /// </summary>
        private int square = -1;

        public int SQUARE
        {
            get { return square; }
            set { square = value; }
        }
        private int capacity = -1;

        public int CAPACITY
        {
            get { return capacity; }
            set { capacity = value; }
        }
        private int status = -1;

        public int STATUS
        {
            get { return status; }
            set { status = value; }
        }
        private int floor_num = -1;

        public int FLOOR_NUM
        {
            get { return floor_num; }
            set { floor_num = value; }
        }
        private string platform_sys_building_id;

        public string PLATFORM_SYS_BUILDING_ID
        {
            get { return platform_sys_building_id; }
            set { platform_sys_building_id = value; }
        }
        private string purpose;

        public string PURPOSE
        {
            get { return purpose; }
            set { purpose = value; }
        }
        private string type;

        public string TYPE
        {
            get { return type; }
            set { type = value; }
        }
        /// <summary>
        /// Refers to the organisation by its number rather than its ID; PlatformSysOrg carries both
        /// an ID and an ORG_NO.
        /// </summary>
        private string platform_sys_org_org_no;

        public string PLATFORM_SYS_ORG_ORG_NO
        {
            get { return platform_sys_org_org_no; }
            set { platform_sys_org_org_no = value; }
        }
        private string create_time;

        public string CREATE_TIME
        {
            get { return create_time; }
            set { create_time = value; }
        }
        /// <summary>
        /// IS_DEL is text here and stays null until set, unlike the integer IS_DEL with a -1
        /// default in PlatformSysAdminClass.
        /// </summary>
        private string is_del;

        public string IS_DEL
        {
            get { return is_del; }
            set { is_del = value; }
        }
    }
}
