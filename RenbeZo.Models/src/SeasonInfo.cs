/*
 * Holds a season's key, its season type, and its start and end dates.
 */
using System;


namespace RenbeZo.Models
{

    using Enums;

    public class SeasonInfo
    {
        public string KeyId { get; set; }

        public SeasonTypeEnum SeasonType { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }
    }
}
