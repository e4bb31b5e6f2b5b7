namespace RenbeZo.Models.Enums
{
	/// <summary>
	/// Lock kinds numbered from 1, so the default 0 matches no named value.
	/// </summary>
	public enum LockTypeEnum
	{
		NotLock = 1,
		WindowsLock = 2,
		SystemLock = 3
	}
}
