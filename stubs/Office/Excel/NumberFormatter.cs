// Stand-in for the spreadsheet host's object model (Microsoft.Office.Interop.Excel), which can't be had here:
// how a cell's value shows under its number format (Range.Text and the window), simply.
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel
{
    internal static class NumberFormatter
    {
        private static string Clean(string fmt)
        {
            // Only the first section is kept, so the negative, zero and text sections that Excel
            // applies are ignored, as are the colours and conditions in brackets.
            fmt = fmt.Split(';')[0];
            fmt = Regex.Replace(fmt, @"\[[^\]]*\]", "");   // [Red], [$-409] ...
            return fmt.Replace("\\", "").Replace("_(", "").Replace("_)", "").Replace("*", "");
        }

        internal static bool IsDate(string fmt)
        {
            var f = Regex.Replace(Clean(fmt), "\"[^\"]*\"", "");
            return Regex.IsMatch(f, "[dyhs]|m", RegexOptions.IgnoreCase) && !f.Contains("0") && !f.Contains("#") && f != "@";
        }

        public static string Format(object value, string fmt)
        {
            if (value == null) return "";
            if (value is bool b) return b ? "TRUE" : "FALSE";
            if (!(value is double d)) return Convert.ToString(value, CultureInfo.CurrentCulture);
            if (string.IsNullOrEmpty(fmt) || fmt == "General" || fmt == "@") return d.ToString("G10", CultureInfo.CurrentCulture);
            try
            {
                if (IsDate(fmt)) return DateTime.FromOADate(d).ToString(ToNetDate(Clean(fmt)), CultureInfo.CurrentCulture);
                // Number formats go straight to .NET custom formatting, which has neither Excel's
                // ? digit placeholder nor its fractions.
                return d.ToString(Clean(fmt), CultureInfo.CurrentCulture);
            }
            catch (Exception) { return d.ToString("G10", CultureInfo.CurrentCulture); }
        }

        /// <summary>Spreadsheet date tokens to .NET: "m" is a month unless it follows h or precedes s.</summary>
        private static string ToNetDate(string f)
        {
            var sb = new StringBuilder();
            bool ampm = Regex.IsMatch(f, "AM/PM", RegexOptions.IgnoreCase);
            f = Regex.Replace(f, "AM/PM", "\u0001", RegexOptions.IgnoreCase);
            for (int i = 0; i < f.Length;)
            {
                char ch = char.ToLowerInvariant(f[i]);
                int j = i; while (j < f.Length && char.ToLowerInvariant(f[j]) == ch) j++;
                int n = j - i;
                switch (ch)
                {
                    case 'y': sb.Append(n <= 2 ? "yy" : "yyyy"); break;
                    case 'd': sb.Append(new string('d', Math.Min(n, 4))); break;
                    case 'h': sb.Append(new string(ampm ? 'h' : 'H', Math.Min(n, 2))); break;
                    case 's': sb.Append(new string('s', Math.Min(n, 2))); break;
                    case 'm':
                        string before = sb.ToString().TrimEnd(':', ' ');
                        string after = f.Substring(j).TrimStart(':', ' ');
                        bool minutes = before.EndsWith("H") || before.EndsWith("h") || after.StartsWith("s", StringComparison.OrdinalIgnoreCase);
                        sb.Append(minutes ? new string('m', Math.Min(n, 2)) : new string('M', Math.Min(n, 4)));
                        break;
                    case '\u0001': sb.Append("tt"); break;
                    case '"': int k = f.IndexOf('"', i + 1); if (k < 0) k = f.Length - 1; sb.Append('\'').Append(f.Substring(i + 1, k - i - 1)).Append('\''); j = k + 1; break;
                    case '/': sb.Append("'/'"); j = i + 1; break;
                    case '.': if (sb.ToString().EndsWith("s")) { sb.Append('.'); j = i + 1; while (j < f.Length && f[j] == '0') { sb.Append('f'); j++; } } else { sb.Append('.'); j = i + 1; } break;
                    default: sb.Append(f, i, n); break;
                }
                i = j;
            }
            return sb.ToString();
        }
    }
}
