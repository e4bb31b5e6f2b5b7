/*
 * Plain holder for a logged-in user's identity fields and numeric type, with no behaviour.
 */
namespace V8PKLoginTool.Models
{
    public class SysUserInfo
    {
        public string M_ID { get; set; }
        public string M_Number { get; set; }
        public string M_Name { get; set; }
        public int M_Type { get; set; }
        /// <summary>
        /// OA系统token
        /// </summary>
        public string M_Token { get; set; }
    }
}
