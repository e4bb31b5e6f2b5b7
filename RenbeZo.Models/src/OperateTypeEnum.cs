/*
 * Add, Edit and Delete are 0, 1 and 2, and ADD, MODIFY and DELETE are aliases of them.
 */
namespace RenbeZo.Models
{
    /// <summary>
    /// 操作类型。
    /// 表示根据当前操作类型封装不同的SQL。供给服务器端处理
    /// </summary>
    public enum OperateTypeEnum
    {
        Add = 0,
        Edit,
        Delete,
        ADD = Add,
        DELETE = Delete,
        MODIFY = Edit
    }
}
