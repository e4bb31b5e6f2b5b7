/*
 * Holds the display names and ids of a lesson being assigned, and tells whether its teacher or
 * classroom ids differ from their starting values. CheckDataChanged combines the two checks, so
 * the Start properties need to hold the initial ids for the comparison to mean anything.
 */
using System.Collections.Generic;
using System.Linq;

namespace RenbeZo.ViewModels.ViewObject
{
    public partial class AssignCourseObject : GalaSoft.MvvmLight.ViewModelBase
    {
        private string _className;
        private string _courseName;
        private string _teacherName;
        private string _classRoomName;

        /// <summary>
        /// 班级名称
        /// </summary>
        public string ClassName
        {
            get { return _className; }
            set { Set("ClassName", ref _className, value); }
        }

        public string CourseName
        {
            get { return _courseName; }
            set { Set("CourseName", ref _courseName, value); }
        }

        public string TeacherName
        {
            get { return _teacherName; }
            set { Set("TeacherName", ref _teacherName, value); }
        }

        public string ClassRoomName
        {
            get { return _classRoomName; }
            set { Set("ClassRoomName", ref _classRoomName, value); }
        }

        public string TeacherId { get; set; }
        public string StartTeacherId { get; set; }
        public IEnumerable<string> ClassRoomIds { get; set; }
        public IEnumerable<string> StartClassRoomIds { get; set; }

        /// <summary>
        /// Teacher changes are checked first; the room check runs only if the teacher is unchanged.
        /// </summary>
        public bool CheckDataChanged()
        {
            if (CheckTeacherChanged())
            {
                return true;
            }

            return CheckClassRoomChanged();
        }

        public bool CheckTeacherChanged()
        {
            // Null and empty count as the same, so going from null to empty is not a change.
            if (string.IsNullOrEmpty(this.TeacherId) && string.IsNullOrEmpty(this.StartTeacherId))
            {
                return false;
            }

            // Past the empty case, ids are compared as exact strings, so a null start and "T1" now
            // counts as a change.
            return this.TeacherId != this.StartTeacherId;
        }

        public bool CheckClassRoomChanged()
        {
            // Missing id lists are treated as empty, so null and no rooms compare as unchanged.
            var ids = ClassRoomIds ?? new string[0];
            var startIds = StartClassRoomIds ?? new string[0];
            // The comparison works on sets, so order and duplicates are ignored: {A,A,B} against
            // {B,A} leaves both differences empty, giving false.
            return ids.Except(startIds).Any() || startIds.Except(ids).Any();
        }
    }
}
