/*
 * Represents one placed schedule entry, with week, day, knob and time type as integers and
 * teacher, admin class and room ids each held in one string. Beside the stored fields it carries
 * course details and an OperateType with RecordId and UserId, so the same object can describe an
 * add, delete or change. Getters and setters pass values through unchanged.
 */
using System;

namespace RenbeZo.Dao.DBModels
{
    [Serializable]
    public class PkScheduleResultsClient
    {
        private string id;
        /// <summary>
        /// WEEK, DAY and KNOB are Int32 here but strings in the pre and temp result records, so
        /// values copied between those types need parsing or formatting.
        /// </summary>
        private Int32 week;
        private Int32 day;
        private Int32 knob;
        /// <summary>
        /// TIME_TYPE starts at -1; WEEK, DAY and KNOB start at 0 because they have no initializer.
        /// </summary>
        private Int32 time_type=-1;
        /// <summary>
        /// PLATFORM_SYS_TERM_ID and PLATFORM_SYS_ORG_NO are stored as given; no lookup or format
        /// check happens here.
        /// </summary>
        private string platform_sys_term_id;
        private string pk_subsection_id;
        private string pk_teach_class_id;
        private string pk_teach_little_group_id;
        private string teach_group_name;
        /// <summary>
        /// Each *_ID_STR value is a single string that this class never splits or checks, so its
        /// format is whatever the writer supplied.
        /// </summary>
        private string teaching_admin_class_id_str;
        private string major_tea_id_str;
        private string adjuvant_tea_id_str;
        private string class_room_id_str;
        private string platform_sys_org_no;
        /// <summary>
        /// LOCK_TYPE, IS_AUTO and IsAdjust are plain integers starting at 0; no range is enforced,
        /// so any int is kept.
        /// </summary>
        private Int32 lock_type;
        private Int32 is_auto;
        private string platform_sys_user_id;
        private Int32 isAdjust;
        private Object create_time;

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

        public Int32 WEEK
        {
            get
            {
                return this.week;
            }
            set
            {
                this.week = value;
            }
        }

        public Int32 DAY
        {
            get
            {
                return this.day;
            }
            set
            {
                this.day = value;
            }
        }

        public Int32 KNOB
        {
            get
            {
                return this.knob;
            }
            set
            {
                this.knob = value;
            }
        }

        public Int32 TIME_TYPE
        {
            get
            {
                return this.time_type;
            }
            set
            {
                this.time_type = value;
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

        public String PK_SUBSECTION_ID
        {
            get
            {
                return this.pk_subsection_id;
            }
            set
            {
                this.pk_subsection_id = value;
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

        public String PK_TEACH_LITTLE_GROUP_ID
        {
            get
            {
                return this.pk_teach_little_group_id;
            }
            set
            {
                this.pk_teach_little_group_id = value;
            }
        }

        /// <summary>
        /// TEACH_GROUP_NAME wraps a field, while TEACH_LITTLE_GROUP_NAME just below is an
        /// auto-property; both are free text, and neither is derived from PK_TEACH_LITTLE_GROUP_ID.
        /// </summary>
        public String TEACH_GROUP_NAME
        {
            get
            {
                return this.teach_group_name;
            }
            set
            {
                this.teach_group_name = value;
            }
        }

        public String TEACH_LITTLE_GROUP_NAME { get; set; }

        public String TEACHING_ADMIN_CLASS_ID_STR
        {
            get
            {
                return this.teaching_admin_class_id_str;
            }
            set
            {
                this.teaching_admin_class_id_str = value;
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

        public Int32 LOCK_TYPE
        {
            get
            {
                return this.lock_type;
            }
            set
            {
                this.lock_type = value;
            }
        }

        public Int32 IS_AUTO
        {
            get
            {
                return this.is_auto;
            }
            set
            {
                this.is_auto = value;
            }
        }

        public String PLATFORM_SYS_USER_ID
        {
            get
            {
                return this.platform_sys_user_id;
            }
            set
            {
                this.platform_sys_user_id = value;
            }
        }


        /// <summary>
        /// IsAdjust has a Pascal-case name but still wraps a private field, like the upper-case
        /// properties above it.
        /// </summary>
        public Int32 IsAdjust
        {
            get
            {
                return this.isAdjust;
            }
            set
            {
                this.isAdjust = value;
            }
        }

        /// <summary>
        /// CourseId and CourseName have no named fields and are independent of PK_TEACH_CLASS_ID;
        /// nothing here keeps them in step.
        /// </summary>
        public String CourseId { get; set; }

        public String CourseName { get; set; }

        /// <summary>
        /// 当操作是删除时，记载 远程查询得来的 那条数据的老师冲突信息
        /// </summary>
        public String RecordId { get; set; }

        /// <summary>
        /// 1 添加2 删除3 修改
        /// </summary>
        public Int32 OperateType { get; set; }
        /// <summary>
        /// OperateType has no initializer, so an object never given one reads 0, outside the listed
        /// codes 1 to 3; UserId is separate from PLATFORM_SYS_USER_ID, and setting one leaves the
        /// other unchanged.
        /// </summary>
        public String UserId { get; set; }
    }

}
