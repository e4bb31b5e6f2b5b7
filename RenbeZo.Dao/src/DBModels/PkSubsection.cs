/*
 * Describes one subsection of a teaching class for a term: a week range with a week type, knob
 * settings, room types, teacher and room id strings, a planned number and state flags. Each
 * upper-case property stores and returns its private field with no check, and TEACH_WEEKS and
 * CourseId are auto-properties beside the stored fields. Several integer fields start at -1, so a
 * fresh object can be told apart from one holding 0.
 */
using System;

namespace RenbeZo.Dao.DBModels
{
    [Serializable]
    public class PkSubsection
    {
        private string id;
        private string platform_sys_term_id;
        private string pk_teach_class_id;
        /// <summary>
        /// WEEK_BEGIN, WEEK_END and WEEK_TYPE start at 0; neither setter compares WEEK_BEGIN with
        /// WEEK_END, so a range such as 12 to 3 is stored as given.
        /// </summary>
        private Int32 week_begin;
        private Int32 week_end;
        private Int32 week_type;
        /// <summary>
        /// WEEK_HOUR is a string, so any numeric value it carries must be parsed by the reader;
        /// nothing here checks its format.
        /// </summary>
        private string week_hour;
        /// <summary>
        /// KNOB_ROW starts at 0 but KNOB_ROW_NUM starts at -1, so an unset object reads 0 and -1
        /// for the pair.
        /// </summary>
        private Int32 knob_row;
        private Int32 knob_row_num = -1;
        /// <summary>
        /// MATCH_ROOM_TYPE and ROOM_TYPE are separate strings; setting one leaves the other
        /// unchanged.
        /// </summary>
        private string match_room_type;
        private string room_type;
        /// <summary>
        /// The teacher and room *_ID_STR values are single strings never split here, so any list
        /// format inside them passes through untouched.
        /// </summary>
        private string major_tea_id_str;
        private string adjuvant_tea_id_str;
        private string class_room_id_str;
        private string platform_sys_org_no;
        /// <summary>
        /// PLAN_NUM starts at -1, so a subsection read before a plan number is set reports -1, not
        /// 0.
        /// </summary>
        private Int32 plan_num = -1;
        /// <summary>
        /// IS_SETTING_OVER and IS_CLOSE are strings, while IS_LOCK is an Int32 starting at -1, so
        /// the three flags need different handling when compared or copied.
        /// </summary>
        private string is_setting_over;
        private string is_close;
        private Int32 is_lock = -1;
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

        public String PLATFORM_SYS_TERM_ID
        {
            get
            {
                return this.platform_sys_term_id;
            }
            set
            {
                this.platform_sys_term_id = value;
            }
        }

        public String PK_TEACH_CLASS_ID
        {
            get
            {
                return this.pk_teach_class_id;
            }
            set
            {
                this.pk_teach_class_id = value;
            }
        }

        public Int32 WEEK_BEGIN
        {
            get
            {
                return this.week_begin;
            }
            set
            {
                this.week_begin = value;
            }
        }

        public Int32 WEEK_END
        {
            get
            {
                return this.week_end;
            }
            set
            {
                this.week_end = value;
            }
        }

        public Int32 WEEK_TYPE
        {
            get
            {
                return this.week_type;
            }
            set
            {
                this.week_type = value;
            }
        }

        public String WEEK_HOUR
        {
            get
            {
                return this.week_hour;
            }
            set
            {
                this.week_hour = value;
            }
        }

        public Int32 KNOB_ROW
        {
            get
            {
                return this.knob_row;
            }
            set
            {
                this.knob_row = value;
            }
        }

        public Int32 KNOB_ROW_NUM
        {
            get
            {
                return this.knob_row_num;
            }
            set
            {
                this.knob_row_num = value;
            }
        }

        public String MATCH_ROOM_TYPE
        {
            get
            {
                return this.match_room_type;
            }
            set
            {
                this.match_room_type = value;
            }
        }

        public String ROOM_TYPE
        {
            get
            {
                return this.room_type;
            }
            set
            {
                this.room_type = value;
            }
        }

        public String MAJOR_TEA_ID_STR
        {
            get
            {
                return this.major_tea_id_str;
            }
            set
            {
                this.major_tea_id_str = value;
            }
        }

        public String ADJUVANT_TEA_ID_STR
        {
            get
            {
                return this.adjuvant_tea_id_str;
            }
            set
            {
                this.adjuvant_tea_id_str = value;
            }
        }

        public String CLASS_ROOM_ID_STR
        {
            get
            {
                return this.class_room_id_str;
            }
            set
            {
                this.class_room_id_str = value;
            }
        }

        public String PLATFORM_SYS_ORG_NO
        {
            get
            {
                return this.platform_sys_org_no;
            }
            set
            {
                this.platform_sys_org_no = value;
            }
        }

        /// <summary>
        /// TEACH_WEEKS is not derived from WEEK_BEGIN, WEEK_END or WEEK_TYPE; changing those does
        /// not update it.
        /// </summary>
        public String TEACH_WEEKS { get; set; }

        public Int32 PLAN_NUM
        {
            get
            {
                return this.plan_num;
            }
            set
            {
                this.plan_num = value;
            }
        }

        public String IS_SETTING_OVER
        {
            get
            {
                return this.is_setting_over;
            }
            set
            {
                this.is_setting_over = value;
            }
        }

        public String IS_CLOSE
        {
            get
            {
                return this.is_close;
            }
            set
            {
                this.is_close = value;
            }
        }

        public Int32 IS_LOCK
        {
            get
            {
                return this.is_lock;
            }
            set
            {
                this.is_lock = value;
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

        /// <summary>
        /// CourseId is held apart from PK_TEACH_CLASS_ID and is not filled from it.
        /// </summary>
        public String CourseId { get; set; }
    }

}
