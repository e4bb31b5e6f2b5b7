/*
 * Holds one group row with total and chosen counts, both kept as strings. The three DataMember
 * properties travel through the data contract; termId has no attribute, so code has to fill it in.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace RenbeZo.Models
{
    /// <summary>
    /// 数据库 预排组
    /// </summary>
    [DataContract]
    [Description("pk_appoint_elective_group")]
    public class AppointGroup
    {
        [DataMember]
        [Description("ID")]
        public string appointGroupId { get; set; }

        [DataMember]
        [Description("CHOOSE_TOTAL_NUM")]
        public string totalNum { get; set; }

        [DataMember]
        [Description("CHOOSE_NUM")]
        public string num { get; set; }

        public string termId { get; set; }
    }
}
