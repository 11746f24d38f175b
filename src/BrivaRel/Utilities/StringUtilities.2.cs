/*
 * Replaces every case-insensitive ordinal match of old with @new; for example, ("aBc ABC", "b",
 * "x") gives "axc AxC". A null @new removes the matches.
 */
using System;
namespace BrivaRel.Utilities
{

    public class StringUtilities
    {

        public static string ReplaceCaseInsensative(string str, string old, string @new)
        {
            @new = @new == null ? "" : @new ;
            
            if (String.IsNullOrEmpty(str) || String.IsNullOrEmpty(old)  || old.Equals(@new, StringComparison.Ordinal))
            {
                return str;
            }
            int foundAt = 0;
            while ((foundAt = str.IndexOf(old, foundAt, StringComparison.OrdinalIgnoreCase)) != -1)
            {
                str = str.Remove(foundAt, old.Length).Insert(foundAt, @new);
                // Moving past the inserted text stops @new from being matched again; otherwise old
                // "a" with new "aa" would never end.
                foundAt += @new.Length;
            }
            return str;
        }
        
    }//end of class

}//end of namespace
