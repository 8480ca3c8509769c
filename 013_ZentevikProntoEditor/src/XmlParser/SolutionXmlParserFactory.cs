namespace Zentevik.Pronto.Editor.XmlParser
{
    using System;
    using System.Collections.Generic;
    using Zentevik.Pronto.Editor.CFInterfaces;

    /// <summary>
    /// The factory for solution file XML parsers
    /// </summary>
    public class SolutionXmlParserFactory
    {
        /// <summary>
        /// Major version 1 with minor version 0 is the only entry, so both version queries can only
        /// report 1.0.
        /// </summary>
        private static Dictionary<int, List<int>> supportedVersions = new Dictionary<int, List<int>> { { 1, new List<int> { 0 } } };

        /// <summary>
        /// Load a solution xml parser
        /// </summary>
        /// <param name="majorversion">identifies version to load</param>
        /// <param name="minorversion">minor version to load</param>
        /// <param name="dataManager">This parser's data manager</param>
        /// <returns>Solution parser</returns>
        public static ISolutionXmlParser LoadXmlParser(int majorversion, int minorversion, ICfSolutionDataManager dataManager)
        {
            // A missing data manager gives null, the same result as an unknown version, so callers
            // cannot tell the two apart.
            if (dataManager == null)
            {
                return null;
            }

            switch (majorversion)
            {
                case 1:
                    // The minor version is not validated here. Callers should check
                    // IsSupportedXmlVersion first.
                    return new SolutionXmlParserV1(dataManager, minorversion);
            }
            return null;
        }

        /// <summary>
        /// Is this minor version supported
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
            // A missing major version leaves both flags false. An unknown minor under a known
            // major sets only majorVersionOK.
            if (supportedVersions.TryGetValue(majorVersion, out minorVersionNumbers))
            {
                majorVersionOK = true;
                minorVersionOK = minorVersionNumbers.Contains(minorVersion);
            }

            // Both flags are always set, so callers can tell an unknown major version from an
            // unknown minor version.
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
            // If the table were empty, the result would stay at 0.0.
            majorVersion = 0;
            minorVersion = 0;
            foreach (var dicPair in supportedVersions)
            {
                // Only the highest major version is kept. Its minor is the last list entry, so
                // each list must be in ascending order.
                if (dicPair.Key > majorVersion)
                {
                    majorVersion = dicPair.Key;
                    // With the current table this gives 1 and 0.
                    minorVersion = dicPair.Value[dicPair.Value.Count-1];
                }
            }
        }
    }
}
