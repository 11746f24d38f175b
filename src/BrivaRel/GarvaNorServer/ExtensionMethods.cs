/*
 * Shortens any object's text to a capped length, ending it with "...".
 */
using System;
using System.Windows.Forms;


namespace BrivaRel.GarvaNorServer
{
    public static class ExtensionMethods
    {
        public static string ToShortString(this Object objValue, int newLength = 45)
        {
            // The trimmed text is measured, but the untrimmed text is cut: with 45, 50 characters
            // become 42 plus "...".
            if (objValue.ToString().Trim().Length > newLength)
            {
                return objValue.ToString().Substring(0, newLength - 3).Trim() + "...";
            }
            else
            {
                return objValue.ToString();
            }
        }
    }
}
