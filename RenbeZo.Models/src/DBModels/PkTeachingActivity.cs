/*
 * Defines two activity shapes. PkTeachingActivity holds an activity type: a name, icon, PK flag,
 * default flag and creation time. NewPkTeachingActivity repeats those members and adds an admin
 * class ID, an activity week and a term ID, so one object can carry the type together with where
 * and when it applies. Neither class derives from the other, so a value moves between them only by
 * copying each property. NewPkTeachingActivity also lacks [Serializable].
 */
using System;

namespace RenbeZo.Models.DBModels
{
    /// <summary>
    /// 教学活动类型
    /// </summary>
    [Serializable]
    public class  PkTeachingActivity
    {
        #region Propertys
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
        /// ACTIVITY_NAME
        /// </summary>
        private string activity_name;

        public string ACTIVITY_NAME
        {
            get { return this.activity_name; }
            set { this.activity_name = value; }
        }
        /// <summary>
        /// 活动图标
        /// </summary>
        private string activity_ico;
        public string ACTIVITY_ICO
        {
            get { return this.activity_ico; }
            set { this.activity_ico = value; }
        }
        /// <summary>
        /// IS_PK
        /// </summary>
        private int is_pk = -1;
        /// <summary>
        /// An int starting at -1 here, while PkTeachingProcess.IsPk is a bool, so moving the flag
        /// across needs an explicit rule for -1.
        /// </summary>
        public int IS_PK
        {
            get { return this.is_pk; }
            set { this.is_pk = value; }
        }
        /// <summary>
        /// IS_DEFAULT
        /// </summary>
        private string is_default;
        /// <summary>
        /// A string flag that is null when unset; no set of allowed strings is enforced.
        /// </summary>
        public string IS_DEFAULT
        {
            get { return this.is_default; }
            set { this.is_default = value; }
        }
        /// <summary>
        /// CREATE_TIME
        /// </summary>
        private string create_time;
        public string CREATE_TIME
        {
            get { return this.create_time; }
            set { this.create_time = value; }
        }
        #endregion
    }

    /// <summary>
    /// 教学活动类型
    /// </summary>
    public class NewPkTeachingActivity
    {
        #region Propertys
        /// <summary>
        /// ID
        /// </summary>
        private string id;
        /// <summary>
        /// The ID, name, icon, IS_PK, IS_DEFAULT and CREATE_TIME members mirror PkTeachingActivity
        /// with the same defaults, but a change to one class is not reflected in the other.
        /// </summary>
        public string ID
        {
            get { return this.id; }
            set { this.id = value; }
        }
        /// <summary>
        /// ACTIVITY_NAME
        /// </summary>
        private string activity_name;

        public string ACTIVITY_NAME
        {
            get { return this.activity_name; }
            set { this.activity_name = value; }
        }
        /// <summary>
        /// 活动图标
        /// </summary>
        private string activity_ico;
        public string ACTIVITY_ICO
        {
            get { return this.activity_ico; }
            set { this.activity_ico = value; }
        }
        /// <summary>
        /// IS_PK
        /// </summary>
        private int is_pk = -1;
        public int IS_PK
        {
            get { return this.is_pk; }
            set { this.is_pk = value; }
        }
        /// <summary>
        /// IS_DEFAULT
        /// </summary>
        private string is_default;
        public string IS_DEFAULT
        {
            get { return this.is_default; }
            set { this.is_default = value; }
        }
        /// <summary>
        /// CREATE_TIME
        /// </summary>
        private string create_time;
        public string CREATE_TIME
        {
            get { return this.create_time; }
            set { this.create_time = value; }
        }

        /// <summary>
        /// 行政班ID
        /// </summary>
        public string TEACHING_ADMIN_CLASS_ID { get; set; }
        /// <summary>
        /// 活动周次
        /// </summary>
        public int ACTIVITY_WEEK { get; set; }
        /// <summary>
        /// 学期ID
        /// </summary>
        public string PLATFORM_SYS_TERM_ID { get; set; }
        #endregion
    }
}
