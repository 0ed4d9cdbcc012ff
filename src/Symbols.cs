using System;
using System.IO;

namespace CGE
{
    /// <summary>
    /// Symbol table indexed by position; symbols.txt is created with the default set when absent and
    /// its folder can be written; the default set is used either way.
    /// </summary>
    public class Symbols
    {
        private const string defaultString = "☆★○●◇◆□■△▲※◎＃＆〓";
        private static char[] chars;

        static Symbols()
        {
            string path = AppDomain.CurrentDomain.BaseDirectory + "symbols.txt";
            if (!File.Exists(path))
            {
                chars = defaultString.ToCharArray();
                try
                {
                    File.AppendAllText(path, defaultString);
                }
                catch (Exception e) when (e is UnauthorizedAccessException || e is IOException)
                {
                    // A folder that can't be written keeps the default set in memory alone.
                }
            }
            else
            {
                string content = File.ReadAllText(path);
                if (content != null)
                {
                    chars = content.ToCharArray();
                }
            }
        }

        /// <summary>
        /// The index is zero-based and not range-checked.
        /// </summary>
        public static char CharAt(int index)
        {
            return chars[index];
        }
    }
}
