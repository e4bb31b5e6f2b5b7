using System;

namespace RenbeZo.Models
{
    /// <summary>
    /// 声明存储过程参数名称的特性类
    /// </summary>
    public class DbAttribute : Attribute
    {
        /// <summary>
        /// 获取或设置存储过程参数名称
        /// </summary>
        public string DbName { get; set; }
    }
}
