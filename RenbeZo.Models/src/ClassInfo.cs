/*
 * Plain class record holding an id, a name and an integer IsDel flag.
 */
namespace RenbeZo.Models
{
    public class ClassInfo
    {
        public string Id { set; get; }

        public string Name { set; get; }

        public int IsDel { set; get; }
    }
}
