/*
 * Turns comma separated text into a table of rows, then builds one dictionary per language column
 * that maps each key in the first column to that row's cell. ReadRows walks the text one character
 * at a time, with GetCharType classifying each character and AddRow dropping blank lines. The
 * constructor reads the first row as the header. HasLanguage and GetString answer false or null
 * for unknown or null names.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Pelsara.Framework.Helpers.CommaSeperatedValues;

namespace Pelsara.Framework.Localization
{
    /// <summary>
    /// The strings of every language, read from comma separated values: a header row "key" and
    /// one column per language, then a row per key. A value holding a comma, a line break or a
    /// quote is encapsulated in quotes, with a quote inside written twice.
    /// </summary>
    public class LanguageData
    {
        #region Fields
        /// <summary>
        /// Language names match regardless of case, but the per-language dictionaries built in the
        /// constructor match keys exactly.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, string>> languages = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        #endregion

        public LanguageData(string commaSeperatedValues)
        {
            List<List<string>> rows = ReadRows(commaSeperatedValues ?? string.Empty);
            if (rows.Count == 0)
            {
                // Null or empty input leaves no languages, so every lookup misses.
                return;
            }

            List<string> header = rows[0];
            for (int column = 1; column < header.Count; column++)
            {
                var strings = new Dictionary<string, string>();
                // A repeated header name replaces the earlier column with the later one.
                languages[header[column].Trim()] = strings;
                for (int row = 1; row < rows.Count; row++)
                {
                    // Indexing field 0 is safe because every row ReadRows returns holds at least
                    // one field.
                    string key = rows[row][0].Trim();
                    // Rows with an empty key are skipped. A row shorter than the header leaves
                    // that key unset in the later languages, so GetString gives null there rather
                    // than an empty string. A repeated key takes its last row's value.
                    if (key.Length > 0 && column < rows[row].Count)
                    {
                        // Values keep their spaces, unlike keys and language names, which are
                        // trimmed.
                        strings[key] = rows[row][column];
                    }
                }
            }
        }

        #region Methods
        public bool HasLanguage(string language)
        {
            return language != null && languages.ContainsKey(language);
        }

        /// <summary>
        /// The text of a key in a language, or null when either is unknown.
        /// </summary>
        public string GetString(string language, string key)
        {
            Dictionary<string, string> strings;
            string value;
            return language != null && key != null && languages.TryGetValue(language, out strings) && strings.TryGetValue(key, out value) ? value : null;
        }

        private static CharType GetCharType(char character)
        {
            switch (character)
            {
                case ',':
                case '\n':
                case '\r':
                    return CharType.Seperator;
                case '"':
                    return CharType.Encapsulation;
                default:
                    return CharType.Normal;
            }
        }

        private static List<List<string>> ReadRows(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool encapsulated = false;
            // Starts at 1 when the text begins with a byte order mark, so the mark does not become
            // part of the "key" header.
            for (int i = text.Length > 0 && text[0] == '\uFEFF' ? 1 : 0; i < text.Length; i++)
            {
                char character = text[i];
                CharType type = GetCharType(character);
                // Inside quotes, commas and line breaks are ordinary characters of the value.
                if (encapsulated && type == CharType.Seperator)
                {
                    type = CharType.Normal;
                }

                switch (type)
                {
                    case CharType.Encapsulation:
                        // Inside quotes, a doubled quote is one quote character.
                        if (encapsulated && i + 1 < text.Length && text[i + 1] == '"')
                        {
                            field.Append('"');
                            i++;
                        }
                        else
                        {
                            // A quote outside quotes opens even mid-field: ab"c,d"e reads as one
                            // field abc,de.
                            encapsulated = !encapsulated;
                        }
                        break;
                    case CharType.Seperator:
                        row.Add(field.ToString());
                        field.Clear();
                        if (character != ',')
                        {
                            // Treats \r\n as one line break; a lone \r or \n also ends the row.
                            if (character == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                            {
                                i++;
                            }
                            AddRow(rows, row);
                            row = new List<string>();
                        }
                        break;
                    default:
                        field.Append(character);
                        break;
                }
            }

            // Flushes the final field and row, since the text need not end with a line break.
            row.Add(field.ToString());
            AddRow(rows, row);
            return rows;
        }

        /// <summary>
        /// Blank lines are skipped.
        /// </summary>
        private static void AddRow(List<List<string>> rows, List<string> row)
        {
            // A row of a single empty field is a blank line. A line holding only "," has two empty
            // fields and is kept.
            if (row.Count > 1 || row[0].Length > 0)
            {
                rows.Add(row);
            }
        }
        #endregion
    }
}
