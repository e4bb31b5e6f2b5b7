/*
 * Holds one teaching little group with its name and the ID of the parent group it belongs to.
 * termId is not a DataMember, so it is left out of the data contract.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace RenbeZo.Models
{
    /// <summary>
    /// 数据库 教学组
    /// </summary>
    [DataContract]
    [Description("pk_teach_little_group")]
    public class LittleGroup
    {
        [DataMember]
        [Description("ID")]
        public string littleGroupId { get; set; }

        [DataMember]
        [Description("GROUP_NAME")]
        public string groupName { get; set; }

        [DataMember]
        [Description("PK_TEACH_GROUP_ID")]
        public string groupId { get; set; }

        public string termId { get; set; }
    }
}
