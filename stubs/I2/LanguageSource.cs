// Stand-in for I2 Localization's I2.Loc.LanguageSource, eSpreadsheetUpdateMode and LocalizationReader: a table of terms read from a CSV.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace I2.Loc
{
    /// <summary>How Import_CSV treats the terms already in the source.</summary>
    public enum eSpreadsheetUpdateMode
    {
        /// <summary>Drops every language and term first.</summary>
        Replace
    }

    /// <summary>A set of languages and, per term, one translation per language.</summary>
    public class LanguageSource
    {
        private readonly List<string> languages = new List<string>();
        private readonly Dictionary<string, List<string>> terms = new Dictionary<string, List<string>>();

        /// <summary>The language names, in column order.</summary>
        public List<string> GetLanguages()
        {
            return new List<string>(languages);
        }

        /// <summary>The translation of a term in a language, or null when either is unknown or the cell is empty.</summary>
        public string GetTranslation(string term, string language)
        {
            List<string> row;
            int index = languages.IndexOf(language);
            if (term == null || index < 0 || !terms.TryGetValue(term, out row) || index >= row.Count || string.IsNullOrEmpty(row[index]))
            {
                return null;
            }
            return row[index];
        }

        /// <summary>
        /// Reads a CSV whose header is "Key, Type, Desc, language..." (a language may be written "Name [code]"),
        /// one row per term. The mode is Replace: the terms and languages read before are dropped..
        /// Returns an error text, or an empty string when it was read.
        /// </summary>
        public string Import_CSV(string category, string csv, eSpreadsheetUpdateMode updateMode, char separator)
        {
            List<List<string>> rows = ReadRows(csv ?? string.Empty, separator);
            if (rows.Count == 0 || rows[0].Count < 3 || !string.Equals(rows[0][0].Trim(), "Key", StringComparison.OrdinalIgnoreCase))
            {
                return "Bad Spreadsheet Format.\nFirst columns should be 'Key', 'Type' and 'Desc'";
            }

            languages.Clear();
            terms.Clear();

            List<string> header = rows[0];
            for (int column = 3; column < header.Count; column++)
            {
                // "English [en]" names the language English.
                string name = header[column].Trim();
                int open = name.LastIndexOf('[');
                languages.Add(open > 0 ? name.Substring(0, open).Trim() : name);
            }

            for (int i = 1; i < rows.Count; i++)
            {
                List<string> row = rows[i];
                if (row.Count == 0 || string.IsNullOrEmpty(row[0].Trim()))
                {
                    continue;
                }
                string key = string.IsNullOrEmpty(category) ? row[0].Trim() : category + "/" + row[0].Trim();
                terms[key] = row.Count > 3 ? row.GetRange(3, row.Count - 3) : new List<string>();
            }
            return string.Empty;
        }

        /// <summary>Splits CSV text into rows of cells; quoted cells may hold separators, line breaks and doubled quotes.</summary>
        private static List<List<string>> ReadRows(string csv, char separator)
        {
            List<List<string>> rows = new List<List<string>>();
            List<string> row = new List<string>();
            StringBuilder cell = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < csv.Length; i++)
            {
                char c = csv[i];
                if (quoted)
                {
                    if (c != '"')
                    {
                        cell.Append(c);
                    }
                    else if (i + 1 < csv.Length && csv[i + 1] == '"')
                    {
                        cell.Append('"');
                        i++;
                    }
                    else
                    {
                        quoted = false;
                    }
                }
                else if (c == '"')
                {
                    quoted = true;
                }
                else if (c == separator)
                {
                    row.Add(cell.ToString());
                    cell.Length = 0;
                }
                else if (c == '\n' || c == '\r')
                {
                    if (c == '\r' && i + 1 < csv.Length && csv[i + 1] == '\n')
                    {
                        i++;
                    }
                    row.Add(cell.ToString());
                    cell.Length = 0;
                    rows.Add(row);
                    row = new List<string>();
                }
                else
                {
                    cell.Append(c);
                }
            }
            if (cell.Length > 0 || row.Count > 0)
            {
                row.Add(cell.ToString());
                rows.Add(row);
            }
            return rows;
        }
    }

    /// <summary>Reads localization files.</summary>
    public static class LocalizationReader
    {
        /// <summary>The whole text of a CSV file (UTF-8).</summary>
        public static string ReadCSVfile(string path)
        {
            return File.ReadAllText(path, Encoding.UTF8);
        }
    }
}
