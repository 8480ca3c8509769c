using System;
using System.IO;
using System.Windows.Forms;
using Zentevik.Pronto.Editor.XmlParser;

namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// This class provides factory functionality to create top level solution
	/// objects.
	/// </summary>
	public class SolutionFactory
	{
		/// <summary>
		/// Creates a solution without any project object inside
		/// </summary>
		/// <returns></returns>
		public static Solution CreateSolution()
		{
			return new Solution();
		}


		/// <summary>
		/// Creates a new solution along with project and system activity
		/// objects.
		/// </summary>
		/// <param name="prontoType"></param>
		/// <returns></returns>
		public static Solution CreateSolution(ProntoType prontoType)
		{
			// create empty solution object 
			Solution solution = CreateSolution();
			if(solution != null)
			{
				// create project associated with this solution
				Project project = ProjectFactory.CreateProject(prontoType);
				if(project != null)
				{
					// store created project
					solution.DataManager.AddProject(project);
					// remember as active project within this solution
					solution.ActiveProject = project;
				}
				else
				{
					// Creation of project hab failed -> close solution!
					try
					{
						// Errors while closing are swallowed. The caller still gets this solution
						// back, without any project, rather than null.
						solution.Close();
					}
					catch
					{
					}
				}
			}
			return solution;
		}

	
		/// <summary>
		/// Poupular method to create a Solution (*.psol) from an existing
		/// solution file.
		/// </summary>
		/// <param name="filePath">
		/// Full qualified path to existing .psol file
		/// </param>
		/// <returns></returns>
		public static Solution CreateSolutionFromFile(string filePath)
		{
			if(filePath == null)
			{
				// A null path is a caller error. A path to a file that does not exist just returns
				// null below.
				throw new ArgumentNullException("filePath");
			}
			if(!System.IO.File.Exists(filePath))
			{
				return null;
			}

			Solution solution = null;		
			// The version check runs before any Solution object exists, so an unsupported file
			// leaves nothing to close.
			SolutionFileMetadata solutionMetadata = Solution.ReadSolutionFileMetadata(filePath);
			bool isSupported, isDifferent;
			SolutionXmlParserFactory.IsSupportedXmlVersion(solutionMetadata.XmlMajorVersion, 
				solutionMetadata.XmlMinorVersion,
				out isSupported, out isDifferent);
			if (!isSupported)
			{
				MessageBox.Show(Program.RM.GetString("solutionVersionError"),
					Application.ProductName,
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
				return null;
			}
			if (!isDifferent)
			{
				MessageBox.Show(Program.RM.GetString("solutionVersionError"),
					Application.ProductName,
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
			solution = SolutionFactory.CreateSolution();
			// An opened solution keeps the path it came from, so a plain save can write back to
			// it.
			solution.ForceSaveAs = false;

			// open solution itself
			// now open solution -> including all contained projects
			if(!solution.Open(filePath))
			{
				// Opening wasn't successfull
				try
				{
					// A failed open yields null. Errors raised while closing the half-opened
					// solution are ignored.
					solution.Close();
				}
				catch
				{
				}
				solution = null;
			}
			return solution;
		}
		

		/// <summary>
		/// Creates a Solution (*.psol) for an existing Project (*.hsp).
		/// </summary>
		/// <param name="filePath">
		/// Full qualified path of a valid HSP project file.
		/// </param>
		/// <returns>
		/// A new solution containing a reference to the passed project file or null
		/// if something went wrong.
		/// </returns>
		/// <remarks>
		/// Side effect : Solution will be set to modified state (True).
		/// </remarks>
		public static Solution CreateSolutionFormProjectFile(string filePath)
		{
			if(filePath == null)
			{
				throw new ArgumentNullException("filePath");
			}
			if(!System.IO.File.Exists(filePath))
			{
				return null;
			}

			Solution solution = null;

			Project project = (ProjectFactory.CreateProjectFromFile(filePath, true, true, true));
			if(project != null)
			{
				// project could be loaded
				// Create a new solution and add it to the solution manager list.
				solution = SolutionFactory.CreateSolution();
				if(solution != null)
				{
					// we migrate the System activity control panel settings to the 
					// solution control panel settings
					ControlPanelSettings systemActivityPanelSettings = 
						project.DataManager.GetSystemActivity().ControlPanelSettings;
					// Copy before setting InheritFromSolution, so the project's former system
					// activity settings carry over into the solution it now inherits from.
					solution.DataManager.ControlPanelSettings.Copy(systemActivityPanelSettings);
					systemActivityPanelSettings.InheritFromSolution = true;
					// Add project to solzution
					solution.DataManager.AddProject(project);
					// Remember model as active project within this solution
					solution.ActiveProject = project;
					// changing solutions need to be saved
					solution.Modified = true;
					// Force user to save the solution
					solution.ForceSaveAs = true;

					// Modify file path, because we create a new solution file inside
					// the project folder, where the Project file resides. We are taking
					// the .HSP file name produce a new PSOL file name from it.
					string projectFileName = System.IO.Path.GetFileNameWithoutExtension(project.FilePath);
					string directory = Path.GetDirectoryName(project.FilePath);
					// For example, a project at D:\Remotes\Den.hsp gives D:\Remotes\Den plus "."
					// plus Solution.FileExtension, next to the project file.
					solution.FilePath = Path.Combine(directory, projectFileName+"."+Solution.FileExtension);
				}
			}
			// Null when the file is missing or the project could not be loaded.
			return solution;
		}

	}
}
