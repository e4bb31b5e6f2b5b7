/*
 * Records one upload of schedule results: a term id, a user id and an upload time, each kept as a
 * string.
 */
using System;

namespace RenbeZo.Dao.DBModels
{
    [Serializable]
    public class PkScheduleResultsUploadRecord
    {
        private string id;
        /// <summary>
        /// Term and user ids are stored as given, including null or empty, since the setters do no
        /// checks.
        /// </summary>
        private string platform_sys_term_id;
        private string platform_sys_user_id;
        /// <summary>
        /// UPLOAD_TIME is plain text; no parsing happens and nothing here fills it, so it stays
        /// null until assigned.
        /// </summary>
        private string upload_time;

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

        public String UPLOAD_TIME
        {
            get
            {
                return this.upload_time;
            }
            set
            {
                this.upload_time = value;
            }
        }

    }

}
