namespace Zentevik.Pronto.Editor.XmlParser
{
    using System.IO;

    // Class XmlParserV4MessageLog
    //      definition
    internal class XmlParserV4MessageLog
    {
        // Private data members
        private StreamWriter messagelogfile;
        /// This creates MessageLog.txt in the temp folder of the currently open project
        public XmlParserV4MessageLog()
        {
            // A failure here must not stop parsing, so logging becomes a no-op instead of
            // throwing.
            try
            {
                // The StreamWriter constructor overwrites any existing MessageLog.txt, so each
                // instance starts an empty log. If the file cannot be created, the error is
                // swallowed and messagelogfile stays null.
                messagelogfile = new StreamWriter(Path.Combine(Project.TempFolderPath, "MessageLog.txt"));
            }
            catch
            {
            }
        }
        /// Writes a message line to the log file.
        public void LogMessage(string message)
        {
            // Every write is guarded because the writer may never have been created.
            try
            {
                messagelogfile.WriteLine(message);
            }
            catch
            {
                //if messagelogfile is empty then Writeline call will throw exception
            }
        }

        /// <summary>Close the file.</summary>
        public void Close()
        {
            try
            {
                // Closing flushes buffered lines to disk; lines written without a later Close may
                // be lost.
                messagelogfile.Close();
            }
            catch
            {
                //if messagelogfile is empty then Close call will throw exception
            }
        }
    }
}
