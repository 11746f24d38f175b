/*
 * Uppercases the first character using the current culture, so "abc" becomes "Abc", and throws for
 * null or empty input.
 */
using System;
using System.Linq;
namespace BrivaRel.Utilities
{
    static class StringExtensions
    {
        public static string FirstCharToUpper(this string input)
        {
            if (String.IsNullOrEmpty(input)) throw new ArgumentException("String in param is null or empty");
            
            return input.First().ToString().ToUpper() + String.Join("", input.Skip(1));
        }
    }
}
