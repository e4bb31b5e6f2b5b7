/*
 * Five keys take the implicit values 0 to 4 in declaration order.
 */
namespace RenbeZo.Models.Enums
{
    public enum DictionaryKeyEnum
    {
        CLASS_ROOM_TYPE,
        CLASS_ROOM_PURPOSE,
        MAIN_JOB_GRADES,
        MANAGE_TYPE,
        AREA_STATUS
    }
}
