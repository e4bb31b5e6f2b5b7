/*
 * Three states, None, Refresh and Complete, take the default values 0, 1 and 2.
 */
namespace RenbeZo.Models.Enums
{
    /// <summary>
    /// ComboBox的加载状态
    /// </summary>
    public enum ComboBoxSelectStatus
    {
        None,

        Refresh,

        Complete
    }
}
