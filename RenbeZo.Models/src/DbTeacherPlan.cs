using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace RenbeZo.Models
{
    #region 教师计划

    /// <summary>
    /// 开课计划 教师根据现有条件制定的安排方案
    /// </summary>
    [DataContract]
    [Description("pk_teach_class")]
    public class TeaClass
    {
        /// <summary>
        /// 开课计划ID
        /// </summary>
        [DataMember]
        [Description("ID")]
        public string teachClassId { get; set; }

        /// <summary>
        /// 开课计划 名称
        /// </summary>
        [DataMember]
        [Description("TEACH_CLASS_NAME")]
        public string teachClassName { get; set; }
        /// <summary>
        /// 课程 ID
        /// </summary>
        [DataMember]
        [Description("KC_COURSE_ID")]
        public string courseId { get; set; }
        /// <summary>
        /// 考核 类型
        /// 考试1 考查2 学位考试3 实践4(实习/毕业实习 PPS本科生)
        /// </summary>
        [DataMember]
        public string teachType { get; set; }

        /// <summary>
        /// This get-only view of teachType supplies the TEACH_TYPE column. teachType carries no
        /// Description of its own, so the string is what gets serialized and this number is what
        /// gets stored. Any change to teachType shows up here on the next read.
        /// </summary>
        [Description("TEACH_TYPE")]
        public int numTeachType
        {
            // The conversion runs on every read and nothing is cached, so a stored row always
            // reflects the current teachType string.
            get
            {
                return Json_FindTeachPlan.TryGetNumber(teachType);
            }
        }
        //课程类型ID
        //选修类型 
        [DataMember]
        public string electiveType { get; set; }

        /// <summary>
        /// This get-only view of electiveType supplies the ELECTIVE_TYPE column. electiveType has
        /// no Description, so only this number reaches that column.
        /// </summary>
        [Description("ELECTIVE_TYPE")]
        public int numElectiveType
        {
            get
            {
                return Json_FindTeachPlan.TryGetNumber(electiveType);
            }
        }
        /// <summary>
        /// 开课计划类型 1：正常 2：实践
        /// <see cref="WeekHour"/>
        /// </summary>
        [Description("TEACH_CLASS_TYPE")]
        public int numTeachClassType { get { return 1; } }
        /// <summary>
        /// 排课单位
        /// </summary>
        [DataMember]
        [Description("PLATFORM_SYS_ORG_NO")]
        public string orgNo { get; set; }
        /// <summary>
        /// 课程开课 编制执行学期
        /// </summary>
        [DataMember]
        [Description("PLAN_WEEKS")]
        public string planWeeks { get; set; }
        /// <summary>
        /// 教学组
        /// </summary>
        [DataMember]
        [Description("PK_GROUP_ID")]
        public string groupId { get; set; }
        /// <summary>
        /// 是否完成教学任务排课 0：否 1：是
        /// </summary>
        [DataMember]
        public string isSettingOver { get; set; }

        /// <summary>
        /// The IS_SETTING_OVER column takes its number from the isSettingOver string, which is the
        /// form that gets serialized.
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
        /// 是否锁定  是否完成 时间、地点编排 0：否 1：可以
        /// </summary>
        [DataMember]
        public string isLock { get; set; }

        /// <summary>
        /// The IS_LOCK column is derived from isLock. Both are views of the same flag, so set the
        /// string to change it.
        /// </summary>
        [Description("IS_LOCK")]
        public int numIsLock
        {
            get
            {
                return Json_FindTeachPlan.TryGetNumber(isLock);
            }
        }
        /// <summary>
        /// 是否关闭   是否完成 教师本地完成   0;否 1：是
        /// </summary>
        [DataMember]
        public string isClose { get; set; }

        /// <summary>
        /// The IS_CLOSE column is derived from isClose by the same conversion as the other flags.
        /// </summary>
        [Description("IS_CLOSE")]
        public int numIsClose
        {
            get
            {
                return Json_FindTeachPlan.TryGetNumber(isClose);
            }
        }
        /// <summary>
        /// executeTerm is an int, so it is serialized and stored as is, with no conversion from a
        /// string.
        /// </summary>
        [DataMember]
        /// <summary>
        /// 执行学期 开课计划中第n个 数值
        /// </summary>
        [Description("EXECUTE_TERM")]
        public int executeTerm { get; set; }

        /// <summary>
        /// 开课实验类型 自主1 固定2 选择3 不排课4
        /// </summary>
        [DataMember]
        [Description("SELF_STUDY_TYPE")]
        public string selfStudyType { get; set; }
        /// <summary>
        /// 学期ID
        /// </summary>
        [Description("PLATFORM_SYS_TERM_ID")]
        public string termId { get; set; }
        /// <summary>
        /// 删除类型 0：正常 1 删除 2封存
        /// </summary>
        [DataMember]
        [Description("IS_DEL")]
        public int isDel { get; set; }
        /// <summary>
        /// numTeachClassType 的文本
        /// </summary>
        public string teachClassType { get { return numTeachClassType.ToString(); } }
        /// <summary>
        /// 创建时间
        /// </summary>
        [Description("CREATE_TIME")]
        public string createTime { get { return "2010-01-01 00:00:01"; } }
        
        /// <summary>
        /// 本课程 是否单排 1:单排 2:不单排
        /// </summary>
        [DataMember]
        [Description("IS_ROUND_ROW")]
        public int isRoundRow { get; set; }
        /// <summary>
        /// The week, row and room fields below are plain ints, unlike SubSection, where the same
        /// columns are derived from strings.
        /// </summary>
        [DataMember]
        [Description("ROUND_ROW")]
        public int roundRow { get; set; }
        [DataMember]
        [Description("WEEK_BEGIN")]
        public int weekBegin { get; set; }
        [DataMember]
        [Description("WEEK_END")]
        public int weekEnd { get; set; }
        /// <summary>
        /// 数据详见 DbWeekType.cs
        /// 教学周类型 1：连续周 2：单周 3：双周 4：指定周 5：隔1  6：隔2
        /// <para> 19：隔3 20： 隔4</para>
        /// </summary>
        [DataMember]
        [Description("WEEK_TYPE")]
        public int weekType { get; set; }
        /// <summary>
        /// 数据详见 DbSlotsType.cs
        /// 单位教学周时数 1：2节/周 2：1节/周
        /// </summary>
        [DataMember]
        [Description("WEEK_HOUR")]
        public int weekHour { get; set; }
        [DataMember]
        [Description("KNOB_ROW")]
        public int knobRow { get; set; }
        [DataMember]
        [Description("KNOB_ROW_NUM")]
        public int knobRowNum { get; set; }
        [DataMember]
        [Description("MATCH_ROOM_TYPE")]
        public int matchRoomType { get; set; }
        [DataMember]
        [Description("ROOM_TYPE")]
        public int roomType { get; set; }
        [DataMember]
        [Description("TEACH_WEEKS")]
        public string teachWeeks { get; set; }
        [DataMember]
        [Description("TEA_ID_STR")]
        public string teaIdStr { get; set; }
        [DataMember]
        [Description("CLASS_ROOM_ID_STR")]
        public string classRoomIdStr { get; set; }
        /// <summary>
        /// 排课备注
        /// </summary>
        [DataMember]
        [Description("REMARK")]
        public string remark { get; set; }
        /// <summary>
        /// 是否合班  0：不分班 1：合班 2：不合班
        /// </summary>
        [DataMember]
        [Description("IS_MERGE")]
        public int isMerge { get; set; }
    }
    /// <summary>
    /// 一教学班 多行政班 中间表
    /// 得到 dto 后 再增加 TeaClassAndAdminClass，然后 dto append TeaClassAndAdminClass
    /// </summary>
    [DataContract]
    [Description("pk_teaching_admin_class_middle")]
    public class TeaClassAndAdminClass
    {
        /// <summary>
        /// Each read builds a new Guid. Read it once per row and keep the value; a second read
        /// gives a different ID.
        /// </summary>
        [Description("ID")]
        public string KeyId
        {
            get { return Guid.NewGuid().ToString(); }
        }
        /// <summary>
        /// Together with adminClassId, this links one teaching plan to one admin class. One plan
        /// with several admin classes needs one record per pair.
        /// </summary>
        [DataMember]
        [Description("PK_TEACH_CLASS_ID")]
        public string teachClassId { get; set; }

        /// <summary>
        /// 计划管理-授课班级
        /// </summary>
        [DataMember]
        [Description("COURSE_PLAN_TEACHING_ADMIN_CLASS_ID")]
        public string adminClassId { get; set; }
    } 
    #endregion
}
