/*
 * Declares copy operations that each take one source week and a list of integer target weeks. The
 * source is picked by a list of class ids, by another id list, or by a view level plus object id.
 */
using System.Collections.Generic;
using RenbeZo.Models;
using RenbeZo.Models.Enums;

namespace RenbeZo.IServices
{
    /// <summary>
    /// 复制课表
    /// </summary>
    public interface ICopySchoolService
    {
        bool BatchCopySchool(string termId, List<string> classItems, int copyWeek, List<int> toWeekItems);

        bool CourseCopySchool(string termId, List<string> tacrhItems, int copyWeek, List<int> toWeekItems);

        IEnumerable<CourseInfo> GetCourseInfoByWeek(string termId, int week, ViewLevelEnum viewLevel, string itemId);

        bool CopySchoolByWeek(string termId, int week, ViewLevelEnum viewLevel, string itemId, List<string> tcItems, List<int> toWeekItems);
    }
}
