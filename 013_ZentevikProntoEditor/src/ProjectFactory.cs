#region Using directives

using Zentevik.Pronto.Common;
using Zentevik.Pronto.Editor.XmlParser;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Forms;

#endregion Using directives

namespace Zentevik.Pronto.Editor { 
    /// <summary>
    /// Manages creation of any type of Project object
    /// </summary>
    public class ProjectFactory {
        /// <summary>
        /// Create an empty project with default major and minor versions.
        /// The invoker of the function should handle the object.
        /// </summary>
        public static Project CreateEmptyProject(ProntoType type) {
            int major, minor;
            // Uses the newest XML version the parser supports, so new projects are saved in that
            // version.
            XmlParserFactory.GetLatestSupportedVersion(out major, out minor);
            return CreateEmptyProject(type, major, minor);
        }

        /// <summary>
        /// Create an empty project with specific major and minor versions.
        /// The invoker of the function should handle the disposal of the object.
        /// </summary>
        public static Project CreateEmptyProject(ProntoType type, int xmlMajorVersion, int xmlMinorVersion) {
            // The project is only constructed here; pages, buttons and activities are added later
            // by New or Open.
            return new Project(type, xmlMajorVersion, xmlMinorVersion);
        }

        /// <summary>
        /// Create a project of a specific type
        /// </summary>
        public static Project CreateProject(ProntoType type) {
            Project project = CreateEmptyProject(type);

            if(project != null) {
                // Without a loaded system project for this model, the project cannot be seeded
                // with default content. The half-built project is closed and null is returned.
                Project system = SystemProjectManager.Instance.GetSystemProject(type);

                if(system == null) {
                    // Errors from Close are swallowed so that the caller still gets the null
                    // result instead of an exception.
                    try {
                        project.Close();
                    }
                    catch {
                    }
                    project = null;
                    return null;
                }

                // Seeds the project from the system project's data; if that fails the project is
                // closed the same way.
                if(!project.New(system.DataManager)) {
                    try {
                        project.Close();
                    }
                    catch {
                    }
                    project = null;
                    return null;
                }
            }

            return project; 
        }

        /// <summary>
        /// Create a project from a specified location
        /// </summary>
        public static Project CreateProjectFromFile(string filePath, bool load, bool showProgressDialog, bool doDatabaseSync) {
            // A missing or empty path returns null without showing any dialog.
            if (String.IsNullOrEmpty(filePath) || (File.Exists(filePath) == false)) {
                return null; 
            }

            // Read Meta data from the XCF / XCS file
            ConfigFileMetadata configFileMetadata = Project.ReadConfigFileMetadata(filePath);

            // Check for supported XCF version
            bool isSupportedXcf, isSupportedXcfMinor;
            // A major version the parser does not support is refused outright. A minor version it
            // does not support only warns, and the user chooses whether to continue.
            XmlParserFactory.IsSupportedXmlVersion(
                configFileMetadata.XmlMajorVersion,
                configFileMetadata.XmlMinorVersion,
                out isSupportedXcf, out isSupportedXcfMinor);

            if (!isSupportedXcf) {
                MessageBox.Show(Program.RM.GetString("UnSupportedXCFLoadMessage"), 
                    Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }

            if (!isSupportedXcfMinor) {
                if (MessageBox.Show(Program.RM.GetString("UnSupportedXCFMinorVersionLoadMessage"),
                    Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) ==
                    DialogResult.No) {
                    return null;
                }
            }

            // Create the project
            ProntoType filePath_ProntoType = configFileMetadata.ProntoType;
            // A model that cannot be opened is swapped for an equivalent one, so the project is
            // built for the replacement model.
            if (!SystemProjectManager.IsProntoTypeSupportedForOpen(filePath_ProntoType)) {
                filePath_ProntoType = SystemProjectManager.GetEquivalentSupportedProntoType(filePath_ProntoType);
            }

            // Skipped for .cfg files: those are the system projects themselves, read while the
            // system data is being set up.
            if (Path.GetExtension(filePath).ToLower() != ".cfg") {
              // Open up the system project (corresponding to pronto type attribute of project)
              SystemProjectManager.Instance.GetSystemProject(filePath_ProntoType);
            }

            Project newProject = null;

            // With load false, the project only records the path and versions. Nothing beyond the
            // metadata is read here.
            if (load == false) {
                newProject = new Project(filePath_ProntoType, configFileMetadata.XmlMajorVersion,
                                         configFileMetadata.XmlMinorVersion, filePath);
            } 
            else {
                newProject = CreateEmptyProject(filePath_ProntoType, configFileMetadata.XmlMajorVersion,
                                             configFileMetadata.XmlMinorVersion);

                // A failed Open closes the project and yields null; the hard-button check below is
                // then skipped.
                if (!newProject.Open(filePath, configFileMetadata, showProgressDialog, doDatabaseSync)) {
                    newProject.Close();
                    newProject = null;
                }
            }

            // Check whether the hard buttons were loaded correctly.
            if ((newProject != null) && Path.GetExtension(filePath).ToLower() != ".cfg") {
                HardButtonConfiguration hardButtonConfiguration =
                    SystemProjectManager.Instance.GetHardButtonInfo(newProject.ProntoType);
                if (hardButtonConfiguration == null) {
                    try {
                        newProject.Close();
                    }
                    catch {
                    }
                    newProject = null;
                }
            }

            return newProject;
        }

        /// <summary>
        /// Retrieve the supported pronto types
        /// </summary>
        public static ProntoType[] GetSupportedProntoTypes() {
            string availablePtTypes;
            // The setting holds model names separated by single spaces.
            AppConfiguration.GetValue("AvailableProntoTypes", out availablePtTypes);
            const char separator = ' ';

            Collection<ProntoType> retValue = new Collection<ProntoType>();

            // If the setting comes back null, or a name fails to parse, the exception is
            // swallowed. Only the types parsed before that point are returned, possibly an empty
            // array.
            try {
                string[] availablePtTypeNames = availablePtTypes.Split(separator);
                
                foreach (string prontoTypeName in availablePtTypeNames) {
                    retValue.Add(Project.GetProntoTypeFromString(prontoTypeName));
                }
            }
            catch {
            }

            ProntoType[] prontoTypes = new ProntoType[retValue.Count];
            retValue.CopyTo(prontoTypes, 0);
            
            return prontoTypes;
        }
    }
}
