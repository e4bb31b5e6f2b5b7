/*
 * Extension methods that search and aggregate over TreeItem hierarchies by recursing through
 * Children, applying the caller's predicate only to leaf nodes (nodes with no children).
 * FilterExtend builds a pruned copy of the tree from Clone() results, keeping a parent only when
 * some leaf below it matches. SelectItemExtend flattens the matching leaves into one sequence of
 * the original instances, in depth-first order. CountExtend sums an integer that the predicate
 * returns for each leaf. Each public method throws when the predicate is null, and a null or empty
 * input yields an empty result or zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Linq.Expressions;
using RenbeZo.Dao;
using System.Collections.ObjectModel;
using RenbeZo.Models.System;

namespace RenbeZo.ViewModels.Helper
{
    /// <summary>
    /// 针对<see cref="TreeItem"/>的扩展方法
    /// </summary>
    public static class TreeItemExtend
    {
        /// <summary>
        /// 返回<see cref="TreeItem"/>集合所有满足条件的项
        /// </summary>
        /// <param name="sourse"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public static IEnumerable<TreeItem> FilterExtend(this IEnumerable<TreeItem> sourse, Func<TreeItem, bool> predicate)
        {
            // The check runs before GetFilterItem, so a null predicate fails at the call rather
            // than partway through the recursion; what is thrown is a plain Exception.
            if (predicate == null)
            {
                throw new Exception("predicate is null");
            }
            return GetFilterItem(sourse, predicate);
        }




        /// <summary>
        /// 递归获取所有满足条件的项
        /// </summary>
        /// <param name="source"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        private static IEnumerable<TreeItem> GetFilterItem(IEnumerable<TreeItem> source, Func<TreeItem, bool> predicate)
        {
            // Null or empty input yields a new empty list rather than null, so callers can
            // enumerate the result directly.
            if (source == null || !source.Any())
            {
                return new List<TreeItem>();
            }
            List<TreeItem> selectsource = new List<TreeItem>();
            foreach (var item in source)
            {
                // A node with children is never tested itself; only leaves reach the predicate, so
                // a parent is kept solely because some leaf beneath it matched.
                if (item.Children != null && item.Children.Count > 0)
                {
                    var sub = GetFilterItem(item.Children, predicate);
                    //子项中有满足条件的项,添加当前节点,设置子项集合
                    if (sub.Any())
                    {
                        // The kept parent is cloned and given a new Children collection holding
                        // only matching branches, so assigning it does not replace the Children of
                        // the source node. Example: R with leaves A and B, where only B matches,
                        // gives a copy of R whose Children hold a copy of B.
                        TreeItem treeItem = item.Clone();
                        treeItem.Children = new ObservableCollection<TreeItem>();
                        foreach (var subitem in sub)
                        {
                            // The entries in sub already come from Clone() in the recursive call,
                            // and each one is cloned again before it is added.
                            treeItem.Children.Add(subitem.Clone());
                        }
                        selectsource.Add(treeItem);
                    }
                }
                else if (predicate(item))
                {
                    //无子项的节点且满足条件,添加至结果
                    selectsource.Add(item.Clone());
                }
            }
            return selectsource;
        }



        #region SelectItemExtend
        /// <summary>
        /// 返回<see cref="TreeItem"/>集合所有满足条件的项
        /// </summary>
        /// <param name="source"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public static IEnumerable<TreeItem> SelectItemExtend(this IEnumerable<TreeItem> source, Func<TreeItem, bool> predicate)
        {
            List<TreeItem> selectsource = new List<TreeItem>();
            if (predicate == null)
            {
                throw new Exception("predicate is null");
            }

            //空判定 且source项
            if (source != null && source.Any())
            {
                foreach (var item in source)
                {
                    //匹配当前项
                    bool isLeaf = item == null || item.Children == null || !item.Children.Any();
                    // A null entry counts as a leaf and is passed to the predicate. A matching
                    // leaf is added as the original instance, not a clone, so changes made through
                    // the result reach the source tree.
                    if (isLeaf && predicate(item))
                    {
                        selectsource.Add(item);
                    }
                    //匹配所有子项
                    var subitem = isLeaf ? Enumerable.Empty<TreeItem>() : SelectItemExtend(item, predicate);
                    //有匹配项合并至结果中
                    if (subitem.Any())
                    {
                        // Non-leaf nodes are never added themselves. Their matching leaves come
                        // from the TreeItem overload and are appended after earlier entries, e.g.
                        // [R{A,B}, C] with every leaf matching gives [A, B, C].
                        selectsource.AddRange(subitem);
                    }
                }
            }
            return selectsource;
        }
        /// <summary>
        /// 返回<see cref="TreeItem"/>项下所有满足条件的子项(包含自身)
        /// </summary>
        /// <param name="item"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public static IEnumerable<TreeItem> SelectItemExtend(this TreeItem item, Func<TreeItem, bool> predicate)
        {
            // The check sits outside the iterator, so a null predicate throws when this method is
            // called rather than when the result is first enumerated.
            if (predicate == null)
            {
                throw new Exception("predicate is null");
            }
            return GetSelectItem(item, predicate);
        }
        /// <summary>
        ///  递归返回<see cref="TreeItem"/>项下所有满足条件的子项(包含自身)
        /// </summary>
        /// <param name="item"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        private static IEnumerable<TreeItem> GetSelectItem(TreeItem item, Func<TreeItem, bool> predicate)
        {
            // Because this is an iterator, nothing runs and the predicate is not called until the
            // result is enumerated, and each new enumeration walks the subtree again.
            if (item == null)
            {
                yield break;
            }
            // Only leaves are yielded. An inner node, including the starting item when it has
            // children, contributes just the matching leaves below it.
            if (item.Children != null && item.Children.Any())
            {
                foreach (var sub in item.Children)
                {
                    var treeItem = GetSelectItem(sub, predicate);
                    if (treeItem.Any())
                    {
                        foreach (var ent in treeItem)
                        {
                            yield return ent;
                        }
                    }
                }
            }
            else
            {
                if (predicate(item))
                {
                    yield return item;
                }
            }
        }
        #endregion


        #region CountExtend
        /// <summary>
        /// 返回满足条件的项的总和
        /// </summary>
        /// <param name="source"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public static int CountExtend(this IEnumerable<TreeItem> source, Func<TreeItem, int> predicate)
        {
            if (predicate == null)
            {
                throw new Exception("predicate is null");
            }
            int count = 0;
            // Each top-level entry adds the total for its own subtree, and a null or empty source
            // gives 0.
            if (source != null && source.Any())
            {
                foreach (var item in source)
                {
                    count += CountExtend(item, predicate);
                }
            }
            return count;
        }
        /// <summary>
        ///  返回满足条件的项一及所有子项的总和
        /// </summary>
        /// <param name="item"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public static int CountExtend(this TreeItem item, Func<TreeItem, int> predicate)
        {
            if (predicate == null)
            {
                throw new Exception("predicate is null");
            }
            return GetCountExtend(item, predicate);
        }
        /// <summary>
        /// 递归返回满足条件的项一及所有子项的总和
        /// </summary>
        /// <param name="item"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        private static int GetCountExtend(TreeItem item, Func<TreeItem, int> predicate)
        {
            // A null node contributes 0 to the sum.
            if (item == null)
            {
                return 0;
            }
            // Inner nodes add nothing of their own, so the total is taken over leaves only.
            // Example: R with children A (a leaf) and B (with leaves C and D), and a predicate
            // returning 1, gives 1 + (1 + 1) = 3.
            if (item.Children != null && item.Children.Any())
            {
                int count = 0;
                foreach (var sub in item.Children)
                {
                    count += GetCountExtend(sub, predicate);
                }
                return count;
            }
            else
            {
                // The predicate's int is used as given, so it can weight a leaf, return 0 or 1 as
                // a plain count, or lower the total with a negative value.
                return predicate(item);
            }
        }
        #endregion
    }
}
