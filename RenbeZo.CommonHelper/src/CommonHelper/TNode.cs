using System.Collections.Generic;
using System.Data;
using System.Linq;
namespace CommonHelper
{
    /// <summary>
    /// A left-tree node built from a DataRow: Values holds the row's key field, NodeDisplayName its display field.
    /// </summary>
    public class TNode
    {
        public string NodeDisplayName { get; set; }
        public string Values { get; set; }
        public string KeyField { get; set; }
        public string RowDisplayField { get; set; }
        public TNode ParentNode { get; set; }
        public TNode[] SubNodes { get; set; }
        /// <summary>
        /// The source DataRow.
        /// </summary>
        public object CacheDataRow { get; set; }
        public object Tag { get; set; }
        public string TagOne { get; set; }

        /// <summary>
        /// One node per row, in row order.
        /// </summary>
        public static TNode[] GenTNodes(IEnumerable<DataRow> rows, string keyField, string displayField)
        {
            return rows.Select(r => new TNode
            {
                Values = r[keyField].ToString(),
                NodeDisplayName = r[displayField].ToString(),
                KeyField = keyField,
                RowDisplayField = displayField,
                CacheDataRow = r
            }).ToArray();
        }

        /// <summary>
        /// Nodes for the rows whose parentField equals the parent's display name.
        /// </summary>
        public static TNode[] GenTNodesByParent(IEnumerable<DataRow> rows, TNode parent, string parentField, string keyField, string displayField)
        {
            TNode[] nodes = GenTNodes(rows.Where(r => r[parentField].ToString() == parent.NodeDisplayName), keyField, displayField);
            foreach (TNode n in nodes)
            {
                n.ParentNode = parent;
            }
            return nodes;
        }

        /// <summary>
        /// Links the rows' nodes by parentKeyField = keyField and returns the roots (no parent found).
        /// A repeated parent key goes to the parent row that agrees on the other columns.
        /// </summary>
        public static TNode[] GenHierarchyNodes(IEnumerable<DataRow> rows, string parentKeyField, string keyField, string displayField)
        {
            TNode[] all = GenTNodes(rows, keyField, displayField);
            foreach (TNode n in all)
            {
                DataRow r = (DataRow)n.CacheDataRow;
                TNode[] ps = all.Where(p => p != n && p.Values == r[parentKeyField].ToString()).ToArray();
                n.ParentNode = ps.FirstOrDefault(p => r.Table.Columns.Cast<DataColumn>().All(c => c.ColumnName == keyField
                    || c.ColumnName == parentKeyField || c.ColumnName == displayField || Equals(r[c], ((DataRow)p.CacheDataRow)[c])))
                    ?? ps.FirstOrDefault();
            }
            foreach (TNode n in all)
            {
                n.SubNodes = all.Where(c => c.ParentNode == n).ToArray();
            }
            return all.Where(n => n.ParentNode == null).ToArray();
        }

        /// <summary>
        /// All nodes below node, at every depth, without node itself.
        /// </summary>
        public static TNode[] QueryAllDescendants(TNode node)
        {
            List<TNode> result = new List<TNode>();
            foreach (TNode c in node.SubNodes ?? new TNode[0])
            {
                result.Add(c);
                result.AddRange(QueryAllDescendants(c));
            }
            return result.ToArray();
        }

        /// <summary>
        /// Appends each node to the SubNodes of the first target with the same Values; unmatched nodes stay detached.
        /// </summary>
        public static void MergeNodesArray(TNode[] targets, TNode[] nodes)
        {
            foreach (TNode n in nodes)
            {
                TNode t = targets.FirstOrDefault(p => p.Values == n.Values);
                if (t == null) continue;
                n.ParentNode = t;
                t.SubNodes = (t.SubNodes ?? new TNode[0]).Concat(new[] { n }).ToArray();
            }
        }

        /// <summary>
        /// Re-keys the nodes: KeyField becomes keyField and Values that column of their row.
        /// </summary>
        public static void MyChangeNodeKeys(TNode[] nodes, string keyField)
        {
            foreach (TNode n in nodes)
            {
                n.KeyField = keyField;
                n.Values = ((DataRow)n.CacheDataRow)[keyField].ToString();
            }
        }
    }
}
