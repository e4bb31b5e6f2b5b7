/*
 * Records one operation on a client result entry, pairing PK_SCHEDULE_RESULTS_CLIENT_ID with an
 * operation code and a creation time kept as a string.
 */
using System;

namespace RenbeZo.Dao.DBModels
{
    [Serializable]
    public class PkScheduleResultsClientOperateRecord
    {
        private string id;
        private string pk_schedule_results_client_id;
        /// <summary>
        /// OPERATE_TYPE starts at -1, while OperateType on the client result record starts at 0, so
        /// an unset value reads differently in each type.
        /// </summary>
        private Int32 operate_type=-1;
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

        public string PK_SCHEDULE_RESULTS_CLIENT_ID
        {
            get
            {
                return pk_schedule_results_client_id;
            }

            set
            {
                pk_schedule_results_client_id = value;
            }
        }

        public int OPERATE_TYPE
        {
            get
            {
                return operate_type;
            }

            set
            {
                operate_type = value;
            }
        }

        /// <summary>
        /// CREATE_TIME is not parsed or checked, so any string, including null, is stored.
        /// </summary>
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

        //出现冲突老师的源记录
        public String PLATFORM_SYS_USER_ID { get; set; }
    }
}
