using System;

namespace RenbeZo.Dao.DBModels
{
    /// <summary>
    /// Public fields, not properties, so property-based mappers will not fill them.
    /// </summary>
    public class CoursePlanTeachingClassStudent
    {
        public String ID;          //ID VARCHAR(32) NOT NULL                                        ,
        public String PLATFORM_SYS_USER_ID;        //PLATFORM_SYS_USER_ID   VARCHAR(32) NOT NULL                                        ,
        public String TEACHING_ADMIN_CLASS_ID;        //TEACHING_ADMIN_CLASS_ID    VARCHAR(32) DEFAULT NULL                                ,
        /// <summary>
        /// Date columns are held as text, with no parsing done here.
        /// </summary>
        public String IN_CLASS_DATE;        //IN_CLASS_DATE  DATE DEFAULT NULL                                        ,
        public String OUT_CLASS_DATE;        //OUT_CLASS_DATE  DATE DEFAULT NULL                                        ,
        public String IN_OPERATION_USER_ID;        //IN_OPERATION_USER_ID     VARCHAR(32) DEFAULT NULL                                ,
        public String IN_OPERATION_DATE;        //IN_OPERATION_DATE   DATE DEFAULT NULL                                        ,
        public String OUT_OPERATION_USER_ID;        //OUT_OPERATION_USER_ID   VARCHAR(32) DEFAULT NULL                                        ,
        public String OUT_OPERATION_DATE;        //OUT_OPERATION_DATE  DATE DEFAULT NULL                                        ,
        public String REMARK;        //REMARK  VARCHAR(512) DEFAULT NULL                                ,
        /// <summary>
        /// The column allows NULL, but an int cannot hold it, so a missing value defaults to 0.
        /// </summary>
        public int SEQUENCE ;        //SEQUENCE   INT DEFAULT NULL

        


        
    }
}
