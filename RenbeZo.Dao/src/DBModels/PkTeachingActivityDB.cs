/*
 * Defines two records for a teaching activity with the same six fields and defaults.
 * PkTeachingActivity is marked serializable; NewPkTeachingActivity adds a teaching admin class id,
 * an activity week and a term id as auto-properties. Both pass values straight through their
 * properties without checks, so copying one into the other is a field-by-field assignment of
 * matching names.
 */
using System;

namespace RenbeZo.Dao.DBModels
{
    [Serializable]
    public class PkTeachingActivity
    {
        private string id;
        private string activity_name;
        private string activity_ico;
        /// <summary>
        /// IS_PK is an Int32 starting at -1, while PkTeachingProcess keeps IsPk as a Boolean, so
        /// moving the flag between them needs a conversion, and -1 has no bool counterpart.
        /// </summary>
        private Int32 is_pk = -1;
        /// <summary>
        /// IS_DEFAULT is a string flag, not a bool, so its values are whatever text the writer
        /// stored.
        /// </summary>
        private string is_default;
        private string create_time;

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

        public String ACTIVITY_NAME
        {
            get
            {
                return this.activity_name;
            }
            set
            {
                this.activity_name = value;
            }
        }

        public String ACTIVITY_ICO
        {
            get
            {
                return this.activity_ico;
            }
            set
            {
                this.activity_ico = value;
            }
        }

        public Int32 IS_PK
        {
            get
            {
                return this.is_pk;
            }
            set
            {
                this.is_pk = value;
            }
        }

        public String IS_DEFAULT
        {
            get
            {
                return this.is_default;
            }
            set
            {
                this.is_default = value;
            }
        }

        public String CREATE_TIME
        {
            get
            {
                return this.create_time;
            }
            set
            {
                this.create_time = value;
            }
        }
    }

    /// <summary>
    /// Carries no [Serializable] attribute, unlike PkTeachingActivity, so serializers that require
    /// it, such as BinaryFormatter, reject this type while accepting the other.
    /// </summary>
    public class NewPkTeachingActivity
    {

        private string id;
        private string activity_name;
        private string activity_ico;
        /// <summary>
        /// is_pk starts at -1 here as well, so both activity types read -1 until set.
        /// </summary>
        private Int32 is_pk = -1;
        private string is_default;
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
        public string ACTIVITY_NAME
        {
            get
            {
                return activity_name;
            }

            set
            {
                activity_name = value;
            }
        }
        public string ACTIVITY_ICO
        {
            get
            {
                return activity_ico;
            }

            set
            {
                activity_ico = value;
            }
        }
        public int IS_PK
        {
            get
            {
                return is_pk;
            }

            set
            {
                is_pk = value;
            }
        }
        public string IS_DEFAULT
        {
            get
            {
                return is_default;
            }

            set
            {
                is_default = value;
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

        public string TEACHING_ADMIN_CLASS_ID { get; set; }

        /// <summary>
        /// ACTIVITY_WEEK has no initializer and starts at 0, while PkTeachingProcess.ACTIVITY_WEEK
        /// starts at -1.
        /// </summary>
        public int ACTIVITY_WEEK { get; set; }

        public string PLATFORM_SYS_TERM_ID { get; set; }
    }
}
