/*
 * Reads and writes a version-1 XML master project file: a root MasterProjectFile element with a
 * Version attribute, then a MasterProjectName, a Projects list of project file names, and a
 * ControlPanelSettings block. Load walks the document with one forward-only XmlTextReader and
 * hands the reader to ReadProjects or ReadControlPanelSettings when their elements appear. Those
 * helpers push what they read into the shared dataManager. Save writes the same sections in a
 * fixed order from dataManager. Both report progress through OnXmlProgress at fixed percentages.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Editor.CFInterfaces;

namespace Zentevik.Pronto.Editor.XmlParser
{
    /// <summary>
    /// The section helpers are protected virtual, so a subclass can change how one section is read
    /// or written while Load and Save keep the section order and error handling.
    /// </summary>
    public class SolutionXmlParserV1 : SolutionXmlParser
    {
        #region CONSTRUCTORS

        /// <summary>
        /// The minor version goes to the base class, and Save writes it after MajorVersion; for
        /// example, a minor version of 2 is written as Version="1.2".
        /// </summary>
        public SolutionXmlParserV1(ICfSolutionDataManager dataManager, int minorVersion) : base(dataManager, minorVersion)
        {
        }

        #endregion

        #region PROPERTIES

        public override int MajorVersion
        {
            get { return 1; }
        }

        #endregion

        #region METHODS

        public override bool Load(string xmlFilePath, out string errorMessage)
        {
            // The reader starts as null so the finally block can tell whether the constructor
            // threw before anything was opened.
            XmlTextReader reader = null;
            bool success = true;
            try
            {
                reader = new XmlTextReader(xmlFilePath);
                reader.WhitespaceHandling = WhitespaceHandling.None;
                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched.
                reader.XmlResolver = null;

                // The out parameter is assigned before the loop because a file with no Projects or
                // ControlPanelSettings element must still return a message, which is then empty.
                errorMessage = "";
                // Sections are matched by element name in any order and unknown elements are
                // skipped; the loop stops as soon as a section helper reports failure.
                while (reader.Read() && success != false)
                {
                    XmlNodeType aNodeType = reader.NodeType;
                    if (aNodeType == XmlNodeType.Element)
                    {
                        if (reader.Name == "MasterProjectName")
                        {
                            //read MasterProjectName
                            if (ReadElement(reader))
                            {
                                // After ReadElement the reader sits on the node after the start
                                // tag, so Value is the element text; a self-closing element leaves
                                // the name unchanged.
                                dataManager.MasterProjectName = reader.Value;
                            }
                        }
                        else if (reader.Name == "Projects")
                        {
                            //<Projects>
                            success = ReadProjects(reader, out errorMessage);
                            OnXmlProgress(new System.ComponentModel.ProgressChangedEventArgs(50, "Xml"));
                        }
                        else if (reader.Name == "ControlPanelSettings")
                        {
                            // The reader is handed over positioned on the ControlPanelSettings
                            // start tag, and the settings object consumes the rest itself.
                            success = ReadControlPanelSettings(reader, out errorMessage);
                            OnXmlProgress(new System.ComponentModel.ProgressChangedEventArgs(100, "Xml"));
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                // Any exception, including malformed XML, replaces whatever message a helper had
                // set with the generic corrupt-file message.
                errorMessage = Program.RM.GetString("CorruptMXCFLoadMessage");
                success = false;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return success;
        }

        public override bool Save(string xmlFilePath)
        {
            XmlTextWriter xmlTextWriter = null;
            bool success = true;
            try
            {
                // The parameterless UTF8Encoding writes no byte order mark.
                xmlTextWriter = new XmlTextWriter(xmlFilePath, new UTF8Encoding());
                xmlTextWriter.Formatting = Formatting.Indented;

                xmlTextWriter.WriteStartDocument();
                //root
                xmlTextWriter.WriteStartElement("MasterProjectFile");
                //add Version attribute
                xmlTextWriter.WriteAttributeString("Version", this.MajorVersion + "." + this.MinorVersion);

                // Progress goes 1, 50, 99 and 100 as each section is written.
                OnXmlProgress(new System.ComponentModel.ProgressChangedEventArgs(1, "Xml"));
                //Solution name
                xmlTextWriter.WriteElementString("MasterProjectName", dataManager.MasterProjectName);

                //Write projects
                this.WriteProjects(xmlTextWriter);
                OnXmlProgress(new System.ComponentModel.ProgressChangedEventArgs(50, "Xml"));

                //WriteControlPanelSettings ControlPanelSettings
                this.WriteControlPanelSettings(xmlTextWriter);
                OnXmlProgress(new System.ComponentModel.ProgressChangedEventArgs(99, "Xml"));

                xmlTextWriter.WriteEndElement(); //root
                xmlTextWriter.WriteEndDocument();
                OnXmlProgress(new System.ComponentModel.ProgressChangedEventArgs(100, "Xml"));
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                success = false;
            }
            finally
            {
                if (xmlTextWriter != null)
                {
                    // Flush and Close run in finally so buffered output is written and the file
                    // handle is released even after an exception.
                    xmlTextWriter.Flush();
                    xmlTextWriter.Close();
                }
            }
            return success;
        }

        #region UTILITY METHODS

        /// <summary>
        /// Expects the reader on the Projects start tag and reads forward until the matching end
        /// tag, adding one project per Project element.
        /// </summary>
        protected virtual bool ReadProjects(XmlTextReader reader, out string errorMessage)
        {
            errorMessage = "";

            // A self-closing Projects element has no end tag, so reading on would consume the rest
            // of the document looking for one.
            if (reader.IsEmptyElement)
            {
                return true;
            }

            bool success = true;
            bool done = false;
            // These two values form a small state machine: a Project start tag sets the flag, a
            // Filename needs the flag set and no project read yet, and a Project end tag resets
            // both. A second Filename inside one Project therefore fails.
            bool projectElementEncountered = false;
            Project lastReadProject = null;

            while (!done && success && reader.Read())
            {

                // NameTable.Get returns null for a name the reader has not seen yet, so the
                // comparison is then simply false.
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Project"))
                {
                    projectElementEncountered = true;
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Filename"))
                {
                    Log.Assert(lastReadProject == null, "lastReadProject should have been cleared");
                    Log.Assert(projectElementEncountered, "The <Project> element was not encountered");

                    if ((lastReadProject == null) && (projectElementEncountered != false))
                    {
                        // An empty Filename element makes ReadElement return false, so nothing is
                        // added and no error is raised.
                        if (ReadElement(reader))
                        {
                            // The file name is taken relative to TempSolutionPath. A value such as
                            // "..\x" or a rooted path resolves outside it and is rejected below.
                            // Empty text leaves projectPath equal to the folder itself, which
                            // IsInsideFolder also rejects because the folder's own path lacks the
                            // trailing separator.
                            string projectPath = Path.Combine(Solution.TempSolutionPath, reader.Value);
                            if (!IsInsideFolder(Solution.TempSolutionPath, projectPath))
                            {
                                errorMessage = Program.RM.GetString("CorruptProjectInMasterProject");
                                success = false;
                                // Continue re-tests the loop condition, which now ends the loop
                                // because success is false.
                                continue;
                            }

                            lastReadProject = ProjectFactory.CreateProjectFromFile(projectPath, false, true, true);

                            if (lastReadProject != null)
                            {
                                dataManager.AddProject(lastReadProject);
                            }
                            else
                            {
                                errorMessage = Program.RM.GetString("CorruptProjectInMasterProject");
                                success = false;
                            }
                        }
                    }
                    else
                    {
                        // Reached for a Filename outside any Project element or a second Filename
                        // in the same Project.
                        errorMessage = Program.RM.GetString("CorruptMXCFLoadMessage");
                        success = false;
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Project"))
                {
                    lastReadProject = null;
                    projectElementEncountered = false;
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Projects"))
                {
                    // ends the subxml that just got read into memory
                    done = true;
                }
            }
            return success;
        }

        protected virtual void WriteProjects(XmlTextWriter writer)
        {
            writer.WriteStartElement("Projects");

            // Each FileName is written as stored, and Load later resolves it against
            // Solution.TempSolutionPath.
            foreach (Project project in dataManager.GetProjects())
            {
                writer.WriteStartElement("Project");
                writer.WriteElementString("Filename", project.FileName);
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        protected virtual bool ReadControlPanelSettings(XmlTextReader reader, out string errorMessage)
        {
            // Settings must already exist in dataManager, because loading only fills them in.
            ICfControlPanelSettings settings = dataManager.GetControlPanelSettings();

            if (settings == null)
            {
                Log.Error("No settings found !");
                errorMessage = "No Master Project Properties were found in the mxcf configuration file.";
                return false;
            }

            try
            {
                settings.ReadXml(reader);

                errorMessage = "";
                return true;
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                errorMessage = "An error occured while reading the Master Project Properties.";
                return false;
            }
        }

        protected virtual void WriteControlPanelSettings(XmlTextWriter writer)
        {
            ICfControlPanelSettings settings = dataManager.GetControlPanelSettings();
            if (settings == null)
            {
                Log.Error("No settings found !");
                return;
            }

            // The wrapper element is written here and its content by the settings; when no
            // settings exist the element is omitted, so Load never calls ReadControlPanelSettings.
            writer.WriteStartElement("ControlPanelSettings");
            settings.WriteXml(writer);
            writer.WriteEndElement();
        }

        private static bool IsInsideFolder(string folder, string path)
        {
            // Appending a separator stops a sibling folder that shares a prefix, such as "T2" next
            // to "T", from passing, and GetFullPath collapses ".." segments first; the comparison
            // ignores case.
            string fullFolder = Path.GetFullPath(folder + Path.DirectorySeparatorChar);
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns false for a self-closing element and leaves the reader on it. Otherwise it
        /// advances one node, which is the text node or, for an element with no content, its end
        /// tag, whose Value is empty.
        /// </summary>
        protected bool ReadElement(XmlTextReader reader)
        {
            if (!reader.IsEmptyElement)
            {
                return reader.Read(); // go to 'text' type node after current element
            }
            return false;
        }

        #endregion

        #endregion

    }
}
