/*
 * Turns a PkConditionType value into the Chinese label shown for check and scheduling conditions.
 * It is an extension method, so callers write type.GetEnumResultString(). PKConditionViewModelItem
 * calls it whenever its PkType is set and stores the result in TypeString. The mapping is a fixed
 * switch that keeps no state. Values it does not list, including ConditionAll, come back as an
 * empty string rather than throwing.
 */
using RenbeZo.Models.Enums;

namespace RenbeZo.Models.ConditionDataHelper
{
    public static class EnumConverters
    {
        #region ***检查与排课PkConditionType类型转换成显示文字***

        /// <summary>
        /// 检查与排课PkConditionType类型转换成显示文字
        /// </summary>
        /// <param name="type">检查与排课PkConditionType类型</param>
        /// <returns>显示文字</returns>
        public static string GetEnumResultString(this PkConditionType type)
        {

            // Starts empty so any value without a label returns "" instead of null or an
            // exception. That covers ConditionAll and a number cast to the enum outside its named
            // members, and callers can test for an empty string to spot them.
            string message = string.Empty;
            switch (type)
            {
                // The Condition cases label constraint or conflict kinds such as bans, priorities,
                // mutual exclusions, collisions and limits. Each case only sets the text and
                // breaks, so the order of the cases does not matter.
                case PkConditionType.ConditionBanSchedule:
                    message = "禁排";
                    break;
                case PkConditionType.ConditionPriorSchedule:
                    message = "优先排";
                    break;
                case PkConditionType.ConditionSchoolDistribute:
                    message = "课表分布";
                    break;
                case PkConditionType.ConditionTeacherMutex:
                    message = "教师互斥";
                    break;
                case PkConditionType.ConditionClassRoomMutex:
                    message = "教室互斥";
                    break;
                case PkConditionType.ConditionWeekBanSchedule:
                    message = "周历禁排";
                    break;
                case PkConditionType.ConditionClassBanSchedule:
                    message = "班级禁排";
                    break;
                case PkConditionType.ConditionClandarCollision:
                    message = "与教学活动冲突";
                    break;
                case PkConditionType.ConditionWeekCourseCollision:
                    message = "与周课冲突";
                    break;
                case PkConditionType.ConditionFixedBanSchedule:
                    message = "固定禁排";
                    break;
                case PkConditionType.ConditionNoFixedBanSchedule:
                    message = "非固定禁排";
                    break;
                case PkConditionType.ConditionClassRommBanSchedule:
                    message = "教室禁排";
                    break;
                case PkConditionType.ConditionTransCampus:
                    message = "跨校区间隔";
                    break;
                case PkConditionType.ConditionDayCourseSurpass:
                    message = "日课时数限制";
                    break;
                case PkConditionType.ConditionCourseBanSchedule:
                    message = "课程禁排";
                    break;
                // The Request cases label scheduling requests. Those ending in [调课] mark the same
                // kind of request coming from a schedule adjustment, so RequestTeacher gives 任课教师
                // and RequestScheduleTeacher gives 任课教师[调课].
                case PkConditionType.RequestStartStopWeek:
                    message = "起止周";
                    break;
                case PkConditionType.RequestWeekPeriod:
                    message = "周学时";
                    break;
                case PkConditionType.RequestContinuousSchedule:
                    message = "连排";
                    break;
                case PkConditionType.RequestTeacher:
                    message = "任课教师";
                    break;
                case PkConditionType.RequestClassRoomPlace:
                    message = "上课地点";
                    break;
                case PkConditionType.RequestCloseCourse:
                    message = "已停课";
                    break;
                case PkConditionType.RequestScheduleCloseCourse:
                    message = "已停课[调课]";
                    break;
                case PkConditionType.RequestCombinedClass:
                    message = "主修班级变更";
                    break;
                case PkConditionType.RequestScheduleCombinedClass:
                    message = "合班[调课]";
                    break;
                case PkConditionType.RequestScheduleTeachingChange:
                    message = "教学组[调课]";
                    break;
                case PkConditionType.RequestScheduleClassRoomPlace:
                    message = "上课地点[调课]";
                    break;
                case PkConditionType.RequestScheduleTeacher:
                    message = "任课教师[调课]";
                    break;
                case PkConditionType.RequestScheduleStartStopWeek:
                    message = "起止周变更[调课]";
                    break;
                case PkConditionType.RequestScheduleWeekPeriod:
                    message = "周学时[调课]";
                    break;
                // RequestStartSingleWeek carries the [调课] label for odd and even weeks, while
                // RequestSingleWeek below gives the same text without the suffix.
                case PkConditionType.RequestStartSingleWeek:
                    message = "单双周[调课]";
                    break;
                case PkConditionType.RequestSingleWeek:
                    message = "单双周";
                    break;
                // The Delete_ cases label removal of a teacher, classroom, teaching class,
                // administrative class or course.
                case PkConditionType.Delete_Teacher:
                    message = "删除教师";
                    break;
                case PkConditionType.Delete_Classroom:
                    message = "删除教室";
                    break;
                case PkConditionType.Delete_TeachClass:
                    message = "删除教学班";
                    break;
                case PkConditionType.Delete_AdminClass:
                    message = "删除教学行政班";
                    break;
                case PkConditionType.Delete_Course:
                    message = "删除课程";
                    break;
                // Returns the same text as RequestCombinedClass, so the label alone cannot tell
                // these two types apart; compare PkType when the difference matters.
                case PkConditionType.RequestAdminClass:
                    message = "主修班级变更";
                    break;
                // ConditionAll sets no text, same as default, leaving message empty.
                case PkConditionType.ConditionAll:
                    break;
                default:
                    break;
            }

            return message;
        }

        #endregion
    }
}
