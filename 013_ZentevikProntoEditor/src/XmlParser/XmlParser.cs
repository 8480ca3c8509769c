/*
 * Abstract base for the XML readers and writers: subclasses supply Load, Save and MajorVersion,
 * while this class keeps the data manager, the minor version and a progress event. The event is
 * private, so handlers are attached and removed only through Subscribe and UnSubscribe, and
 * subclasses report progress through OnXmlProgress.
 */
using System.ComponentModel;
using Zentevik.Pronto.Editor.CFInterfaces;

namespace Zentevik.Pronto.Editor.XmlParser
{
    /// <summary>
    /// Base class for the Xml parsers: holds the data manager, the minor version and the progress event.
    /// </summary>
    public abstract class XmlParser : IXmlParser
    {
        protected ICfDataManager dataManager;
        protected int minorVersion;
        /// <summary>
        /// Only subclasses can set this flag, through the protected setter of
        /// InvalidLibrariesValidated.
        /// </summary>
        private bool librariesValidated;

        public abstract bool Load(string xmlFilePath);
        public abstract bool Save(string xmlFilePath);

        public abstract int MajorVersion
        {
            get;
        }

        private event XmlProgressHandler XmlProgress;

        public void OnXmlProgress(ProgressChangedEventArgs e)
        {
            // With no subscribers the call does nothing; otherwise handlers get a fresh object as
            // sender, not the parser itself.
            if (XmlProgress != null)
            {
                XmlProgress(new object(), e);
            }
        }

        public void Subscribe(XmlProgressHandler xmlProgress)
        {
            this.XmlProgress += xmlProgress;
        }

        public void UnSubscribe(XmlProgressHandler xmlProgress)
        {
            this.XmlProgress -= xmlProgress;
        }

        public int MinorVersion
        {
            get { return this.minorVersion; }
        }

        public bool InvalidLibrariesValidated
        {
            get { return this.librariesValidated; }
            protected set { this.librariesValidated = value; }
        }

        public XmlParser(ICfDataManager dataManager, int minorVersion)
        {
            this.dataManager = dataManager;
            this.minorVersion = minorVersion;
        }
    }
}
