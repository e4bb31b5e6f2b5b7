/*
 * Holds one organisation record with auto-implemented properties and, unlike the neighbouring
 * models, no Serializable attribute; its IS_DEL is an int that defaults to 0.
 */
namespace RenbeZo.Dao.DBModels
{
    public class PlatformSysOrg
    {
        public string ID { get; set; }

        public string ORG_NO { get; set; }

        public string CODE { get; set; }

        public string PLATFORM_SYS_DIMENSION_ID { get; set; }

        public string NAME { get; set; }

        public string PARENT_NO { get; set; }

        public string PLATFORM_SYS_ORG_TYPE_ID { get; set; }

        public string DESCRIPTION { get; set; }

        public string SEQUENCE { get; set; }

        public string EDIT_TIME { get; set; }

        public int IS_DEL { get; set; }
    }
}
