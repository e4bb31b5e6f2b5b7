/*
 * Holds one segment of a teaching class: its week range, week type, weekly hours, knob layout,
 * room type, teachers, rooms and status flags, linked to the class by teachClassId. Most fields
 * arrive as strings through the data contract and are exposed as int properties parsed on each
 * read by Json_FindTeachPlan.TryGetNumber. roomType, the ID strings and teachWeeks pass through
 * unparsed, and createTime is fixed text. termId and numPlanNum are not in the data contract, so
 * code has to set them.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace RenbeZo.Models
{
    /// <summary>
    /// 数据库分段
    /// </summary>
    [DataContract]
    [Description("pk_subsection")]
    public class SubSection
    {
        /// <summary>
        /// ID
        /// </summary>
        [DataMember]
        [Description("ID")]
        public string subsectionId { get; set; }
        /// <summary>
        /// 教学计划 ID
        /// </summary>
        [DataMember]
        [Description("PK_TEACH_CLASS_ID")]
        public string teachClassId { get; set; }

        /// <summary>
        /// weekBegin and weekEnd are strings on the wire. numWeekBegin and numWeekEnd give the
        /// WEEK_BEGIN and WEEK_END values, re-parsed on every read.
        /// </summary>
        [DataMember]
        public string weekBegin { get; set; }
        /// <summary>
        /// 开始周
        /// </summary>
        [Description("WEEK_BEGIN")]
        public int numWeekBegin
        {
            get
            {
                return Json_FindTeachPlan.TryGetNumber(weekBegin);
            }
        }
        [DataMember]
        public string weekEnd { get; set; }
        /// <summary>
        /// 结束周
        /// </summary>
        [Description("WEEK_END")]
        public int numWeekEnd
        {
            get
            {
                return Json_FindTeachPlan.TryGetNumber(weekEnd);
            }
        }
        [DataMember]
        public string weekType { get; set; }
        /// <summary>
        /// 数据详见 DbWeekType.cs
        /// 教学周类型 1：连续周 2：单周 3：双周 4：指定周 5：隔1  6：隔2
        /// <para> 19：隔3 20： 隔4</para>
        /// </summary>
        [Description("WEEK_TYPE")]
        public int numWeekType
        {
            get
            {
                return Json_FindTeachPlan.TryGetNumber(weekType);
            }
        }
        [DataMember]
        public string weekHour { get; set; }
        /// <summary>
        /// 数据详见 DbSlotsType.cs
        /// 单位教学周时数 1：2节/周 2：1节/周
        /// </summary>
        [Description("WEEK_HOUR")]
        public int numWeekHour
        {
            get
            {
                return Json_FindTeachPlan.TryGetNumber(weekHour);
            }
        }
        [DataMember]
        public string knobRow { get; set; }
        [Description("KNOB_ROW")]
        public int numKnobRow
        {
            get
            {
                return Json_FindTeachPlan.TryGetNumber(knobRow);
            }
        }
        [DataMember]
        public string knobRowNum { get; set; }

        [Description("KNOB_ROW_NUM")]
        public int numKnobRowNum
        {
            get
            {
                return Json_FindTeachPlan.TryGetNumber(knobRowNum);
            }
        }
        /// <summary>
        /// matchRoomType is parsed like the other numeric fields, while roomType below keeps its
        /// string form even for its ROOM_TYPE column.
        /// </summary>
        [DataMember]
        public string matchRoomType { get; set; }
        [Description("MATCH_ROOM_TYPE")]
        public int numMatchRoomType
        {
            get
            {
                return Json_FindTeachPlan.TryGetNumber(matchRoomType);
            }
        }
        /// <summary>
        /// 上课场地类型 教室1 实验室2
        /// </summary>
        [DataMember]
        [Description("ROOM_TYPE")]
        public string roomType { get; set; }
        /// <summary>
        /// 授课教师ID样式 主教师ID_2;主教师ID_3;
        /// 0-0 为备选教师
        /// 遇0-0 取 一个搜排老师ID 再以 ";" 返回 freeTea
        /// </summary>
        [DataMember]
        [Description("MAJOR_TEA_ID_STR")]
        public string majorTeaIdStr { get; set; }

        [DataMember]
        [Description("ADJUVANT_TEA_ID_STR")]
        public string adjuvantTeaIdStr { get; set; }

        [DataMember]
        [Description("CLASS_ROOM_ID_STR")]
        public string classRoomIdStr { get; set; }
        [DataMember]
        [Description("TEACH_WEEKS")]
        public string teachWeeks { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        [Description("CREATE_TIME")]
        public string createTime { get { return "2010-01-01 00:00:01"; } }

        /// <summary>
        /// orgNo travels through the data contract but has no Description, so it carries no column
        /// name in this class.
        /// </summary>
        [DataMember]
        public string orgNo { get; set; }

        /// <summary>
        /// planNum is the wire string. numPlanNum is a plain settable int with no Description, so
        /// unlike the other num properties it is not derived from its string and stays 0 until code
        /// assigns it.
        /// </summary>
        [DataMember]
        public string planNum { get; set; }
        public int numPlanNum { get; set; }
        /// <summary>
        /// 是否完成教学任务排课 0：否 1：是
        /// </summary>
        [DataMember]
        public string isSettingOver { get; set; }
        /// <summary>
        /// isSettingOver, isLock and isClose each map to a 0/1 column through their num properties.
        /// </summary>
        [Description("IS_SETTING_OVER")]
        public int numIsSettingOver
        {
            get
            {
                return Json_FindTeachPlan.TryGetNumber(isSettingOver);
            }
        }

        /// <summary>
        /// 是否关闭   是否完成 教师本地完成   0：否1：是
        /// </summary>
        [DataMember]
        public string isLock { get; set; }
        [Description("IS_LOCK")]
        public int numIsLock
        {
            get
            {
                return Json_FindTeachPlan.TryGetNumber(isLock);
            }
        }
        /// <summary>
        /// 是否关闭 是否跳过首段 0：否 1：跳过
        /// </summary>
        [DataMember]
        public string isClose { get; set; }
        [Description("IS_CLOSE")]
        public int numIsClose
        {
            get
            {
                return Json_FindTeachPlan.TryGetNumber(isClose);
            }
        }
        /// <summary>
        /// Has no DataMember, so termId is not received through the data contract and has to be
        /// assigned by code.
        /// </summary>
        [Description("PLATFORM_SYS_TERM_ID")]
        public string termId { get; set; }
    }
}
