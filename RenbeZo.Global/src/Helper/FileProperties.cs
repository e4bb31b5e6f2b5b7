using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RenbeZo.Global.Helper
{
    /// <summary>
    /// The key=value lines of a properties file as a table; Save writes them back in the file's
    /// order, keeping its other lines, with added keys at the end.
    /// </summary>
    public class FileProperties : Hashtable
    {
        private readonly string[] lines;

        public FileProperties(string fileName)
        {
            lines = File.ReadAllLines(fileName);
            foreach (string line in lines)
            {
                string key = KeyOf(line);
                if (key != null)
                {
                    base[key] = line.Substring(line.IndexOf('=') + 1).Trim();
                }
            }
        }

        public void Save(string fileName)
        {
            List<string> added = Keys.Cast<string>().Except(lines.Select(KeyOf)).ToList();
            File.WriteAllLines(fileName, lines.Select(l => KeyOf(l) == null ? l : KeyOf(l) + "=" + this[KeyOf(l)])
                .Concat(added.Select(k => k + "=" + this[k])));
        }

        private static string KeyOf(string line)
        {
            int i = line.IndexOf('=');
            return i <= 0 || line.TrimStart().StartsWith("#") ? null : line.Substring(0, i).Trim();
        }
    }
}
