/*
 * Pairs a key with a value, both typed object, so callers must cast.
 */
namespace RenbeZo.Models
{
    public class KeyValues
    {
        public object KeyId { get; set; }
        public object Values { get; set; }
    }
}
