/*
 * Spells a whole number from 0 to 9999 in Chinese numerals, in plain or upper characters. It walks
 * the decimal digits from the left and appends a digit and a place unit for each non-zero digit.
 */
using System.Text;

namespace RenbeZo.Services
{
    /// <summary>
    /// 阿拉伯数字转中文数字，如 "12" 为 "十二"，大写时为 "拾贰"
    /// </summary>
    public class DigitToChnHelper
    {
        public static readonly DigitToChnHelper Default = new DigitToChnHelper();

        private const string Digits = "零一二三四五六七八九", UpperDigits = "零壹贰叁肆伍陆柒捌玖";
        private const string Units = "十百千", UpperUnits = "拾佰仟";

        /// <summary>
        /// 0 到 9999 的整数；不是这样的数时原样返回
        /// </summary>
        public string Convert(string digit, bool isUpper)
        {
            int value;
            // Unparsable, negative or above-9999 input comes back unchanged.
            if (!int.TryParse(digit, out value) || value < 0 || value > 9999)
            {
                return digit;
            }
            string digits = isUpper ? UpperDigits : Digits, units = isUpper ? UpperUnits : Units;
            if (value == 0)
            {
                return digits.Substring(0, 1);
            }
            string text = value.ToString();
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                // unit is the place index: in "305", 3 has unit 2 (百), 0 has 1, and 5 has 0.
                int d = text[i] - '0', unit = text.Length - i - 1;
                if (d == 0)
                {
                    // A zero adds a single 零 only before a later non-zero digit: "305" gives 三百零五,
                    // "1005" gives 一千零五, and "300" gives 三百.
                    if (text.Substring(i).TrimEnd('0').Length > 0 && sb[sb.Length - 1] != digits[0])
                    {
                        sb.Append(digits[0]);
                    }
                    continue;
                }
                // 十几读作“十几”，不读“一十几”
                if (!(d == 1 && unit == 1 && i == 0 && !isUpper))
                {
                    sb.Append(digits[d]);
                }
                if (unit > 0)
                {
                    sb.Append(units[unit - 1]);
                }
            }
            return sb.ToString();
        }
    }
}
