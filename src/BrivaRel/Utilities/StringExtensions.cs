/*
 * String extension helpers: upper-casing a first character, matching an address against one e-mail
 * pattern, and adding fixed UTM query parameters to a URL while keeping its existing query.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace BrivaRel.Utilities
{
    internal static class StringExtensions
    {
        public static string FirstCharToUpper(this string input)
        {
            if (string.IsNullOrEmpty(input))
                throw new ArgumentException("input cannot be null !");

            // Only the first character is upper-cased, using the current culture, and the rest is
            // kept as is, so "abc" becomes "Abc".
            return input.First().ToString().ToUpper() + String.Join("", input.Skip(1));
        }

        public static bool IsValidEmailAddress(this string candidateEmailAddr)
        {
            // Both the local part and the domain must start and end with a letter or digit, and
            // the address must end in a dotted part of letters.
            string EmailAddrRegEx = @"^[a-zA-Z0-9][\w\.-]*[a-zA-Z0-9]@[a-zA-Z0-9][\w\.-]*[a-zA-Z0-9]\.[a-zA-Z][a-zA-Z\.]*[a-zA-Z]$";
            if (Regex.IsMatch(candidateEmailAddr, EmailAddrRegEx))
            {
                return (Regex.Replace(candidateEmailAddr, EmailAddrRegEx, string.Empty).Length == 0);
            }
            else
            {
                return false;
            }
        }

        public static string AddUTMParameters(this string url, string utmMedium)
        {
            UriBuilder uriBuilder = new UriBuilder(url);

            string utmParameters = "utm_source=" +
                "SSAddInForOffice2016" +
                "&utm_medium=" +
                Uri.EscapeDataString(utmMedium) +
                "&utm_campaign=" +
                AddinUtilities.GetSSAddInVersion();

            // UriBuilder.Query can come back with its leading '?', and the setter adds one, so an
            // existing query is trimmed before the '&' join.
            if (string.IsNullOrEmpty(uriBuilder.Query))
            {
                uriBuilder.Query += utmParameters;
            }
            else
                uriBuilder.Query = uriBuilder.Query.TrimStart('?') + '&' + utmParameters;

            return uriBuilder.ToString();
        }
    }
}
