/*
 * Plain id-and-name pair for a building, with no behavior.
 */
namespace RenbeZo.Models
{
    public class BuildingInfo
    {
        public string Id { set; get; }

        public string Name { set; get; }
    }

}
