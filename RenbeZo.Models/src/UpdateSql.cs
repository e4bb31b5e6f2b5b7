/*
 * Plain record that pairs an object type, an operation type and two names with a SQL text.
 */
namespace RenbeZo.Models
{
    public class UpdateSql
    {
        public ObjectTypeEnum ObjectType { set; get; }

        public OperateTypeEnum OperateType { set; get; }

        public string ObjectName { set; get; }

        public string TableName { set; get; }

        public string Sql { set; get; }
    }
}
