using System.ComponentModel;

namespace Zentevik.Pronto.Editor.XmlParser
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using Zentevik.Pronto.Editor.CFInterfaces;

    /// <summary>
    /// Abstract base class for solution XML parsers.
    /// </summary>
    public abstract class SolutionXmlParser : ISolutionXmlParser
    {
        /// <summary>
        /// Maps each supported major version to its minor versions. This class never reads it; the
        /// factory keeps its own copy.
        /// </summary>
        private static Dictionary<int, List<int>> supportedVersions = new Dictionary<int, List<int>> { { 1, new List<int> { 0 } } };

        /// <summary>For receiving save/load percentage complete events</summary>
        private SolutionXmlProgressHandler dp;

        /// <summary>For accessing solution level configuration</summary>
        protected ICfSolutionDataManager dataManager;

        /// <summary>Minor version number</summary>
        protected int minorVersion;

        /// <summary>
        /// Event called to notify progress
        /// </summary>
        private event SolutionXmlProgressHandler XmlProgress
        {
            // Synchronized on the instance, so concurrent add and remove on the same parser cannot
            // lose a handler.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                // Subscribe and UnSubscribe change the same delegate field without this lock, so
                // only these accessors are serialized.
                this.dp += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.dp -= value;
            }
        }

        /// <summary>
        /// Const.
        /// </summary>
        /// <param name="dataManager">Access to solution level configuration</param>
        /// <param name="minorVersion">Minor version</param>
        public SolutionXmlParser(ICfSolutionDataManager dataManager, int minorVersion)
        {
            this.dataManager = dataManager;
            this.minorVersion = minorVersion;
        }

        /// <summary>Load a solution XML file</summary>
        /// <param name="filename">full path to file</param>
        /// <param name="errorMessage">errorMessage describing failure</param>
        /// <returns>status</returns>
        public abstract bool Load(string filename, out string errorMessage);

        /// <summary>
        /// Save the system to disc
        /// </summary>
        /// <param name="filename">full path</param>
        /// <returns>status</returns>
        public abstract bool Save(string filename);

        /// <summary>Access to major version</summary>
        public abstract int MajorVersion { get; }

        /// <summary>
        /// Raises the <see cref="E:XmlProgress"/> event.
        /// </summary>
        /// <param name="e">The <see cref="System.ComponentModel.ProgressChangedEventArgs"/> instance containing the event data.</param>
        public void OnXmlProgress(ProgressChangedEventArgs e)
        {
            // With no subscribers the delegate is null, and invoking it would throw a
            // NullReferenceException.
            if (this.dp != null)
            {
                // The sender is a new object each call, not this parser, so handlers cannot
                // identify the source from it.
                this.dp(new object(), e);
            }
        }

        /// <summary>Subscribe to xml progress messages</summary>
        /// <param name="xmlProgress">callback</param>
        public void Subscribe(SolutionXmlProgressHandler xmlProgress)
        {
            // Adding the same handler twice makes it run twice per progress report. Each
            // UnSubscribe removes only one copy.
            this.dp += xmlProgress;
        }

        /// <summary>
        /// Unsubscribe an event
        /// </summary>
        /// <param name="xmlProgress">delegate</param>
        public void UnSubscribe(SolutionXmlProgressHandler xmlProgress)
        {
            // Removing a handler that was never added leaves the list unchanged and does not
            // throw.
            this.dp -= xmlProgress;
        }


        /// <summary>Minor version</summary>
        public int MinorVersion
        {
            get
            {
                return this.minorVersion;
            }
        }

        /// <summary>
        /// Load a solution xml parser
        /// </summary>
        /// <param name="majorVersion">identifies version to load</param>
        /// <param name="minorVersion">minor version to load</param>
        /// <param name="solutionDataManager">Access to solution</param>
        /// <returns>Solution parser</returns>
        /// <exception cref="ArgumentNullException">No data manager given</exception>
        public static ISolutionXmlParser LoadXmlParser(int majorVersion, int minorVersion, ICfSolutionDataManager solutionDataManager)
        {
            // Unlike the factory's version, which returns null for a missing data manager, this
            // one throws.
            if (solutionDataManager == null)
            {
                throw new ArgumentNullException("solutionDataManager");
            }

            // Any major version other than 1 falls through to the null return, so callers must
            // check for null.
            switch (majorVersion)
            {
                case 1:

                    // The minor version is passed on unchecked. Nothing here checks it against the
                    // supported list.
                    return new SolutionXmlParserV1(solutionDataManager, minorVersion);
            }
            
            return null;
        }
   }
}
