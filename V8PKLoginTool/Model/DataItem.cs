/*
 * Immutable item holding one title, set only by its constructor.
 */
namespace V8PKLoginTool.Model
{
    public class DataItem
    {
        public DataItem(string title)
        {
            Title = title;
        }

        public string Title { get; private set; }
    }
}
