/*
 * Plain key-and-name pair that describes a classroom type.
 */
namespace RenbeZo.Models
{
    public class ClassRoomTypeInfo
    {
        public string Key { set; get; }

        public string Name { set; get; }
    }

}
