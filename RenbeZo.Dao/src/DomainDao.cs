/*
 * Persists one text blob to Config\DomainTeachClass.txt under the application base directory:
 * SaveAs overwrites it and Get reads it back whole.
 */
using System;
using System.IO;

namespace RenbeZo.Dao
{
    public static class DomainDao
    {
        private static string FILEPATH = AppDomain.CurrentDomain.BaseDirectory + @"Config\DomainTeachClass.txt";

        public static void SaveAs(string str)
        {
            // FileMode.Create truncates any existing file; the Config folder must already exist or
            // FileStream throws DirectoryNotFoundException.
            using (FileStream fs = new FileStream(FILEPATH, System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.Write(str);
                }
            }
        }

        public static string Get()
        {
            string result = string.Empty;
            // FileMode.Open throws FileNotFoundException if SaveAs has never written the file.
            using (FileStream fs = new FileStream(FILEPATH, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                using (StreamReader sr = new StreamReader(fs))
                {
                    result = sr.ReadToEnd();
                }
            }
            return result;
        }
    }
}
