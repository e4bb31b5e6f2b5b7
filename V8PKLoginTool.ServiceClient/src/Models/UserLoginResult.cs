/*
 * Returned by the login service methods to report the outcome and the user.
 */
namespace V8PKLoginTool.Models
{
    public class UserLoginResult
    {
        public bool Result { get; set; }//验证结果
        public string Reason { get; set; }//原因
        public SysUserInfo User { get; set; }//用户登录信息
    }
}
