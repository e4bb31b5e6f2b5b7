/*
 * Returns a newly built, fixed list of three schedule filter options with ids "0", "2" and "4" and
 * their display names, without touching the database.
 */
using System.Collections.Generic;
using RenbeZo.Models;

namespace RenbeZo.Dao
{
    /// <summary>
    /// 课程维度
    /// </summary>
    public class CourseDimensionDao
    {
        public static IEnumerable<TeacherDimensionInfo> GetDimension()
        {
            return new List<TeacherDimensionInfo>()
            { 
                new TeacherDimensionInfo(){Id="0",DisplayName="所有课表"},
                new TeacherDimensionInfo(){Id="2",DisplayName="已排完"},
                new TeacherDimensionInfo(){Id="4",DisplayName="未排完"}
            };
        }
    }
}
