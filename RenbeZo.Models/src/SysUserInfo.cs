/*
 * Plain user record with id, number, name, gender, contact details, credential type and number,
 * user type, deletion flag, creation time and a token string; no property validates or notifies.
 */
using System;

namespace RenbeZo.Models
{
    public class SysUserInfo
    {
        public string M_ID { get; set; }
        public string M_Number { get; set; }
        public string M_Name { get; set; }
        public int M_Gender { get; set; }
        public string M_Mobile { get; set; }
        public string M_Email { get; set; }
        public string M_CredentialType { get; set; }
        public string M_CredentialNumber { get; set; }
        public int M_Type { get; set; }
        public int M_IsDel { get; set; }
        public DateTime M_CreateTime { get; set; }
        /// <summary>
        /// OA系统token
        /// </summary>
        public string M_Token { get; set; }
    }
}
