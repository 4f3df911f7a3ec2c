using System.Linq;

namespace Pelsara.Galaga.Extensions
{
    /// <summary>
    /// Helpers for strings read from the balance spreadsheets.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Removes every whitespace character, so "0.5, 1.5 " becomes "0.5,1.5".
        /// </summary>
        public static string Clean(this string value)
        {
            return new string(value.Where(c => !char.IsWhiteSpace(c)).ToArray());
        }

        /// <summary>
        /// Splits a spreadsheet list cell on commas and line breaks into cleaned entries, leaving
        /// out empty ones: "A, B,\nC" gives ["A", "B", "C"]; an empty cell gives none.
        /// </summary>
        public static string[] ConvertGoogleSheetStringToArray(this string value)
        {
            return (value ?? string.Empty).Split(',', '\n', '\r')
                .Select(entry => entry.Clean())
                .Where(entry => entry.Length > 0)
                .ToArray();
        }
    }
}
