/*
 * Describes one conflict item from an upload and is the element type of
 * Json_UploadScheduleResultInfo.ConflictItems. Only resultId, conflictType, conflictId and reason
 * carry [DataMember], so the data contract leaves out id, termId and SqlReason. The Description
 * attributes give members column-style names.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RenbeZo.Models.JsonData
{
    [DataContract]
    [System.ComponentModel.Description("PK_SERVER_CONFLICAT")]
    public class Json_ServerConflicat
    {
        /// <summary>
        /// ID
        /// </summary>
        [System.ComponentModel.Description("ID")]
        public string id
        {
            get
            {
               // Each read creates a new GUID, so two reads of id on the same object return
               // different strings.
               return Guid.NewGuid().ToString();
            }
        }

        /// <summary>
        /// 设备ID
        /// </summary>
        [System.ComponentModel.Description("TERMID")]
        public string termId { get;set; }

        /// <summary>
        /// 编辑结果ID
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("RESULT_ID")]
        public string resultId { get;set; }

        /// <summary>
        /// 冲突类型(1:教师;2:行政班)
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("CONFLICT_TYPE")]
        public string conflictType { get;set; }

        /// <summary>
        /// 冲突ID
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("CONFLICT_ID")]
        public string conflictId { get;set; }

        /// <summary>
        /// 冲突原因
        /// </summary>
        [DataMember]
        public List<string> reason { get;set; }

        [System.ComponentModel.Description("REASON")]
        public string SqlReason
        {
            get
            {
                // string.Join throws ArgumentNullException when reason is null, so reason must be
                // set before this is read. An empty list gives "".
                return string.Join(",", reason);
            }
        }
    }
}
