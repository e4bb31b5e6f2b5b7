/*
 * Serializable row model with a limit type and limit type id, three integer setting codes, a
 * reason text, a term id and a creation time. Each property is named after its column and only
 * stores a value.
 */
using System;

namespace RenbeZo.Dao.DBModels
{
    [Serializable()]
    public class PkScheduleLimitBan
    {
        private string id;
        /// <summary>
        /// Type and id are both text, so lookups compare them as strings.
        /// </summary>
        private string limit_type;
        private string limit_type_id;
        /// <summary>
        /// SET_TYPE, CHOOSE_TYPE and CHOOSE_TYPE_NUM start at -1, so a row whose codes were never
        /// filled can be told apart from one holding code 0.
        /// </summary>
        private int set_type = -1;
        private int choose_type = -1;
        private int choose_type_num = -1;
        /// <summary>
        /// The reason is free text with no length check in this class.
        /// </summary>
        private string reason;
        /// <summary>
        /// The term link is an id only, as in the other term-scoped models.
        /// </summary>
        private string platform_sys_term_id;
        /// <summary>
        /// The creation time stays unparsed text.
        /// </summary>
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

        public string LIMIT_TYPE
        {
            get
            {
                return limit_type;
            }

            set
            {
                limit_type = value;
            }
        }

        public string LIMIT_TYPE_ID
        {
            get
            {
                return limit_type_id;
            }

            set
            {
                limit_type_id = value;
            }
        }

        public int SET_TYPE
        {
            get
            {
                return set_type;
            }

            set
            {
                set_type = value;
            }
        }

        public int CHOOSE_TYPE
        {
            get
            {
                return choose_type;
            }

            set
            {
                choose_type = value;
            }
        }

        public int CHOOSE_TYPE_NUM
        {
            get
            {
                return choose_type_num;
            }

            set
            {
                choose_type_num = value;
            }
        }


        public string REASON
        {
            get
            {
                return reason;
            }

            set
            {
                reason = value;
            }
        }

        public string PLATFORM_SYS_TERM_ID
        {
            get
            {
                return platform_sys_term_id;
            }

            set
            {
                platform_sys_term_id = value;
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
