using System;
using System.Collections.Generic;
using Zentevik.Pronto.Editor.CFInterfaces;

namespace Zentevik.Pronto.Editor.XmlParser
{
    /// <summary>
    /// The factory for configuration file XML parsers
    /// </summary>
    public class XmlParserFactory
    {
        /// <summary>
        /// Versions 1 to 3 have no entry and are rejected. Each minor list must be ascending,
        /// because the last entry is treated as the newest.
        /// </summary>
        private static Dictionary<int, List<int>> supportedVersions = new Dictionary<int, List<int>>
            {
                {4, new List<int>{0,1}},
                {5, new List<int>{0}},                
                {6, new List<int>{0,1}}
            };

        /// <summary>
        /// Load a specific format XML file parser
        /// </summary>
        /// <param name="majorversion">identifies version to load</param>
        /// <param name="minorversion">The minor version</param>
        /// <param name="dataManager">This parser's data manager</param>
        /// <returns>representing XML file</returns>
        public static IXmlParser LoadXmlParser(int majorversion, int minorversion, ICfDataManager dataManager)
        {
            // A missing data manager gives null, the same result as an unknown version.
            if (dataManager == null)
            {
                return null;
            }

            // When adding a major version, add a case here and an entry in supportedVersions, or
            // the two will disagree.
            switch (majorversion)
            {
                case 4:
                    // The minor version is passed on unchecked. Callers should check
                    // IsSupportedXmlVersion first.
                    return new XmlParserV4(dataManager, minorversion);
                case 5:
                    return new XmlParserV5(dataManager, minorversion);
                case 6:
                    return new XmlParserV6(dataManager, minorversion);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Is this minor version supported - also don't support V1.x  as we can't even save them without a lot of changes
        /// </summary>
        /// <param name="majorVersion">Version</param>
        /// <param name="minorVersion">Version</param>
        /// <param name="majorVersionOK">True if this major version is supported</param>
        /// <param name="minorVersionOK">True if minor version supported</param>
        /// <returns>True if supported version</returns>
        public static bool IsSupportedXmlVersion(int majorVersion, int minorVersion, out bool majorVersionOK, out bool minorVersionOK)
        {
            majorVersionOK = false;
            minorVersionOK = false;

            List<int> minorVersionNumbers;
            // For example, 5.1 sets majorVersionOK but not minorVersionOK, and 3.0 sets neither.
            if (supportedVersions.TryGetValue(majorVersion, out minorVersionNumbers))
            {
                majorVersionOK = true;
                minorVersionOK = minorVersionNumbers.Contains(minorVersion);
            }

            // The result is true only when both flags are true.
            if (majorVersionOK == false)
            {
                return false;
            }
            else
            {
                return minorVersionOK;
            }
        }

        /// <summary>Find the latest supported version for saving</summary>
        /// <param name="majorVersion">High</param>
        /// <param name="minorVersion">High</param>
        public static void GetLatestSupportedVersion(out int majorVersion, out int minorVersion)
        {            
            majorVersion = 0;
            minorVersion = 0;
            // Dictionary enumeration order is not guaranteed, so the largest key is found by
            // comparing, not by position.
            foreach (var dicPair in supportedVersions)
            {
                if (dicPair.Key > majorVersion)
                {
                    majorVersion = dicPair.Key;
                    // With the current table this gives 6 and 1.
                    minorVersion = dicPair.Value[dicPair.Value.Count-1];
                }
            }
        }
    }
}
