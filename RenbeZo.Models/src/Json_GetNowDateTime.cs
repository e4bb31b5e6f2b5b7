/*
 * Data contract for a reply whose result text holds a server time. ServerTime re-parses that text
 * on each read through ConvertStringWithMillisecondsToDate.
 */
using System;
using System.Runtime.Serialization;
using CommonHelper;

namespace RenbeZo.Models
{
    [DataContract]
    public class Json_GetNowDateTime
    {
        [DataMember]
        public string message { set; get; }
        [DataMember]
        public string status { set; get; }
        [DataMember]
        public string result { set; get; }

        public DateTime ServerTime
        {
            get
            {
                return ConvertStringWithMillisecondsToDate(result);
            }
        }

        /// <summary>
        /// Splits on '-', space, ':' and ',' and reads the first seven parts as year, month, day,
        /// hour, minute, second and millisecond, ignoring any extra parts. A null input, fewer than
        /// seven parts, a non-number or an out-of-range value throws inside the try. In that case
        /// the input is logged and the local DateTime.Now is returned.
        /// </summary>
        public static DateTime ConvertStringWithMillisecondsToDate(string strDate)
        {
            try
            {
                string[] dateS = strDate.Split(new char[] { '-', ' ', ':', ',' });
                return new DateTime(int.Parse(dateS[0]), int.Parse(dateS[1]), int.Parse(dateS[2]), int.Parse(dateS[3]), int.Parse(dateS[4]), int.Parse(dateS[5]), int.Parse(dateS[6]));
            }
            catch (Exception)
            {
                Log.SaveAs(DateTime.Now.GetType(), "JSON_GetNowDate#日期转换失败#" + 63 + "# strDate=" + strDate, null);
            }

            return DateTime.Now;
        }
    }
}
