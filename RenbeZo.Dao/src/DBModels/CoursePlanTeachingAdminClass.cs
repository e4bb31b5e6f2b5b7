/*
 * Holds one row of course_plan_teaching_admin_class, filled by
 * BaseDataDao.GetPlatformSysAdminClass through select *. Each property is named exactly after its
 * column so the mapper can match them, and each private field notes its column's SQL type. The two
 * INT flag columns, IS_ORDER_CLASS and IS_DEL, are kept as bool. The class has no logic beyond get
 * and set.
 */
using System;

namespace RenbeZo.Dao.DBModels
{
    public class CoursePlanTeachingAdminClass
    {
        private String id;          //    ID      VARCHAR(32) NOT NULL                                ,
        private String platform_sys_org_no;        //PLATFORM_SYS_ORG_NO      VARCHAR(32)                                        ,
        private String platform_sys_grade_id;        //PLATFORM_SYS_GRADE_ID     VARCHAR (32)                                     ,
        private String enroll_type_id;        //ENROLL_TYPE_ID   VARCHAR(32) COMMENT '种类表'                                        ,
        private String name;        //NAME       VARCHAR(64) NOT NULL                                ,
        /// <summary>
        /// A bool over an INT NOT NULL column. Turning the stored number into true or false is left
        /// to the mapper.
        /// </summary>
        private bool is_order_class;        //IS_ORDER_CLASS    INT NOT NULL                                        ,
        /// <summary>
        /// A nullable column, so this can remain null after mapping.
        /// </summary>
        private String platform_order_company_id;        //PLATFORM_ORDER_COMPANY_ID  VARCHAR(32) DEFAULT NULL                                ,
        private String platform_sys_specialty_id;        //PLATFORM_SYS_SPECIALTY_ID    VARCHAR(32) NOT NULL                                ,
        /// <summary>
        /// Plain int fields start at 0, unlike the -1 defaults in KcCourse. An unfilled
        /// PLAN_STU_NUMBER (a nullable column) therefore reads the same as a real zero.
        /// </summary>
        private int class_status;        //CLASS_STATUS   INT NOT NULL                                        ,
        private int plan_stu_number;        //PLAN_STU_NUMBER        INT                                        ,
        private bool is_del;        //IS_DEL  INT NOT NULL           

        /// <summary>
        /// Renaming a property to anything other than its column name breaks the match that the
        /// select * mapping depends on.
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

        public string PLATFORM_SYS_ORG_NO
        {
            get
            {
                return platform_sys_org_no;
            }

            set
            {
                platform_sys_org_no = value;
            }
        }

        public string PLATFORM_SYS_GRADE_ID
        {
            get
            {
                return platform_sys_grade_id;
            }

            set
            {
                platform_sys_grade_id = value;
            }
        }

        public string ENROLL_TYPE_ID
        {
            get
            {
                return enroll_type_id;
            }

            set
            {
                enroll_type_id = value;
            }
        }

        public string NAME
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        public bool IS_ORDER_CLASS
        {
            get
            {
                return is_order_class;
            }

            set
            {
                is_order_class = value;
            }
        }

        public string PLATFORM_ORDER_COMPANY_ID
        {
            get
            {
                return platform_order_company_id;
            }

            set
            {
                platform_order_company_id = value;
            }
        }

        public string PLATFORM_SYS_SPECIALTY_ID
        {
            get
            {
                return platform_sys_specialty_id;
            }

            set
            {
                platform_sys_specialty_id = value;
            }
        }

        public int CLASS_STATUS
        {
            get
            {
                return class_status;
            }

            set
            {
                class_status = value;
            }
        }

        public int PLAN_STU_NUMBER
        {
            get
            {
                return plan_stu_number;
            }

            set
            {
                plan_stu_number = value;
            }
        }

        /// <summary>
        /// The same IS_DEL column is read as IsDel by AdminClassDao.SearchAll into ClassInfo.
        /// </summary>
        public bool IS_DEL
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
    }
}
