/*
 * Looks up schedule limit bans for a given object from the shared
 * CommonDataHelper.ScheduleLimitBans collection, and holds small static helpers and caches for the
 * manual scheduling service. For most view levels the object id is matched directly against each
 * ban's LimitTypeId. For the manual class view it is treated as a teach class id and resolved to
 * its course, and the bans are then narrowed to that class's execute term and teaching type. The
 * static fields are shared by every instance of the service.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using RenbeZo.Models;
using RenbeZo.IServices;
using RenbeZo.Dao.DBModels;
using System.Collections.ObjectModel;
using System.Transactions;
using RenbeZo.Models.Enums;
using RenbeZo.Models.View;
using System.Collections;

namespace RenbeZo.Services
{
    /// <summary>
    /// 教务员（手动）排课  
    /// </summary>
    public partial class ManualScheduleService : IManualScheduleService
    {
        /// <summary>
        /// 获取排课限制
        /// </summary>
        /// <param name="objectId">限制条件编号</param>
        /// <param name="viewLevel">限制视图级别</param>
        /// <returns></returns>
        public IEnumerable<ScheduleLimitBan> SearchScheduleLimitBan(string termId, string objectId, ViewLevelEnum viewLevel)
        {
            List<ScheduleLimitBan> banList = new List<ScheduleLimitBan>();
            // A null or empty id yields an empty list rather than null, so callers can enumerate
            // the result without a null check.
            if (string.IsNullOrEmpty(objectId))
            {
                return banList;
            }

            var cons = CommonDataHelper.ScheduleLimitBans;
            if (viewLevel != ViewLevelEnum.PkManClassView)
            {
                // Outside the manual class view only LimitTypeId is compared and ViewLevel is not
                // checked, so bans of any view level carrying this id are returned.
                banList = cons.Where(M => M.LimitTypeId == objectId).ToList();
            }
            else
            {
                // An unknown teach class id falls through and returns the empty list.
                if (CommonDataHelper.GetTeachClass(objectId) != null)
                {
                    PkTeachClass teachClass = CommonDataHelper.GetTeachClass(objectId);

                    string courseId = teachClass.KC_COURSE_ID;
                    List<ScheduleLimitBan> schBans = new List<ScheduleLimitBan>();
                    // Candidate bans here are keyed by course rather than by teach class, so every
                    // class of the same course starts from the same candidates before the filter
                    // below.
                    schBans = cons.Where(M => M.ViewLevel == viewLevel && M.LimitTypeId == courseId).ToList();

                    foreach (ScheduleLimitBan ban in schBans)
                    {
                        // Both conditions must match, so a ban on the right course but for another
                        // term or teaching type is dropped.
                        if (ban.ExecuteTerm == teachClass.EXECUTE_TERM && ban.CourseType == teachClass.TEACH_TYPE)
                        {
                            banList.Add(ban);
                        }
                    }
                }

            }

            return banList;
        }

        /// <summary>
        /// Key selector returning the week number, suitable for ordering CourseInfo items by week.
        /// </summary>
        private static int CourseInfoOrderByWeek(CourseInfo c)
        {
            return c.Week;
        }

        private static string CourseInfoByScheduleResultId(CourseInfo c)
        {
            return c.ScheduleResultId;
        }

        /// <summary>
        /// Maps indexes 0 to 25 to the letters A to Z in order; an index outside that range has no
        /// entry.
        /// </summary>
        private static List<KeyValuePair<int, string>> listPairs = new List<KeyValuePair<int, string>>
        {
            new KeyValuePair<int,string>(0,"A"),new KeyValuePair<int,string>(1,"B"),new KeyValuePair<int,string>(2,"C"),new KeyValuePair<int,string>(3,"D"),new KeyValuePair<int,string>(4,"E"),
            new KeyValuePair<int,string>(5,"F"),new KeyValuePair<int,string>(6,"G"),new KeyValuePair<int,string>(7,"H"),new KeyValuePair<int,string>(8,"I"),new KeyValuePair<int,string>(9,"J"),
            new KeyValuePair<int,string>(10,"K"),new KeyValuePair<int,string>(11,"L"),new KeyValuePair<int,string>(12,"M"),new KeyValuePair<int,string>(13,"N"),new KeyValuePair<int,string>(14,"O"),
            new KeyValuePair<int,string>(15,"P"),new KeyValuePair<int,string>(16,"Q"),new KeyValuePair<int,string>(17,"R"),new KeyValuePair<int,string>(18,"S"),new KeyValuePair<int,string>(19,"T"),
            new KeyValuePair<int,string>(20,"U"),new KeyValuePair<int,string>(21,"V"),new KeyValuePair<int,string>(22,"W"),new KeyValuePair<int,string>(23,"X"),new KeyValuePair<int,string>(24,"Y"),
            new KeyValuePair<int,string>(25,"Z")
        };

        /// <summary>
        /// Static, so this value is shared by all service instances, and it stays null until
        /// assigned.
        /// </summary>
        private static ObservableCollection<KeyValueEntity> TeacherList = null;
        private static Dictionary<string, string> dicTeachers = new Dictionary<string, string>();

        /// <summary>
        /// Static and null until assigned, so any reader must handle the null case.
        /// </summary>
        private static List<CourseInfo> cachedweekresult = null;
    }
}
