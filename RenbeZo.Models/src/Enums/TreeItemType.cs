/*
 * Names tree item kinds, with many aliases sharing values: Class is 1, Teacher 2, Course 3,
 * ClassRoom 4 and All 5, and names such as Room, 教室 and CLASS_ROOM all equal 4.
 */
namespace RenbeZo.Models.Enums
{
    /// <summary>
    /// 树中的对象的类似
    /// </summary>
    public enum TreeItemType
    {
        None = 0,

        /// <summary>
        /// 班级
        /// </summary>
        Class = 1,

        /// <summary>
        /// 教师
        /// </summary>
        Teacher = 2,

        /// <summary>
        /// 课程
        /// </summary>
        Course = 3,

        /// <summary>
        /// 教室
        /// </summary>
        ClassRoom = 4,

        /// <summary>
        /// Because aliases share a value, a switch cannot have both case Room and case ClassRoom,
        /// and ToString on 4 returns one of the names equal to 4, not necessarily ClassRoom.
        /// </summary>
        All = 5,
        AllItem = All,
        AdminClass = Class,
        PlanLevel = 6,
        CatalogLevel = 7,
        SyllabusLevel = 8,
        TeachClassLevel = 9,
        School = 10,
        Knob = 11,
        Root = 12,
        Room = ClassRoom,
        ClassMain = Class,
        ClassroomMain = ClassRoom,
        CourseMain = Course,
        TeacherMain = Teacher,
        LimitBanNatualfclass = 13,
        LimitBanTeacher = 14,
        LimitBanElctivebatch = 15,
        LimitBanClass = 16,
        TeachClass = 17,
        班级 = Class,
        教师 = Teacher,
        场地 = ClassRoom,
        教学班 = Course,
        教室 = ClassRoom,
        /// <summary>
        /// The numbers have gaps: 18, 22, 23, 27, 30 and 31 have no name, so casting one gives an
        /// unnamed value and Enum.IsDefined returns false.
        /// </summary>
        ClassItem = 19,
        BuildingPlace = 20,
        CourseType = 21,
        ALL = All,
        课程 = Course,
        一键清除 = All,
        JXB2Major = Course,
        College = 24,
        Grade = 25,
        Major2Class = 26,
        Schedule = All,
        CourseInfo = Course,
        CLASS = Class,
        TEACHER = Teacher,
        CLASS_ROOM = ClassRoom,
        COURSE = Course,
        ClassMangeAdmin = Class,
        /// <summary>
        /// ClassAdmin is 33, the largest value, although later members use 28, 29 and 32.
        /// </summary>
        ClassAdmin = 33,
        TeacherMangeAdmin = Teacher,
        CourseMangeAdmin = Course,
        ClassRoomMangeAdmin = ClassRoom,
        ClassRoomAdmin = ClassRoom,
        HeadTeacher = 28,
        Major = 29,
        SchoolClass = All,
        TeachAdminClass = Class,
        Classroom = ClassRoom,
        AdjInsetumStudent2 = All,
        Term = 32
    }
}
