/*
 * Lock kinds stored as integers; several names share 2 or 3, so they compare equal.
 */
namespace RenbeZo.Models.Enums
{
	public enum LockTypeEnum
	{
		NotLock = 1,
		WindowsLock = 2,
		SystemLock = 3,
		SectionLocked = 2,
		JiaoFang = 2,
		LOCK_USER = 2,
		Local = 2,
		Manual = 2,
		PersonalLock = 2,
		Sys = 3,
		SystemLockAndPersonalLock = 4
	}
}
