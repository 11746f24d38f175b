using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace BrivaRel.Utilities
{
    public class StringUtilities
    {
        public StringUtilities()
        {
        }


        /// <summary>
        /// Replaces every occurrence using ordinal, case-insensitive matching. A null or empty str
        /// or old returns str unchanged, and a null new counts as empty.
        /// </summary>
        public static string ReplaceCaseInsensative(string str, string old, string @new)
        {
            @new = @new ?? "";
            // Also returns unchanged when old and new differ only in case, so replacing "id" with
            // "ID" does nothing.
            if (String.IsNullOrEmpty(str) || String.IsNullOrEmpty(old) || old.Equals(@new, StringComparison.OrdinalIgnoreCase))
                return str;

            int foundAt = 0;
            while ((foundAt = str.IndexOf(old, foundAt, StringComparison.OrdinalIgnoreCase)) != -1)
            {
                str = str.Remove(foundAt, old.Length).Insert(foundAt, @new);
                // Resuming after the inserted text stops the loop from rescanning it. Replacing
                // "a" with "aa" therefore ends: "Aba" becomes "aabaa".
                foundAt += @new.Length ;             
            }

            return str;
        }

        public static string SetFormattedSQLQueryText(string SQLQueryText)
        {
            string SQLQueryTextStr;
            // Each match runs from the start of a line to a '.[', ' AS ' or ',' followed by FROM,
            // with only spaces or '[' in between. Case is ignored. The whole match, including the
            // text before it, becomes a line break.
            try
            {
                //1. An example of laregly written SQL query, which must be handled well:
                //SELECT TOP 1000
                //   [ID],
                //   [Created At],
                //   [Notes]
                //FROM[dbo].[Asset]
                //WHERE[Asset_Tag] = 'A-3574978797'
                //   AND SN = '4CM6501FR7'
                //ORDER BY[Created At]

                //2. The goal is to reformat especially the SELECT clause, since otherwise the result for the given query would be at:
                //Editierung/Bearbeitung verlieren, wenn 8.080 Zeichen oder mehr eingegeben werden
                //https://support.microsoft.com/en-gb/office/editierung-bearbeitung-verlieren-wenn-8-080-zeichen-oder-mehr-einegeben-werden-8a466d85-ec36-410f-8840-f2b9eb7301d1#:~:text=Dieses%20Problem%20tritt%20bei%20Dialogfeldern,k%C3%B6nnen%20bis%20zu%20255%20Zeichen.

                SQLQueryTextStr = Regex.Replace(SQLQueryText, @"(?i).*?((\.\[)|( AS )|(,))(?=[ \[]*?FROM[ \[]*?)", Environment.NewLine);
                return SQLQueryTextStr;
            }
            catch (Exception Error)
            {
                AddinUtilities.HandleError(Error.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Something went wrong while formatting your SQL Query. Please try again with just SELECT statement including column names " +
                    "comma-separated and then FROM clause specifying any Table/View and any condition filters in WHERE clause.");
                // Callers receive null after the warning has been shown and must handle it.
                return null;
            }
        }
    }
}
