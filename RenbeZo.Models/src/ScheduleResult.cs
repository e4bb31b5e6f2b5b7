/*
 * Represents one scheduled placement: week, day, knob and time type, plus the teaching class,
 * teachers, classroom, organization, and lock and auto flags. Members marked DataMember travel
 * through DataContract serialization, and Description attributes attach upper-case names to the
 * class and most stored fields. The members after the region marker hold display names, course
 * data and grouped placements, and the Record members describe a separate record; nothing in this
 * class sets any of them. Two setters copy into a second property: teachclassId into subsectionId,
 * and teaIdStr into majorTeaIdStr.
 */
using System;
using System.Collections.Generic;
using RenbeZo.Models;
using System.ComponentModel;
using System.Runtime.Serialization;
using RenbeZo.Models.Enums;


namespace RenbeZo.Models
{
    /// <summary>
    /// ScheduleResult实体类
    /// </summary>
    [DataContract, Description("pk_schedule_results_client")]
    public class ScheduleResult
    {
        [DataMember, Description("ID")]
        public String id { get; set; }

        [DataMember, Description("WEEK")]
        public Int32 week { get; set; }

        [DataMember, Description("DAY")]
        public Int32 day { get; set; }

        [DataMember, Description("KNOB")]
        public Int32 knob { get; set; }

        [DataMember, Description("TIME_TYPE")]
        public Int32 timeType { get; set; }

        [DataMember, Description("PLATFORM_SYS_TERM_ID")]
        public String termId { get; set; }

        private String tehid;
        [DataMember, Description("PK_TEACH_CLASS_ID")]
        public String teachclassId
        {
            get
            {
                return tehid;
            }
            set
            {
                // The early return also skips the copy. If teachclassId is "A", subsectionId is
                // later set to "B", and teachclassId is set to "A" again, then subsectionId stays
                // "B".
                if (tehid == value)
                    return;

                tehid = value;
                // Any real change overwrites subsectionId, so code that needs a different
                // subsectionId must set it after teachclassId.
                subsectionId = value;
            }

        }

        /// <summary>
        /// Has a Description but no DataMember, so DataContract serialization neither writes nor
        /// reads it. After deserialization it gets its value only through the teachclassId setter.
        /// </summary>
        [Description("PK_SUBSECTION_ID")]
        public String subsectionId
        {
            get;
            set;
        }

        [DataMember, Description("PK_TEACH_LITTLE_GROUP_ID")]
        public String littleGroupId { get; set; }

        [DataMember, Description("TEACH_GROUP_NAME")]
        public String teachGroupName { get; set; }

        [DataMember, Description("TEACHING_ADMIN_CLASS_ID_STR")]
        public String adminClassIdStr { get; set; }

        private String teaids;
         [DataMember]
        public String teaIdStr
        {
            get
            {
                return teaids;
            }
            set
            {
                // Same pattern as teachclassId: an unchanged value returns early, and any real
                // change overwrites majorTeaIdStr. If the two must differ, set majorTeaIdStr after
                // teaIdStr.
                if (teaids == value)
                    return;

                teaids = value;
                majorTeaIdStr = value;
            }
        }

        /// <summary>
        /// Also a DataMember, so a payload that carries both teaIdStr and majorTeaIdStr ends up
        /// with whichever value the serializer assigns last.
        /// </summary>
        [DataMember, Description("MAJOR_TEA_ID_STR")]
        public String majorTeaIdStr { get; set; }

        [DataMember, Description("ADJUVANT_TEA_ID_STR")]
        public String adjuvantTeaIdStr { get; set; }

        [DataMember, Description("CLASS_ROOM_ID_STR")]
        public String classRoomIdStr { get; set; }

        [DataMember, Description("PLATFORM_SYS_ORG_NO")]
        public String orgNo { get; set; }

        [DataMember, Description("LOCK_TYPE")]
        public Int32 lockType { get; set; }

        [DataMember, Description("IS_AUTO")]
        public Int32 isAuto { get; set; }

        /// <summary>
        /// 1：V8调课
        /// </summary>
        [DataMember, Description("IS_ADJUST")]
        public Int32 isAdjust { get; set; }

        [DataMember, Description("PLATFORM_SYS_USER_ID")]
        public String userId { get; set; }

        /// <summary>
        /// The separate CreateTime property below differs only in case, has no attributes and is
        /// not linked to this one. Setting either leaves the other unchanged.
        /// </summary>
        [DataMember, Description("CREATE_TIME")]
        public String createTime { get; set; }
        [DataMember, Description("Update_Time")]
        public String UpdateTime { get; set; }
        #region 扩展字段

        /// <summary>
        /// 课程班级名称
        /// </summary>
        [DataMember, Description("TEACH_LITTLE_GROUP_NAME")]
        public string teachLittleGroupName { set; get; }
        /// <summary>
        /// 课程类型
        /// </summary>
        public ElectiveTypeEnum courseType { set; get; }
        /// <summary>
        /// 课程ID
        /// </summary>
        public string CourseId { set; get; }
        /// <summary>
        /// 课程班级名称
        /// </summary>
        public string TeachClassName { set; get; }
        /// <summary>
        /// 课程名称
        /// </summary>
        public string CourseName { set; get; }
        /// <summary>
        /// 行政班级名称
        /// </summary>
        public string AdminClassName { set; get; }
        /// <summary>
        /// 教室名称
        /// </summary>
        public string ClassroomName { set; get; }
        /// <summary>
        /// 教师名称
        /// </summary>
        public string TeacherName { set; get; }
        /// <summary>
        /// 上课时间类型
        /// </summary>
        public TimeTypeEnum TimeType { set; get; }
        /// <summary>
        /// 独立编排组编号
        /// </summary>
        public string GroupNo { set; get; }
        /// <summary>
        /// 独立编排课的被排时间集合
        /// </summary>
        public List<ScheduleResult> MultiSchedules { set; get; }
        /// <summary>
        /// 合并Property
        /// </summary>
        /// <param name="result"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        private static string GetConcatVals(ScheduleResult result, string propertyName)
        {
            return "";
        }
        /// <summary>
        /// 详细课程班
        /// </summary>
        public List<CourseInfo> CourseInfos { set; get; }
        #endregion

        #region 添加CreateTime字段映射
        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreateTime { set; get; }
        #endregion

        /// <summary>
        /// Record的ID
        /// </summary>
        public string RecordId { set; get; }

        /// <summary>
        /// The Record members carry no attributes, so DataContract serialization ignores them.
        /// RecordOperateType is a plain int with no enum to limit its values.
        /// </summary>
        public int RecordOperateType { set; get; }

        public string RecordCreateTime { set; get; }

        public string RecordUserId { set; get; }

        public string RecordTermId { set; get; }

        public string RecordPkResultId { set; get; }
    }
}
