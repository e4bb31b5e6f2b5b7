/*
 * Lists rooms for a course at a cell, finds a course's organisation, and reads mutual-exclusion
 * limits; RemovalTcIds is settable service state.
 */
using System.Collections.Generic;
using RenbeZo.Dao.DBModels;
using RenbeZo.Models;
using RenbeZo.Models.ClassRoom;

namespace RenbeZo.IServices
{
    /// <summary>
    /// 排课时选择教室
    /// </summary>
    public interface IClassRoomService
    {
        List<string> RemovalTcIds { get; set; }

        List<ClassRoomShow> GetClassRoomByCourseInfo(CourseItemEntity courseItemEntity, CourseInfo dropitem);

        PlatformSysOrg GetCourseOrg(CourseInfo info);

        List<PkScheduleLimitMutually> SearchTeacherMutually();
    }
}
