/*
 * Field is an alias of Column, value 1, and the three Chinese-named members take 2 to 4.
 */
namespace RenbeZo.Models
{
    /// <summary>
    /// 语句操作的对象类型。表示当前的数据表的操作或对某列的操作。
    /// </summary>
    public enum ObjectTypeEnum
    {
        Table = 0,
        Column,
        课程 = 2,
        老师 = 3,
        教室 = 4,
        Field = Column
    }
}
