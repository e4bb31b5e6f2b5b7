/*
 * Checks DataHelper.GroupRows: rows b, a, b in column A become groups in sort order, the one a row
 * then the two b rows, and grouping by a column the table lacks gives null.
 */
using System.Data;
using CommonHelper;
using Xunit;

namespace RenbeZo.Tests
{
    public class DataHelperTests
    {
        [Fact]
        public void RowsAreGroupedByEqualValuesInSortOrder()
        {
            var table = new DataTable();
            table.Columns.Add("A");
            foreach (var value in new[] { "b", "a", "b" })
            {
                table.Rows.Add(value);
            }
            var groups = DataHelper.GroupRows(table, new[] { "A" });
            Assert.Single(groups[0]);
            Assert.Equal("a", groups[0][0]["A"]);
            Assert.Equal(2, groups[1].Count);
            Assert.Null(DataHelper.GroupRows(table, new[] { "Missing" }));
        }
    }
}
