/*
 * Attribute that carries a table name and a field name for whatever it decorates.
 */
namespace RenbeZo.Models
{
    public class MyTable : global::System.Attribute
    {
        public string MyTableName { set; get; }

        public string MyFieldName { set; get; }
    }
}
