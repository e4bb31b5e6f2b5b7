/*
 * ExecuteNonQuery takes SQL plus DbParameter values and returns an int; ToDynamicListEntity takes
 * SQL alone and needs TEntity to have a parameterless constructor.
 */
using System.Collections.Generic;
using System.Data.Common;

namespace RenbeZo.Models
{
    public interface IDynamicExecDatabase
    {
        int ExecuteNonQuery(string sql, DbParameter[] parameters);

        List<TEntity> ToDynamicListEntity<TEntity>(string sql) where TEntity : new();
    }
}
