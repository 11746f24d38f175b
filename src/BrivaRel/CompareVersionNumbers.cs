/*
 * Decides whether one dotted version string is older than another by parsing both into four
 * integer parts and comparing them part by part, major first. Results are memoized per pair of
 * strings in a static dictionary shared by every caller, so parsing, comparing and any error
 * logging run once per distinct pair.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace BrivaRel
{
    public class CompareVersionNumbers
    {
        public CompareVersionNumbers()
        {
        }

        /// <summary>
        /// Keyed by the two strings joined with a comma; entries are never removed, so it grows
        /// with each distinct pair passed in.
        /// </summary>
        static Dictionary<string, bool> _cache = new Dictionary<string, bool>();

        public static bool IsDocumentVersionBefore(string stringDocumentVersion, string stringComparedToVersion)
        {
            // Performance helps quite a bit when this is cached
            string key = stringDocumentVersion + "," + stringComparedToVersion;
            // A pair already in the cache returns the stored answer without parsing again, so a
            // parse failure for that pair is logged only on its first call.
            if (!_cache.ContainsKey(key))
                _cache.Add(key, IsDocumentVersionBeforeNoCache(stringDocumentVersion, stringComparedToVersion));
            return _cache[key];
        }


        static bool IsDocumentVersionBeforeNoCache(string stringDocumentVersion, string stringComparedToVersion)
        {
            int Major;
            int Minor;
            int Build;
            int Revision;

            VersionNumber clientVersion = new VersionNumber();
            // A failed parse is only logged; the comparison goes on with whatever parts were read
            // before the failure and zeros after, e.g. "3.x.1" becomes 3.0.0.0.
            if (!ParseVersion(stringDocumentVersion, out Major, out Minor, out Build, out Revision))
                LogHandler.LogError(Properties.Resources.ParseVersionNumberFailed, MethodBase.GetCurrentMethod().Name);

            clientVersion.Major = Major;
            clientVersion.Minor = Minor;
            clientVersion.Build = Build;
            clientVersion.Revision = Revision;

            VersionNumber jsonVersion = new VersionNumber();
            if (!ParseVersion(stringComparedToVersion, out Major, out Minor, out Build, out Revision))
                LogHandler.LogError(Properties.Resources.ParseVersionNumberFailed, MethodBase.GetCurrentMethod().Name);

            jsonVersion.Major = Major;
            jsonVersion.Minor = Minor;
            jsonVersion.Build = Build;
            jsonVersion.Revision = Revision;

            // Now compare the two versions.
            if (clientVersion.Major < jsonVersion.Major)
                return true;
            else if (clientVersion.Major > jsonVersion.Major)
                return false;
            else if (clientVersion.Major == jsonVersion.Major)
            {
                if (clientVersion.Minor < jsonVersion.Minor)
                    return true;
                else if (clientVersion.Minor > jsonVersion.Minor)
                    return false;
                else if (clientVersion.Major == jsonVersion.Major)
                {
                    // Reached only when majors and minors both tie.
                    if (clientVersion.Build < jsonVersion.Build)
                        return true;
                    else if (clientVersion.Build > jsonVersion.Build)
                        return false;
                    else if (clientVersion.Build == jsonVersion.Build)
                    {
                        // All three earlier parts tie here, so the revision alone decides; an
                        // equal revision returns false.
                        if (clientVersion.Revision < jsonVersion.Revision)
                            return true;
                        else if (clientVersion.Revision >= jsonVersion.Revision)
                            return false;
                    }
                }
            }

            
            LogHandler.LogError(Properties.Resources.VersionCheckFailed, MethodBase.GetCurrentMethod().Name);
            AddinUtilities.ShowWarningMsg(Properties.Resources.CouldNotCompareClientVersion);
            return false;
        } // end of isdocumentversionbefore.

        /// <summary>
        /// Parses the version numbers into its major , minor build and revision numbers.
        /// </summary>
        /// <param name="stringVersion"></param>
        /// <param name="Major"></param>
        /// <param name="Minor"></param>
        /// <param name="Build"></param>
        /// <param name="Revision"></param>
        /// <returns></returns>
        private static bool ParseVersion(string stringVersion, out int Major, out int Minor, out int Build, out int Revision)
        {
            // Expects dot-separated integer parts; a missing fourth part counts as 0, so "7.0.4"
            // parses as 7.0.4.0. Parts after the fourth are ignored, so "1.2.3.4.5" parses as 1.2.3.4.
            string[] arrayStrings = stringVersion.Split('.');
            int intMajor = 0;
            int intMinor = 0;
            int intBuild = 0;
            int intRevision = 0;

            if (Int32.TryParse(arrayStrings[0], out intMajor))
            {
                if (arrayStrings.Length > 1 && Int32.TryParse(arrayStrings[1], out intMinor))
                {
                    if (arrayStrings.Length > 2 && Int32.TryParse(arrayStrings[2], out intBuild))
                    {
                        if (arrayStrings.Length < 4 || Int32.TryParse(arrayStrings[3], out intRevision))
                        {
                            Major = intMajor;
                            Minor = intMinor;
                            Build = intBuild;
                            Revision = intRevision;
                            return true;
                        }
                    }
                }
            }

            // TryParse leaves a failing part at 0, so on failure the out values hold the parsed
            // prefix padded with zeros.
            Major = intMajor;
            Minor = intMinor;
            Build = intBuild;
            Revision = intRevision;
            return false;
        }

        /// <summary>
        /// Plain holder for the four parsed parts, used only inside the comparison.
        /// </summary>
        private class VersionNumber
        {
            public VersionNumber() { }
            public int Major { get; set; }
            public int Minor { get; set; }
            public int Build { get; set; }
            public int Revision { get; set; }
        }


    } // end of class.
}
