using System;

namespace RenbeZo.Models.DBModels
{
    /// <summary>
    /// PK约束-禁排Slots
    /// </summary>
    [Serializable]
    public class PkScheduleLimitBanSlotsMiddle : PkScheduleLimitBan
    {
        /// <summary>
        /// PkSCHEDULE_LIMIT_BAN_ID
        /// </summary>
        public string BanId { get; set; }
    }
}
