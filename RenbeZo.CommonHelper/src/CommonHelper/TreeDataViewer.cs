/*
 * Builds a fixed in-memory DataTable of sample rows, each pairing an admin node with a building,
 * where the admin nodes form a two-level tree through the parent id column. Each call returns a
 * new table with the same seven rows.
 */
using System.Data;
namespace CommonHelper
{
    public class TreeDataViewer
    {
        /// <summary>
        /// Every column definition and row assignment uses these constants as keys, since indexing
        /// a row by a column name the table lacks throws.
        /// </summary>
        const string AdminId = "AdminId";
        const string AdminParentId = "AdminParentId";
        const string AdminName = "AdminName";
        const string BuildId = "BuildId";
        const string BuildName = "BuildName";
        public static DataTable CreateDummyDt()
        {
            // AdminParentId is typed int but root rows store DBNull in it, which the table accepts
            // because new columns allow nulls by default.
            DataTable dt = new DataTable();
            dt.Columns.Add(AdminId, typeof(int));
            dt.Columns.Add(AdminParentId, typeof(int));
            dt.Columns.Add(AdminName, typeof(string));
            dt.Columns.Add(BuildId, typeof(int));
            dt.Columns.Add(BuildName, typeof(string));

            // AdminId 1 appears in two rows, once per building, so AdminId is not unique here.
            // Children 11 and 12 name parent 1, and children 21 and 22 name parent 2.
            DataRow dr01 = dt.NewRow();
            dr01[AdminId] = 1;
            dr01[AdminParentId] = System.DBNull.Value;
            dr01[AdminName] = "多媒体教室";
            dr01[BuildId] = 2;
            dr01[BuildName] = "教学楼2";
            dt.Rows.Add(dr01);
            DataRow dr02 = dt.NewRow();
            dr02[AdminId] = 1;
            dr02[AdminParentId] = System.DBNull.Value;
            dr02[AdminName] = "多媒体教室";
            dr02[BuildId] = 1;
            dr02[BuildName] = "教学楼1";
            dt.Rows.Add(dr02);
            DataRow dr03 = dt.NewRow();
            dr03[AdminId] = 11;
            dr03[AdminParentId] = 1;
            dr03[AdminName] = "A101";
            dr03[BuildId] = 1;
            dr03[BuildName] = "教学楼1";
            dt.Rows.Add(dr03);
            DataRow dr04 = dt.NewRow();
            dr04[AdminId] = 12;
            dr04[AdminParentId] = 1;
            dr04[AdminName] = "A201";
            dr04[BuildId] = 2;
            dr04[BuildName] = "教学楼2";
            dt.Rows.Add(dr04);

            DataRow dr05 = dt.NewRow();
            dr05[AdminId] = 2;
            dr05[AdminParentId] = System.DBNull.Value;
            dr05[AdminName] = "多功能教室";
            dr05[BuildId] = 3;
            dr05[BuildName] = "教学楼3";
            dt.Rows.Add(dr05);

            DataRow dr06 = dt.NewRow();
            dr06[AdminId] = 21;
            dr06[AdminParentId] = 2;
            dr06[AdminName] = "A301";
            dr06[BuildId] = 3;
            dr06[BuildName] = "教学楼3";
            dt.Rows.Add(dr06);

            DataRow dr07 = dt.NewRow();
            dr07[AdminId] = 22;
            dr07[AdminParentId] = 2;
            dr07[AdminName] = "A302";
            dr07[BuildId] = 3;
            dr07[BuildName] = "教学楼3";
            dt.Rows.Add(dr07);
            return dt;
        }
    }
}
