/*
 * Flat tree record linking a node by KeyId to its ParentId, with name and parameter.
 */
namespace RenbeZo.Models.System
{
    public class TreeItemEntity
    {
        public string KeyId { get; set; }

        public string ParentId { get; set; }

        public string Name { get; set; }

        public string Parameter { get; set; }
    }
}
