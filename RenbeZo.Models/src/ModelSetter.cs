/*
 * Converts the rows of a DataTable into CourseInfo models. GetLists is the public entry point.
 * When T is CourseInfo, it passes the table to GetSearchCourseModel, which reads each row's
 * columns by the names stored in the private constants, maps DBNull to empty strings, parses the
 * numeric columns with int.TryParse and builds one CourseInfo per row. GetLists then casts each
 * built object back to T. For any other T, or for a null table, it returns an empty list. The
 * class keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using RenbeZo.Models.Enums;

namespace RenbeZo.Models
{
    /// <summary>
    /// 提供从DataTable到Model的 属性赋值方法
    /// </summary>
    public class ModelSetter
    {
        /// <summary>
        /// Column names looked up in each row. The string value must match the table schema, not
        /// the constant's identifier: for example, tcCourseId reads the column "CourseId" and
        /// psWeekType reads "Week_Type".
        /// </summary>
        private const string ScheduleResultId = "ScheduleResultId";
        private const string PLATFORM_SYS_USER_ID = "PLATFORM_SYS_USER_ID";
        private const string Week = "Week";
        private const string DAY = "DAY";
        private const string KNOB = "KNOB";
        private const string TIME_TYPE = "TIME_TYPE";
        private const string GroupingName = "GroupingName";
        private const string TeachLittleGroupName = "TeachLittleGroupName";
        private const string LOCK_TYPE = "LOCK_TYPE";
        private const string OrgNo = "OrgNo";
        private const string SubSectionId = "SubSectionId";
        private const string TechLittleGroupId = "TechLittleGroupId";
        private const string AdminClassId = "AdminClassId";
        private const string MajorTeacherIds = "MajorTeacherIds";
        private const string AdjuvantTeacherIds = "AdjuvantTeacherIds";
        private const string ClassRoomIds = "ClassRoomIds";
        private const string TeachClassId = "TeachClassId";
        private const string tcCourseId = "CourseId";
        private const string tcCourseName = "CourseName";
        private const string tcTeachClassType = "TeachClassType";
        private const string tcGroupNo = "GroupNo";
        private const string tcELECTIVE_TYPE = "ELECTIVE_TYPE";
        private const string psWeekBegin = "WeekBegin";
        private const string psClassRoomType = "ClassRoomType";
        private const string psRoomType = "RoomType";
        private const string psWeekEnd = "WeekEnd";
        private const string psWeekHour = "WeekHour";
        private const string psWeekType = "Week_Type";

        /// <summary>
        /// 把DataTable 转成List集合
        /// </summary>
        /// <typeparam name="T">可能是 CourseInfo</typeparam>
        /// <param name="table"></param>
        /// <returns></returns>
        public static List<T> GetLists<T>(DataTable table) where T : class,new()
        {
            List<T> models = new List<T>();
            List<object> modelObjs = new List<object>();
            // A null table gives an empty list, never null.
            if (table != null)
            {
                // Only CourseInfo is handled. For any other T, modelObjs stays the empty list
                // created above, so the loop adds nothing and the caller gets an empty list
                // instead of an exception.
                if (typeof(T) == typeof(CourseInfo))
                {
                    modelObjs = GetSearchCourseModel(table);
                }
                if (modelObjs != null)
                {
                    foreach (var obj in modelObjs)
                    {
                        if (obj != null)
                        {
                            var m = default(T);
                            // The as cast yields null instead of throwing when the object is not a
                            // T, and the check below drops it. With T = CourseInfo, every object
                            // built by GetSearchCourseModel passes.
                            m = obj as T;
                            if (m != null)
                            {
                                models.Add(m);
                            }
                        }
                    }
                }
            }
            return models;
        }

        /// <summary>
        /// Builds one CourseInfo per non-null row, in row order. Every column named by the
        /// constants, plus CourseType and ExecuteTerm, must exist in the table, because the DataRow
        /// indexer throws for an unknown column name. Only SelfStudyType, IsRoundRow, RoundRow,
        /// KnobRow and KnobRowNum are optional; they are checked with Columns.Contains. Text
        /// columns keep their string value, numeric ones are parsed, and some of those are cast to
        /// enums.
        /// </summary>
        private static List<object> GetSearchCourseModel(DataTable table)
        {
            List<object> models = new List<object>();
            foreach (DataRow dr in table.Rows)
            {
                // A null row is skipped without adding an entry, so the result can hold fewer
                // items than table.Rows.
                if (dr != null)
                {

                    // The locals reuse the constants' names, so each column name is qualified with
                    // ModelSetter; an unqualified name here would refer to the local being
                    // declared. DBNull becomes an empty string, so neither the parsing below nor
                    // the string properties of CourseInfo ever receive DBNull.
                    var ScheduleResultId = dr[ModelSetter.ScheduleResultId] == DBNull.Value ? "" : dr[ModelSetter.ScheduleResultId].ToString();
                    var ScheduleUserId = dr[ModelSetter.PLATFORM_SYS_USER_ID] == DBNull.Value ? "" : dr[ModelSetter.PLATFORM_SYS_USER_ID].ToString();
                    var Week = dr[ModelSetter.Week] == DBNull.Value ? "" : dr[ModelSetter.Week].ToString();
                    var WeekDay = dr[ModelSetter.DAY] == DBNull.Value ? "" : dr[ModelSetter.DAY].ToString();
                    var Section = dr[ModelSetter.KNOB] == DBNull.Value ? "" : dr[ModelSetter.KNOB].ToString();
                    var TimeType = dr[ModelSetter.TIME_TYPE] == DBNull.Value ? "" : dr[ModelSetter.TIME_TYPE].ToString();
                    var Grouping = dr[ModelSetter.GroupingName] == DBNull.Value ? "" : dr[ModelSetter.GroupingName].ToString();
                    var TeachLittleGroupName = dr[ModelSetter.TeachLittleGroupName] == DBNull.Value ? "" : dr[ModelSetter.TeachLittleGroupName].ToString();
                    var LockType = dr[ModelSetter.LOCK_TYPE] == DBNull.Value ? "" : dr[ModelSetter.LOCK_TYPE].ToString();
                    var OrgNo = dr[ModelSetter.OrgNo] == DBNull.Value ? "" : dr[ModelSetter.OrgNo].ToString();
                    var SubSectionId = dr[ModelSetter.SubSectionId] == DBNull.Value ? "" : dr[ModelSetter.SubSectionId].ToString();
                    var TechLittleGroupId = dr[ModelSetter.TechLittleGroupId] == DBNull.Value ? "" : dr[ModelSetter.TechLittleGroupId].ToString();
                    var AdminClassId = dr[ModelSetter.AdminClassId] == DBNull.Value ? "" : dr[ModelSetter.AdminClassId].ToString();
                    var MajorTeacherIds = dr[ModelSetter.MajorTeacherIds] == DBNull.Value ? "" : dr[ModelSetter.MajorTeacherIds].ToString();
                    var AdjuvantTeacherIds = dr[ModelSetter.AdjuvantTeacherIds] == DBNull.Value ? "" : dr[ModelSetter.AdjuvantTeacherIds].ToString();
                    var ClassRoomIds = dr[ModelSetter.ClassRoomIds] == DBNull.Value ? "" : dr[ModelSetter.ClassRoomIds].ToString(); ;
                    var TeachClassId = dr[ModelSetter.TeachClassId] == DBNull.Value ? "" : dr[ModelSetter.TeachClassId].ToString();
                    var CourseId = dr[ModelSetter.tcCourseId] == DBNull.Value ? "" : dr[ModelSetter.tcCourseId].ToString();
                    var CourseName = dr[ModelSetter.tcCourseName] == DBNull.Value ? "" : dr[ModelSetter.tcCourseName].ToString();
                    var TeachClassType = dr[ModelSetter.tcTeachClassType] == DBNull.Value ? "" : dr[ModelSetter.tcTeachClassType].ToString();
                    var GroupNo = dr[ModelSetter.tcGroupNo] == DBNull.Value ? "" : dr[ModelSetter.tcGroupNo].ToString();
                    var ELECTIVE_TYPE = dr[ModelSetter.tcELECTIVE_TYPE] == DBNull.Value ? "" : dr[ModelSetter.tcELECTIVE_TYPE].ToString();
                    var WeekBegin = dr[ModelSetter.psWeekBegin] == DBNull.Value ? "" : dr[ModelSetter.psWeekBegin].ToString();
                    var ClassRoomType = dr[ModelSetter.psClassRoomType] == DBNull.Value ? "" : dr[ModelSetter.psClassRoomType].ToString();
                    var RoomType = dr[ModelSetter.psRoomType] == DBNull.Value ? "" : dr[ModelSetter.psRoomType].ToString();
                    var WeekEnd = dr[ModelSetter.psWeekEnd] == DBNull.Value ? "" : dr[ModelSetter.psWeekEnd].ToString();
                    var WeekHour = dr[ModelSetter.psWeekHour] == DBNull.Value ? "" : dr[ModelSetter.psWeekHour].ToString();
                    var Week_Type = dr[ModelSetter.psWeekType] == DBNull.Value ? "" : dr[ModelSetter.psWeekType].ToString();
                    var CourseType = dr["CourseType"] == DBNull.Value ? "" : dr["CourseType"].ToString();
                    var ExecuteTerm = dr["ExecuteTerm"] == DBNull.Value ? "" : dr["ExecuteTerm"].ToString();
                    // Optional columns: when a column is absent, the string default applies, so
                    // after parsing SelfStudyType becomes 1 and the other four become 0. When the
                    // column is present, no DBNull check is needed, because DBNull.ToString()
                    // returns an empty string, which parses to 0.
                    var SelfStudyType = "1";
                    if (dr.Table.Columns.Contains("SelfStudyType"))
                    {
                        SelfStudyType = dr["SelfStudyType"].ToString();
                    }
                    var IsRoundRow = "0";
                    if (dr.Table.Columns.Contains("IsRoundRow"))
                    {
                        IsRoundRow = dr["IsRoundRow"].ToString();
                    }
                    var RoundRow = "0";
                    if (dr.Table.Columns.Contains("RoundRow"))
                    {
                        RoundRow = dr["RoundRow"].ToString();
                    }
                    var KnobRow = "0";
                    if (dr.Table.Columns.Contains("KnobRow"))
                    {
                        KnobRow = dr["KnobRow"].ToString();
                    }
                    var KnobRowNum = "0";
                    if (dr.Table.Columns.Contains("KnobRowNum"))
                    {
                        KnobRowNum = dr["KnobRowNum"].ToString();
                    }
                    #region Init Datas
                    var Week_ = 0;
                    var WeekDay_ = 0;
                    var Section_ = 0;
                    var TimeType_ = 0;
                    var LockType_ = 0;

                    var TeachClassType_ = 0;
                    var ELECTIVE_TYPE_ = 0;
                    var ClassRoomType_ = 0;
                    var WeekBegin_ = 0;
                    var WeekEnd_ = 0;
                    var WeekHour_ = 0;
                    var Week_Type_ = 0;
                    var CourseType_ = 1;
                    var ExecuteTerm_ = 1;
                    var SelfStudyType_ = 1;
                    var IsRoundRow_ = 0;
                    var RoundRow_ = 0;
                    var KnobRow_ = 0;
                    var KnobRowNum_ = 0;
                    // The TryParse results are not checked. int.TryParse sets its out variable to
                    // 0 whenever parsing fails, so an empty string from a DBNull column, or text
                    // such as "3a", gives 0 for that field.
                    int.TryParse(Week, out Week_);
                    int.TryParse(WeekDay, out WeekDay_);
                    int.TryParse(Section, out Section_);
                    int.TryParse(TimeType, out TimeType_);
                    int.TryParse(LockType, out LockType_);
                    // A lock type of 0, whether stored as 0 or produced by a missing or
                    // non-numeric value, is changed to 1, so LockType is never 0 from this path. A
                    // value such as 2 is kept as is.
                    if (LockType_ == 0)
                    {
                        LockType_ = 1;
                    }
                    int.TryParse(TeachClassType, out TeachClassType_);
                    int.TryParse(ELECTIVE_TYPE, out ELECTIVE_TYPE_);
                    int.TryParse(ClassRoomType, out ClassRoomType_);
                    int.TryParse(WeekBegin, out WeekBegin_);
                    int.TryParse(WeekEnd, out WeekEnd_);
                    int.TryParse(WeekHour, out WeekHour_);
                    int.TryParse(Week_Type, out Week_Type_);
                    int.TryParse(CourseType, out CourseType_);
                    int.TryParse(ExecuteTerm, out ExecuteTerm_);
                    int.TryParse(SelfStudyType, out SelfStudyType_);
                    int.TryParse(IsRoundRow, out IsRoundRow_);
                    int.TryParse(RoundRow, out RoundRow_);
                    int.TryParse(KnobRow, out KnobRow_);
                    int.TryParse(KnobRowNum, out KnobRowNum_);
                    #endregion
                    // Integers are cast to the enum types without range checks, so a number with
                    // no named member (for example TimeType 9) still produces an enum value rather
                    // than an error. ClassId and TeachClassId both receive the TeachClassId
                    // column. RoomType stays a string, while ClassRoomType is parsed and cast.
                    var sr = new CourseInfo
                    {
                        ScheduleResultId = ScheduleResultId,
                        ScheduleUserId = ScheduleUserId,
                        Week = Week_,
                        WeekDay = WeekDay_,
                        Section = Section_,
                        TimeType = (TimeTypeEnum)TimeType_,
                        GroupingName = Grouping,
                        TeachLittleGroupName = TeachLittleGroupName,
                        LockType = LockType_,
                        OrgNo = OrgNo,
                        SubSectionId = SubSectionId,
                        CourseId = CourseId,
                        CourseName = CourseName,
                        TeachClassType = (TeachClassTypeEnum)TeachClassType_,
                        GroupNo = GroupNo,
                        WeekBegin = WeekBegin_,
                        ClassRoomType = (ClassRoomTypeEnum)ClassRoomType_,
                        RoomType = RoomType,
                        WeekEnd = WeekEnd_,
                        WeekHour = WeekHour_,
                        ClassId = TeachClassId,
                        TeachClassId = TeachClassId,
                        AdminClassId = AdminClassId,
                        MajorTeacherIds = MajorTeacherIds,
                        AdjuvantTeacherIds = AdjuvantTeacherIds,
                        ClassRoomIds = ClassRoomIds,
                        ELECTIVE_TYPE = (ElectiveTypeEnum)ELECTIVE_TYPE_,
                        Week_Type = Week_Type_,
                        CourseType = CourseType_,
                        ExecuteTerm = ExecuteTerm_,
                        SelfStudyType = SelfStudyType_,
                        IsRoundRow = IsRoundRow_,
                        RoundRow = RoundRow_,
                        KnobRow = KnobRow_,
                        KnobRowNum = KnobRowNum_
                    };
                    // Objects are stored as object so that GetLists can cast them to its T.
                    models.Add(sr);
                }

            }
            // The list is empty when the table has no rows.
            return models;
        }
    }
}
