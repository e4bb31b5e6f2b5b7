using System;
using System.IO;
using RenbeZo.Global;

namespace RenbeZo.Tests
{
    /// <summary>
    /// One fresh local database per test run, made from the shipped schema on first open, and its
    /// queued writer. The test
    /// host's base directory has no trailing separator, so the program's path is passed explicitly.
    /// </summary>
    public static class TestDatabase
    {
        private static readonly object Gate = new object();
        private static bool opened;

        public static SQLiteDBHelper Open()
        {
            lock (Gate)
            {
                if (!opened)
                {
                    string db = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SQLiteDB", "YNEdut8.db");
                    File.Delete(db);
                    SQLiteDBHelper.GetInstance(db);
                    // The program starts the local writer once a term is loaded (SelectTermViewModel).
                    GlobalModule.StartupLocal();
                    opened = true;
                }
                return SQLiteDBHelper.Instance;
            }
        }
    }
}
