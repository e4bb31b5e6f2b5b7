/*
 * Plain set of string auto-properties plus one int, IS_DEL, none with an initializer, and unlike
 * the other entries here it has no Serializable attribute.
 */
using GalaSoft.MvvmLight;

namespace RenbeZo.Models.DBModels
{
    public class PlatformSysOrg
    {
        #region STATICS
        #endregion

        #region FIELDS
        #endregion

        #region CONSTRUCTIONS
        #endregion

        #region PROPERTIES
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

        /// <summary>
        /// IS_DEL starts at 0, not -1 as the other entries' ints do, so an unset value cannot be
        /// told from a stored 0.
        /// </summary>
        public int IS_DEL { get; set; }
        #endregion

        #region DELEGATES & EVENTS
        #endregion
    }
}
