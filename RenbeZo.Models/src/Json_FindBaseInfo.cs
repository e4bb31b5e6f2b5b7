/*
 * Data contracts for a reply that carries base records in one result object: users, organisations,
 * user-to-organisation links, grades, buildings, rooms, specialties, courses, admin classes and
 * dictionary entries. Json_FindBaseInfo wraps a FindBaseInfoResult whose lists a DataContract
 * serializer fills, using each DataMember property's own name as its JSON key. Each record type
 * also has Description attributes giving the type and its members a second name. Some members have
 * a Description but no DataMember, so the serializer never reads them from the reply; they are
 * computed or constant, such as Org.orgId, OrgAndUser.id, Course.IS_DEL and Classroom.NumCapacity.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RenbeZo.Models
{
    /// <summary>
    /// Reply envelope with message and status strings beside the result object; the keys equal the
    /// property names because no DataMember sets a Name.
    /// </summary>
    [DataContract]
    public class Json_FindBaseInfo
    {
        [DataMember]
        public string message { get; set; }
        [DataMember]
        public string status { get; set; }
        [DataMember]
        public FindBaseInfoResult result { get; set; }
    }

    /// <summary>
    /// Holds the base reply's lists. A list whose key is absent from the reply stays null after
    /// deserialization, because data contract deserialization runs no constructors or initialisers.
    /// </summary>
    [DataContract]
    public class FindBaseInfoResult : object
    {
        [DataMember]
        public List<User> user { get; set; }
        [DataMember]
        public List<Org> org { get; set; }
        [DataMember]
        public List<OrgAndUser> orgAndUser { get; set; }

        [DataMember]
        public List<Grade> grade { get; set; }
        [DataMember]
        public List<Build> build { get; set; }
        /// <summary>
        /// Rooms arrive under the key room, not classroom, and hold Classroom records.
        /// </summary>
        [DataMember]
        public List<Classroom> room { get; set; }
        [DataMember]
        public List<JsonSpecialty> specialty { get; set; }
        [DataMember]
        public List<Course> course { get; set; }
        [DataMember]
        public List<TeachAdminClass> teachAdminClass { get; set; }
        /// <summary>
        /// A single string rather than a list, and ClearList does not touch it.
        /// </summary>
        [DataMember]
        public string AdminDomain { get; set; }

        [DataMember]
        public List<DictionaryVO> dictionaryVOList { get; set; }

        /// <summary>
        /// Empties eight lists in place: user, org, orgAndUser, grade, build, specialty, course and
        /// teachAdminClass; room, dictionaryVOList and AdminDomain keep their contents. Each of the
        /// eight must be non-null, or its Clear call throws NullReferenceException and the lists
        /// after it stay filled.
        /// </summary>
        public void ClearList()
        {
            user.Clear();
            org.Clear();
            orgAndUser.Clear();
            grade.Clear();
            build.Clear();
            specialty.Clear();
            course.Clear();
            teachAdminClass.Clear();
        }
    }

    /// <summary>
    /// 用户
    /// </summary>
    [DataContract, System.ComponentModel.Description("platform_sys_user")]
    public class User
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        [DataMember, System.ComponentModel.Description("id")]
        public string userId { get; set; }

        /// <summary>
        /// 用户名称
        /// </summary>
        [DataMember, System.ComponentModel.Description("NAME")]
        public string userName { get; set; }

        /// <summary>
        /// 用户类型 0学生，1老师
        /// </summary>
        [DataMember, System.ComponentModel.Description("TYPE")]
        public int userType { get; set; }

        /// <summary>
        /// 用户工号
        /// </summary>
        [DataMember,System.ComponentModel.Description("NUMBER")]
        public string userNum { get; set; }

        /// <summary>
        /// 用户是否被删除
        /// </summary>
        [DataMember,System.ComponentModel.Description("IS_DEL")]
        public int isDel { get; set; }
    }

    /// <summary>
    /// 组织
    /// </summary>
    [DataContract, System.ComponentModel.Description("platform_sys_org")]
    public class Org
    {
        /// <summary>
        /// Not a DataMember, so the serializer neither reads nor writes it. It returns orgNo under
        /// the ID description, so two orgs share an orgId exactly when their orgNo strings are
        /// equal.
        /// </summary>
        [System.ComponentModel.Description("ID")]
        public string orgId {
            get {
                return orgNo;
            }
        }

        /// <summary>
        /// 组织编号
        /// </summary>
        [DataMember,System.ComponentModel.Description("ORG_NO")]
        public string orgNo { get; set; }

        /// <summary>
        /// 组织名称
        /// </summary>
        [DataMember,System.ComponentModel.Description("NAME")]
        public string name { get; set; }

        /// <summary>
        /// 上级组织ID
        /// </summary>
        [DataMember,System.ComponentModel.Description("PARENT_NO")]
        public string parentNo { get; set; }

        /// <summary>
        /// 显示顺序
        /// </summary>
        [DataMember,System.ComponentModel.Description("SEQUENCE")]
        public double sequence { get; set; }
        
        /// <summary>
        /// 所属维度ID
        /// </summary>
        [DataMember,System.ComponentModel.Description("PLATFORM_SYS_DIMENSION_ID")]
        public string dimensionId { get; set; }

        /// <summary>
        /// 组织类型
        /// </summary>
        [DataMember,System.ComponentModel.Description("PLATFORM_SYS_ORG_TYPE_ID")]
        public string orgTypeId { get; set; }

        /// <summary>
        /// Returns a new list holding the first org seen for each orgId, in input order; the input
        /// is not changed and the kept items are the same instances. Example: orgNo values A, B, A,
        /// C give A, B, C, with the second A dropped. Each item is checked against every kept item,
        /// so cost grows with the square of the count. A null list throws, and a null element
        /// throws when its orgId is read. Orgs whose orgNo is null count as one key, because ==
        /// treats two null strings as equal.
        /// </summary>
        public static List<Org> GetDistinctOrgs(List<Org> listOrgs)
        {
            List<Org> disStudentOrgInfos = new List<Org>();
            for (int i = 0; i < listOrgs.Count; i++)
            {
                bool IsUnique = true;
                for (int j = 0; j < disStudentOrgInfos.Count; j++)
                {
                    Org item = disStudentOrgInfos[j];
                    // String == compares ordinally, so keys that differ only in case or spacing
                    // are kept apart.
                    if (listOrgs[i].orgId == item.orgId)
                    {
                        IsUnique = false;
                        break;
                    }
                }
                // Only the first occurrence of a key is added; later duplicates are skipped and
                // never replace it.
                if (IsUnique)
                {
                    disStudentOrgInfos.Add(listOrgs[i]);
                }
            }
            return disStudentOrgInfos;
        }
    }

    /// <summary>
    /// 组织用户对应关系
    /// </summary>
    [DataContract, System.ComponentModel.Description("platform_sys_org_assign")]
    public class OrgAndUser
    {
        /// <summary>
        /// Not read from the reply. Each get builds a new GUID, so two reads of the same object
        /// return different values.
        /// </summary>
        [System.ComponentModel.Description("ID")]
        public string id
        {
            get { return Guid.NewGuid().ToString(); }
        }

        /// <summary>
        /// 用户ID
        /// </summary>
        [DataMember, System.ComponentModel.Description("PLATFORM_SYS_USER_ID")]
        public string userId { get; set; }

        /// <summary>
        /// 组织编号
        /// </summary>
        [DataMember,System.ComponentModel.Description("PLATFORM_SYS_ORG_NO")]
        public string orgNo { get; set; }
    }

    /// <summary>
    /// 年级表
    /// </summary>
    [DataContract, System.ComponentModel.Description("platform_sys_grade")]
    public class Grade
    {
        /// <summary>
        /// 年级ID
        /// </summary>
        [DataMember,System.ComponentModel.Description("ID")]
        public string gradeId { get; set; }

        /// <summary>
        /// 年级年份
        /// </summary>
        [DataMember,System.ComponentModel.Description("YEAR")]
        public string gradeYear { get; set; }

        /// <summary>
        /// 年级名称
        /// </summary>
        [DataMember,System.ComponentModel.Description("NAME")]
        public string gradeName { get; set; }
    }

    /// <summary>
    /// 楼信息表
    /// </summary>
    [DataContract, System.ComponentModel.Description("platform_sys_building")]
    public class Build
    {
        /// <summary>
        /// 楼ID
        /// </summary>
        [DataMember,System.ComponentModel.Description("ID")]
        public string buildId { get; set; }

        /// <summary>
        /// 楼名
        /// </summary>
        [DataMember,System.ComponentModel.Description("NAME")]
        public string buildName { get; set; }

        /// <summary>
        /// 组织编号
        /// </summary>
        [DataMember,System.ComponentModel.Description("PLATFORM_SYS_ORG_ORG_NO")]
        public string orgNo { get; set; }
    }

    /// <summary>
    /// 专业表
    /// </summary>
    [DataContract, System.ComponentModel.Description("platform_sys_specialty")]
    public class JsonSpecialty
    {
        /// <summary>
        /// 专业ID
        /// </summary>
        [DataMember,System.ComponentModel.Description("ID")]
        public string specialtyId { get; set; }

        /// <summary>
        /// 专业名称
        /// </summary>
        [DataMember,System.ComponentModel.Description("NAME")]
        public string specialtyName { get; set; }

        /// <summary>
        /// 是否为有效数据 0有效 1无效
        /// </summary>
        [DataMember,System.ComponentModel.Description("IS_DEL")]
        public int isDel { get; set; }
    }

    /// <summary>
    /// 课程表
    /// </summary>
    [DataContract, System.ComponentModel.Description("kc_course")]
    public class Course
    {
        /// <summary>
        /// Backing field for isDel. IS_DEL is kept in step with it only when isDel is assigned.
        /// </summary>
        private bool _isDel;

        /// <summary>
        /// 课程ID
        /// </summary>
        [DataMember,System.ComponentModel.Description("ID")]
        public string courseId { get; set; }

        /// <summary>
        /// 课程编号
        /// </summary>
        [DataMember,System.ComponentModel.Description("COURSE_NO")]
        public string courseNo { get; set; }

        /// <summary>
        /// 课程名称
        /// </summary>
        [DataMember,System.ComponentModel.Description("COURSE_NAME")]
        public string courseName { get; set; }

        /// <summary>
        /// 课时单位
        /// </summary>
        [DataMember,System.ComponentModel.Description("HOUR_UNIT")]
        public string hourUnit { get; set; }

        /// <summary>
        /// 不用管此属性做前端分隔
        /// </summary>
        [DataMember]
        public bool isDel
        {
            get { return _isDel; }
            // Assigning isDel also writes IS_DEL, with true giving 1 and false giving 0;
            // deserialization sets the property through this setter too. Assigning IS_DEL directly
            // leaves isDel unchanged, so the two can disagree.
            set
            {
                _isDel = value;
                IS_DEL = value ? 1 : 0;
            }
        }
        /// <summary>
        /// 是否为有效数据 0有效 1无效
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember]
        [System.ComponentModel.Description("IS_DEL")]
        public int IS_DEL { get; set; }

        /// <summary>
        /// IS_DEL 的文本
        /// </summary>
        public string isDelStr { get { return IS_DEL.ToString(); } }

        /// <summary>
        /// 教学总周数
        /// </summary>
        [DataMember,System.ComponentModel.Description("TERM_NUMBER")]
        public int termNumber { get; set; }
    }

    /// <summary>
    /// 教行政班
    /// </summary>
    [DataContract, System.ComponentModel.Description("course_plan_teaching_admin_class")]
    public class TeachAdminClass
    {
        /// <summary>
        /// 教行政班ID
        /// </summary>
        [DataMember,System.ComponentModel.Description("ID")]
        public string adminClassId { get; set; }

        /// <summary>
        /// 教行政班名称
        /// </summary>
        [DataMember,System.ComponentModel.Description("NAME")]
        public string name { get; set; }

        /// <summary>
        /// 组织编号
        /// </summary>
        [DataMember,System.ComponentModel.Description("PLATFORM_SYS_ORG_NO")]
        public string orgNo { get; set; }
        
        /// <summary>
        /// 年级ID
        /// </summary>
        [DataMember,System.ComponentModel.Description("PLATFORM_SYS_GRADE_ID")]
        public string gradeId { get; set; }
        
        /// <summary>
        /// 专业ID
        /// </summary>
        [DataMember,System.ComponentModel.Description("PLATFORM_SYS_SPECIALTY_ID")]
        public string specialtyId { get; set; }
        /// <summary>
        /// 招生类别ID
        /// </summary>
        [DataMember,System.ComponentModel.Description("ENROLL_TYPE_ID")]
        public string enrollTypeId { get; set; }


        /// <summary>
        /// 是否为有效数据 0有效 1无效
        /// </summary>
        [DataMember,System.ComponentModel.Description("IS_DEL")]
        public string isDel { get; set; }
    }

    /// <summary>
    /// 教室
    /// </summary>
    [DataContract, System.ComponentModel.Description("PLATFORM_SYS_CLASS_ROOM")]
    public class Classroom
    {
        /// <summary>
        /// 教室ID
        /// </summary>
        [DataMember,System.ComponentModel.Description("ID")]
        public string roomId { get; set; }

        /// <summary>
        /// 教室名称
        /// </summary>
        [DataMember,System.ComponentModel.Description("NAME")]
        public string roomName { get; set; }

        /// <summary>
        /// 教室容量
        /// </summary>
        [DataMember]
        public string capacity { get; set; }


        /// <summary>
        /// Computed from capacity and excluded from the data contract. Null or empty text gives 0.
        /// Otherwise int.Parse runs, so "45" gives 45, while text such as "abc" or "4.5" throws
        /// FormatException and a number beyond the int range throws OverflowException, in each case
        /// on every read.
        /// </summary>
        [System.ComponentModel.Description("CAPACITY")]
        public int NumCapacity
        {
            get { 
                if(string.IsNullOrEmpty(capacity)){
                    return 0;
                }
                return int.Parse(capacity); 
            }
        }

        /// <summary>
        /// 楼ID
        /// </summary>
        [DataMember,System.ComponentModel.Description("PLATFORM_SYS_BUILDING_ID")]
        public string buildId { get; set; }

        /// <summary>
        /// 教室类型字典Id
        /// </summary>
        [DataMember]
        public string type { get; set; }
        /// <summary>
        /// Returns type unchanged under the TYPE description. Like NumCapacity, it is not part of
        /// the data contract.
        /// </summary>
        [System.ComponentModel.Description("TYPE")]
        public string NumType { get { return type; } }

        /// <summary>
        /// 是否为有效数据 0有效 1无效（0:未同步 1:已同步）
        /// </summary>
        [DataMember, System.ComponentModel.Description("IS_DEL")]
        public int isDel { get; set; }
    }


    /// <summary>
    /// Dictionary entry. Only the four DataMember fields come from the reply. STATUS always returns
    /// 0 (normal) and IS_DEL always false, whatever the reply holds.
    /// </summary>
    [DataContract, System.ComponentModel.Description("PLATFORM_COMMON_DICTIONARY")]
    public class DictionaryVO
    {
        /// <summary>
        /// Each read returns a fresh GUID string, so the value differs on every access, and it is
        /// not part of the data contract.
        /// </summary>
        [System.ComponentModel.Description("ID")]
        public string id
        {
            get { return Guid.NewGuid().ToString(); }
        }
        /// <summary>
        /// 字典名称
        /// </summary>
        [DataMember,System.ComponentModel.Description("DICT_NAME")]
        public string dictName { get; set; }

        /// <summary>
        /// 字典代码
        /// </summary>
        [DataMember,System.ComponentModel.Description("DICT_CODE")]
        public string dictCode { get; set; }

        /// <summary>
        /// 字典分类代码
        /// </summary>
        [DataMember,System.ComponentModel.Description("DICT_TYPE_KEY")]
        public string dictTypeKey { get; set; }

        /// <summary>
        /// 字典分类名称
        /// </summary>
        [DataMember,System.ComponentModel.Description("DICT_TYPE_NAME")]
        public string dictTypeName { get; set; }

        /// <summary>
        /// 字典状态 0正常1关闭
        /// </summary>
        [System.ComponentModel.Description("STATUS")]
        public int STATUS { get { return 0; } }

        /// <summary>
        /// 是否有效
        /// </summary>
        [System.ComponentModel.Description("IS_DEL")]
        public bool IS_DEL { get { return false; } }
    }
}
