/*
 * Login outcome: success flag, reason text and the signed-in user's record.
 */
namespace RenbeZo.Models
{
    public class UserLoginResult
    {
        public bool Result { get; set; }//验证结果
        public string Reason { get; set; }//原因
        public SysUserInfo User { get; set; }//用户登录信息
    }
}
