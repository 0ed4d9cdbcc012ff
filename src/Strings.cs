/*
 * Maps text keys to strings loaded once from strings.txt beside the executable. The file has one
 * key=value line per entry, and both sides are trimmed. StringAt returns the mapped value, or the
 * key itself when the file or key is absent.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace CGE
{
    public class Strings
    {
        private static Dictionary<String, String> resources;

        static Strings()
        {
            string path = AppDomain.CurrentDomain.BaseDirectory + "strings.txt";
            if (File.Exists(path))
            {
                string[] text = File.ReadAllLines(path);
                resources = new Dictionary<string, string>(text.Length);
                foreach (string str in text)
                {
                    int index = str.IndexOf('=');
                    // Only the first '=' splits a line, so values may contain '='. Lines that lack
                    // '=' or start with it are skipped. A later duplicate key overwrites an
                    // earlier one.
                    if (index > 0)
                    {
                        string key = str.Substring(0, index).Trim();
                        string value = str.Substring(index + 1).Trim();
                        resources[key] = value;
                    }
                }
            }
        }

        public static string StringAt(string key)
        {
            if (resources != null && resources.ContainsKey(key))
            {
                return resources[key];
            }
            else
                return key;
        }
    }
}
