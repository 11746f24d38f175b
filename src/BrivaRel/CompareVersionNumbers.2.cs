/*
 * Decides whether a document version string is older than another version string, and caches each
 * answer by the pair of strings. IsDocumentVersionBefore checks the cache and, on a miss, calls
 * IsDocumentVersionBeforeNoCache. That method parses both strings through ParseVersion into
 * VersionNumber objects and compares them part by part. A string that does not fully parse is
 * logged, and its partial values are still compared.
 */
using System;
using System.Collections.Generic;

namespace BrivaRel
{
    public class CompareVersionNumbers
    {
        #region cache test results

        /// <summary>
        /// Entries are never removed, so each distinct pair of version strings is parsed and
        /// compared once per process.
        /// </summary>
        static Dictionary<string, bool> _cache = new Dictionary<string, bool>();

        public static bool IsDocumentVersionBefore(string stringDocumentVersion, string stringComparedToVersion)
        {
            string strCacheKey = stringDocumentVersion + "_" + stringComparedToVersion;

            // A null argument makes ParseVersion throw when it splits the string. The exception
            // reaches the caller before Add, so nothing is cached for that key.
            if (!_cache.ContainsKey(strCacheKey))
            {
                _cache.Add(strCacheKey, IsDocumentVersionBeforeNoCache(stringDocumentVersion, stringComparedToVersion));
            }
            return _cache[strCacheKey];

        }

        #endregion 

        /// <summary>
        /// A part that fails to parse is only logged, not rejected. The comparison goes on with the
        /// parts read before it, and the remaining parts count as 0.
        /// </summary>
        static bool IsDocumentVersionBeforeNoCache(string stringDocumentVersion, string stringComparedToVersion)
        {
            // Both parses reuse these locals, so each result is copied into its own VersionNumber
            // before the next ParseVersion call overwrites them.
            int intMajor;
            int intMinor;
            int intBuild;
            int intRevision;

            VersionNumber documentVersion = new VersionNumber();

            if (!ParseVersion(stringDocumentVersion, out intMajor,
                out intMinor, out intBuild, out intRevision))
            {
                LogHandler.LogError("Error parsing document version", System.Reflection.MethodBase.GetCurrentMethod().Name);
            }

            // ParseVersion assigns all four outputs even when it returns false, so these copies
            // always hold defined values.
            documentVersion.Major = intMajor;
            documentVersion.Minor = intMinor;
            documentVersion.Build = intBuild;
            documentVersion.Revision = intRevision;

            VersionNumber comparedToVersion = new VersionNumber();

            if (!ParseVersion(stringComparedToVersion, out intMajor, out intMinor,
                out intBuild, out intRevision))
            {
                LogHandler.LogError("Error parsing Compared To version", System.Reflection.MethodBase.GetCurrentMethod().Name);
            }

            comparedToVersion.Major = intMajor;
            comparedToVersion.Minor = intMinor;
            comparedToVersion.Build = intBuild;
            comparedToVersion.Revision = intRevision;

            if (documentVersion.Major < comparedToVersion.Major)
            {
                return true;
            }

            if (documentVersion.Major > comparedToVersion.Major)
            {
                return false;
            }

            if (documentVersion.Major == comparedToVersion.Major)
            {
                if (documentVersion.Minor < comparedToVersion.Minor)
                {
                    return true;
                }

                if (documentVersion.Minor > comparedToVersion.Minor)
                {
                    return false;
                }

                if (documentVersion.Major == comparedToVersion.Major)
                {
                    if (documentVersion.Build < comparedToVersion.Build)
                    {
                        return true;
                    }

                    if (documentVersion.Build > comparedToVersion.Build)
                    {
                        return false;
                    }

                    if (documentVersion.Build == comparedToVersion.Build)
                    {
                        if (documentVersion.Revision < comparedToVersion.Revision)
                        {
                            return true;
                        }

                        // Equal versions end here with false, so a document does not count as
                        // before its own version.
                        if (documentVersion.Revision >= comparedToVersion.Revision)
                        {
                            return false;
                        }
                    }
                }
            }

            LogHandler.LogError("Error comparing document version to Compared to version...", System.Reflection.MethodBase.GetCurrentMethod().Name);
            AddinUtilities.ShowWarningMsg("Error comparing document version to Compared to version...");
            return false;
        }

        /// <summary>
        /// Expects four dot-separated integer parts. Returns false at the first part that does not
        /// parse. The outputs keep the earlier parts and set the rest to 0, e.g. "1.2.x.4" gives 1,
        /// 2, 0, 0.
        /// </summary>
        static bool ParseVersion(string stringVersion, out int Major,
            out int Minor, out int Build, out int Revision)
        {
            // Split always returns at least one element, so index 0 exists. An empty string gives
            // one empty part that fails to parse, which leaves every output 0.
            string[] aryVersion = stringVersion.Split('.');
            int intMajor = 0;
            int intMinor = 0;
            int intBuild = 0;
            int intRevision = 0;

            if (int.TryParse(aryVersion[0], out intMajor))
            {
                if (aryVersion.Length > 1 && int.TryParse(aryVersion[1], out intMinor))
                {
                    // Success needs all four parts. "1.2.3" sets Build to 3 before the length
                    // check fails, so it returns false with 1, 2, 3, 0. The caller then logs an
                    // error but still compares 1.2.3.0. Parts after the fourth are ignored.
                    if (aryVersion.Length > 2 && int.TryParse(aryVersion[2], out intBuild) &&
                        aryVersion.Length > 3 && int.TryParse(aryVersion[3], out intRevision))
                    {
                        Major = intMajor;
                        Minor = intMinor;
                        Build = intBuild;
                        Revision = intRevision;
                        return true;
                    }
                }
            }

            Major = intMajor;
            Minor = intMinor;
            Build = intBuild;
            Revision = intRevision;
            return false;
        }

        /// <summary>
        /// Holds the four parsed parts so they can be compared field by field, most significant
        /// first.
        /// </summary>
        private class VersionNumber
        {
            public int Major { get; set; }
            public int Minor { get; set; }
            public int Build { get; set; }
            public int Revision { get; set; }
        }
    }
}
