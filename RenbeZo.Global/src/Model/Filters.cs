/*
 * Holds a shared flag that ThreadObject raises when a batch SQL job fails.
 */
using GalaSoft.MvvmLight;

namespace RenbeZo.Global.Model
{
	public static class Filters
	{
        public static bool InsertSQL = false;
	}
}
