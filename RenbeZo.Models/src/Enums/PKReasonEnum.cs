/*
 * Values 0 to 4 are consecutive; Lock_OCCUPY is 7, and 5 and 6 have no name.
 */
namespace RenbeZo.Models.Enums
{
    public enum PKReasonEnum
    {
        Available = 0,

        Unavailable = 1,

        Discharge = 2,

        Occupy = 3,

        Lock = 4,

        /// <summary>
        /// 锁定后，且存在占用的状态
        /// </summary>
        Lock_OCCUPY = 7
    }
}
