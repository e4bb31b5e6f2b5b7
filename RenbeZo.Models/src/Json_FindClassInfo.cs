/*
 * Data contracts for a reply that carries schedule entries in one result object.
 * Json_FindClassInfo holds msg, status and count beside a ClassInfoResult whose single list holds
 * JsonScheduleResult records placed by week, day and knob. Several of their fields pack more than
 * one id into a comma-separated string. subsectionId and createTime have a Description but no
 * DataMember, so the serializer leaves them null when reading and leaves them out when writing.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RenbeZo.Models
{
    /// <summary>
    /// Here the status text sits under msg, not under the message key the other reply envelopes
    /// use. count is a separate number, and nothing here checks it against the list length.
    /// </summary>
    [DataContract]
    public class Json_FindClassInfo
    {
        [DataMember]
        public string msg { get; set; }
        [DataMember]
        public string status { get; set; }
        [DataMember]
        public int count { get; set; }
        [DataMember]
        public ClassInfoResult result { get; set; }
    }

    [DataContract]
    public class ClassInfoResult : object
    {
        [DataMember]
        public List<JsonScheduleResult> listScheduleResult { get; set; }

        /// <summary>
        /// Empties listScheduleResult in place. If the reply had no listScheduleResult key, the
        /// list is null and this throws NullReferenceException.
        /// </summary>
        public void ClearList()
        {
            listScheduleResult.Clear();
        }
    }

    /// <summary>
    /// The Description names on this type and its members are separate from the JSON keys, which
    /// are the property names such as teachclassId and adminClassIdStr.
    /// </summary>
    [DataContract, System.ComponentModel.Description("pk_schedule_results_client")]
    public class JsonScheduleResult : object
    {
        /// <summary>
        /// 课表id
        /// </summary>
        [DataMember,System.ComponentModel.Description("ID")]
        public string id { get; set; }

        /// <summary>
        /// 周次
        /// </summary>
        [DataMember,System.ComponentModel.Description("WEEK")]
        public int week { get; set; }

        /// <summary>
        /// 星期
        /// </summary>
        [DataMember,System.ComponentModel.Description("DAY")]
        public int day { get; set; }

        /// <summary>
        /// 节
        /// </summary>
        [DataMember,System.ComponentModel.Description("KNOB")]
        public int knob { get; set; }

        /// <summary>
        /// 时间类型0常规时1跨时2早操时3认识实习（第8周为上午）
        /// </summary>
        [DataMember,System.ComponentModel.Description("TIME_TYPE")]
        public int timeType { get; set; }

        /// <summary>
        /// 学期id
        /// </summary>
        [DataMember,System.ComponentModel.Description("PLATFORM_SYS_TERM_ID")]
        public string termId { get; set; }

        /// <summary>
        /// 子节数ID
        /// </summary>
        [System.ComponentModel.Description("PK_SUBSECTION_ID")]
        public string subsectionId { get; set; }

        /// <summary>
        /// 授课班级id
        /// </summary>
        [DataMember,System.ComponentModel.Description("PK_TEACH_CLASS_ID")]
        public string teachclassId { get; set; }

        /// <summary>
        /// 授课小组id
        /// </summary>
        [DataMember,System.ComponentModel.Description("PK_TEACH_LITTLE_GROUP_ID")]
        public string littleGroupId { get; set; }

        /// <summary>
        /// 教行政班ID 多个用逗号隔开
        /// </summary>
        [DataMember,System.ComponentModel.Description("TEACHING_ADMIN_CLASS_ID_STR")]
        public string adminClassIdStr { get; set; }

        /// <summary>
        /// 主讲教师用户Id 多个用逗号隔开
        /// </summary>
        [DataMember,System.ComponentModel.Description("MAJOR_TEA_ID_STR")]
        public string majorTeaIdStr { get; set; }

        /// <summary>
        /// 辅助教师用户Id 多个用逗号隔开
        /// </summary>
        [DataMember,System.ComponentModel.Description("ADJUVANT_TEA_ID_STR")]
        public string adjuvantTeaIdStr { get; set; }


        /// <summary>
        /// 教室ID 多个用逗号隔开
        /// </summary>
        [DataMember,System.ComponentModel.Description("CLASS_ROOM_ID_STR")]
        public string classRoomIdStr { get; set; }

        /// <summary>
        /// 组织编号 学校编号
        /// </summary>
        [DataMember,System.ComponentModel.Description("PLATFORM_SYS_ORG_NO")]
        public string orgNo { get; set; }

        /// <summary>
        /// 锁定类型 0未锁定 1已锁定
        /// </summary>
        [DataMember,System.ComponentModel.Description("LOCK_TYPE")]
        public int isLock { get; set; }
        /// <summary>
        /// 是否通过排课引擎产生的课表 0否 1是。默认手动增加的为否，即0
        /// </summary>
        [DataMember,System.ComponentModel.Description("IS_AUTO")]
        public int isAuto { get; set; }
        /// <summary>
        /// 记录修改用户Id
        /// </summary>
        [DataMember,System.ComponentModel.Description("PLATFORM_SYS_USER_ID")]
        public string userId { get; set; }

        /// <summary>
        /// 记录创建时间
        /// </summary>
        [System.ComponentModel.Description("CREATE_TIME")]
        public string createTime { get; set; }
    }
}
