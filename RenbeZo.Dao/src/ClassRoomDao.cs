/*
 * Builds the classroom list in one query, adding the building, owning org and room type names, and
 * maps it onto ClassRoomInfo by alias.
 */
using System.Collections.Generic;
using System.Linq;
using RenbeZo.Models;

namespace RenbeZo.Dao
{
    public static class ClassRoomDao
    {
        public static List<ClassRoomInfo> SearchAll()
        {
            // The inner join drops rooms whose building is missing. The left join keeps buildings
            // with no org, and IFNULL turns that org's name into ''. The subquery gives a null
            // type name when no CLASS_ROOM_TYPE dictionary entry matches.
            string sql = @"SELECT DISTINCT 
	                            r.ID AS KeyId,
                                r.IS_DEL AS IsDel,
	                            r.NAME AS Name,	
	                            r.PLATFORM_SYS_BUILDING_ID AS BuildingId,
                                b.NAME as BuildingName,   
                                r.TYPE AS RoomTypeId,	 
                               (select DICT_NAME from PLATFORM_COMMON_DICTIONARY where DICT_CODE = r.TYPE and DICT_TYPE_KEY='CLASS_ROOM_TYPE') as RoomTypeName,
	                            b.PLATFORM_SYS_ORG_ORG_NO as OrgNo,
                               IFNULL(org.NAME,'') as OrgName
                            FROM
	                            platform_sys_class_room r
                            JOIN platform_sys_building b ON r.PLATFORM_SYS_BUILDING_ID = b.ID
                               left join PLATFORM_SYS_ORG  org on org.ORG_NO=b.PLATFORM_SYS_ORG_ORG_NO";
            return Global.SQLiteDBHelper.Instance.SelectTableList<ClassRoomInfo>(sql);
        }
    }
}
