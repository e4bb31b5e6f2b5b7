/*
 * Holds one kc_course row, filled by BaseDataDao.QueryAllCourse through select *, with each
 * property named exactly after its column. The numeric fields start at -1 so that an int the
 * mapper never set can be told apart from a stored 0. The class has no behaviour beyond get and
 * set and is marked serializable.
 */
using System;

namespace RenbeZo.Dao.DBModels
{
    /// <summary>
    /// Serialization works because every field is a string or an int.
    /// </summary>
    [Serializable()]
    public class KcCourse
    {
        private String id;
        /// <summary>
        /// COURSE_NO, not ID, is the column that CourseDao.CleanBeyondCKCourse keeps or deletes by.
        /// </summary>
        private String course_no;
        private String course_name;
        private String kc_course_subject_id;
        private String platform_sys_org_id;
        /// <summary>
        /// -1 marks a value the mapper never set, so check for it before doing arithmetic such as
        /// adding up week hours.
        /// </summary>
        private int teaching_way = -1;
        /// <summary>
        /// HOUR_UNIT is also read by CourseDao.SearchAll, where it becomes HourUnit on CourseModel.
        /// </summary>
        private int hour_unit = -1;
        private int theory_week_hour = -1;
        private int actual_operation_week_hour = -1;
        /// <summary>
        /// TERM_TOTAL_WEEKS and TERM_NUMBER share the -1 default, so a course showing -1 weeks has
        /// no stored value.
        /// </summary>
        private int term_total_weeks = -1;
        private int term_number = -1;
        /// <summary>
        /// Credit is kept as text, so it must be parsed before any arithmetic.
        /// </summary>
        private String term_credit;
        private String assess_way;
        private String course_status;
        private String course_description;
        /// <summary>
        /// IS_DEL is a string here, while CoursePlanTeachingAdminClass holds its IS_DEL as bool, so
        /// compare it as text.
        /// </summary>
        private String is_del;
        private String kc_syllabus_id;

        /// <summary>
        /// Property names are the column names, and changing one breaks the select * mapping for
        /// that column.
        /// </summary>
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

        public string COURSE_NO
        {
            get
            {
                return course_no;
            }

            set
            {
                course_no = value;
            }
        }

        public string COURSE_NAME
        {
            get
            {
                return course_name;
            }

            set
            {
                course_name = value;
            }
        }

        public string KC_COURSE_SUBJECT_ID
        {
            get
            {
                return kc_course_subject_id;
            }

            set
            {
                kc_course_subject_id = value;
            }
        }

        public string PLATFORM_SYS_ORG_ID
        {
            get
            {
                return platform_sys_org_id;
            }

            set
            {
                platform_sys_org_id = value;
            }
        }

        public int TEACHING_WAY
        {
            get
            {
                return teaching_way;
            }

            set
            {
                teaching_way = value;
            }
        }

        public int HOUR_UNIT
        {
            get
            {
                return hour_unit;
            }

            set
            {
                hour_unit = value;
            }
        }

        public int THEORY_WEEK_HOUR
        {
            get
            {
                return theory_week_hour;
            }

            set
            {
                theory_week_hour = value;
            }
        }

        public int ACTUAL_OPERATION_WEEK_HOUR
        {
            get
            {
                return actual_operation_week_hour;
            }

            set
            {
                actual_operation_week_hour = value;
            }
        }

        public int TERM_TOTAL_WEEKS
        {
            get
            {
                return term_total_weeks;
            }

            set
            {
                term_total_weeks = value;
            }
        }

        public int TERM_NUMBER
        {
            get
            {
                return term_number;
            }

            set
            {
                term_number = value;
            }
        }

        public string TERM_CREDIT
        {
            get
            {
                return term_credit;
            }

            set
            {
                term_credit = value;
            }
        }

        public string ASSESS_WAY
        {
            get
            {
                return assess_way;
            }

            set
            {
                assess_way = value;
            }
        }

        public string COURSE_STATUS
        {
            get
            {
                return course_status;
            }

            set
            {
                course_status = value;
            }
        }

        public string COURSE_DESCRIPTION
        {
            get
            {
                return course_description;
            }

            set
            {
                course_description = value;
            }
        }

        public string IS_DEL
        {
            get
            {
                return is_del;
            }

            set
            {
                is_del = value;
            }
        }

        public string KC_SYLLABUS_ID
        {
            get
            {
                return kc_syllabus_id;
            }

            set
            {
                kc_syllabus_id = value;
            }
        }

    }
}
