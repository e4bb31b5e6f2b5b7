/*
 * Declares one lookup that returns the scheduling condition items for a term id.
 */
using System.Collections.Generic;
using RenbeZo.Models.PkCondition;

namespace RenbeZo.IServices
{
    /// <summary>
    /// 排课条件
    /// </summary>
    public interface IPkConditionService
    {
        IEnumerable<PkConditionItem> GetPkCondition(string termId);
    }
}
