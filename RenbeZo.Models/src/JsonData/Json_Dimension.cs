/*
 * Maps dimension IDs to their fixed display labels and back, as two static lookups over the same
 * two pairs.
 */
namespace RenbeZo.Models.JsonData
{
    public class Json_Dimension
    {
        /// <summary>
        /// Returns "" for any ID other than "1" or "2", including null; for example, "2" gives
        /// 教学线纬度.
        /// </summary>
        public static string GetDimensionDescription(string dimenisonId)
        {
            string dimenisonDescription = "";
            if (dimenisonId == "1")
                dimenisonDescription = "行政线纬度";
            else if (dimenisonId == "2")
                dimenisonDescription = "教学线纬度";
            return dimenisonDescription;
        }
        /// <summary>
        /// The inverse of GetDimensionDescription: an unknown or null name falls to default and
        /// returns "".
        /// </summary>
        public static string GetDimensionId(string name)
        {
            string dimenisonId = "";
            switch (name)
            {
                case "行政线纬度":
                    dimenisonId = "1";
                    break;
                case "教学线纬度":
                    dimenisonId = "2";
                    break;
                default:
                    break;
            }
            return dimenisonId;
        }
    }
}
