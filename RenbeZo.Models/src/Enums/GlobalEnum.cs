namespace RenbeZo.Models.Enums
{
    /// <summary>
    /// 编写的SQL语句作用类型
    /// 该枚举标记客户端提交数据到服务端时，服务端对提交的数据的处理。
    /// </summary>
    public enum GlobalEnum
    {
        /// <summary>
        /// 使用SQL字符串的插入方式
        /// </summary>
        InsertBySQL = 1,

        /// <summary>
        /// 使用批处理，参数的插入方式。
        /// </summary>
        InsertByList = 2,//Use Entity List

        /// <summary>
        /// 更新选课
        /// </summary>
        UpdateCourse = 3,

        /// <summary>
        /// 删除选课
        /// </summary>
        DeleteCourse = 4,

        /// <summary>
        /// 可执行的字符串数组
        /// </summary>
        ExecuteArraySQL = 5,
        ExcuteSQL = InsertBySQL,
        INSERT = InsertByList,
        DELETE = DeleteCourse,
        BatchDMLStringSQL = ExecuteArraySQL,
        BatchExcuteSql = InsertBySQL,
        InsertCoures = InsertByList,
        DeleteArrayCourse = ExecuteArraySQL
    }
}
