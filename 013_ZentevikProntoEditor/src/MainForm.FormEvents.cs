/*
 * Drives the main editor window at run time: it switches the menus between the project and
 * database views, fills the status bar, and handles load, close, drag-and-drop and window
 * messages. On load, the size, position and maximized state read from AppConfiguration decide the
 * window bounds before the form is shown. Then the splash screen is closed and a project is
 * created or opened according to startWith. Drag-drop, recent-file clicks and WM_COPYDATA messages
 * all lead to OpenProject, and the first two cases leave the database view first. Closing writes
 * the window bounds and dock layout back so the next load can restore them, and the exit handler
 * releases database pane resources and ends simulator processes.
 */
namespace Zentevik.Pronto.Editor
{
	using System;
	using System.IO;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Diagnostics;
	using System.Text.RegularExpressions;
	using System.Runtime.InteropServices;
    using Zentevik.Pronto.Common;
    using Zentevik.Pronto.Editor.Communication;


	/// <summary>
	/// Summary description for MainForm.
	/// </summary>
	public partial class MainForm : System.Windows.Forms.Form
	{
        /// <summary>
        /// In ProjectView the five project menus are shown and enabled and the database file menu
        /// is hidden. Every other view reverses this, so only one of the two menu sets is usable at
        /// a time.
        /// </summary>
        public void UpdateMenuAndToolbar()
        {
            if (MainForm.viewManager.CurrentView == Zentevik.Pronto.Editor.ViewManager.EditorView.ProjectView)
            {
                this.fileToolStripMenuItem.Visible = true;
                this.fileToolStripMenuItem.Enabled = true;

                this.projectToolStripMenuItem.Visible = true;
                this.projectToolStripMenuItem.Enabled = true;

                this.editToolStripMenuItem.Visible = true;
                this.editToolStripMenuItem.Enabled = true;

                this.insertToolStripMenuItem.Visible = true;
                this.insertToolStripMenuItem.Enabled = true;

                this.viewToolStripMenuItem.Visible = true;
                this.viewToolStripMenuItem.Enabled = true;

                this.fileDatabaseToolStripMenuItem.Visible = false;
                this.fileDatabaseToolStripMenuItem.Enabled = false;
            }
            else
            {
                this.fileToolStripMenuItem.Visible = false;
                this.fileToolStripMenuItem.Enabled = false;

                this.projectToolStripMenuItem.Enabled = false;
                this.projectToolStripMenuItem.Visible = false;

                this.editToolStripMenuItem.Visible = false;
                this.editToolStripMenuItem.Enabled = false;

                this.insertToolStripMenuItem.Visible = false;
                this.insertToolStripMenuItem.Enabled = false;

                this.viewToolStripMenuItem.Visible = false;
                this.viewToolStripMenuItem.Enabled = false;

                this.fileDatabaseToolStripMenuItem.Visible = true;
                this.fileDatabaseToolStripMenuItem.Enabled = true;
            }
        }

		private void SetUIText()
		{
			// Only the switch-view button text is set from resources here. MainForm_Load calls
			// this first, and SetSwitchViewTextAndImage can replace the text later.
			this.switchViewsButton.Text				= Program.RM.GetString("switchToDatabaseText");
		}

	    /// <summary>
	    /// Callback given to RecentFileListManager for clicks on a recent-file entry. A path that
	    /// no longer exists is removed from the list instead of being opened, so a stale entry
	    /// disappears the first time it is clicked.
	    /// </summary>
	    private void LoadRecentFile(string filePath)
		{

			if(File.Exists(filePath))
            {
                OpenProject(filePath, true);
            }
            else
            {
				recentFileListManager.RemoveFromRecentFiles(filePath);
            }
        }

		/// <summary>
		/// Runs the quick start wizard modally and returns true only when the wizard ends with OK
		/// and its project is placed in a solution. With a solution already open, the project goes
		/// in through a ProjectInsertCommand on the command manager. Without one, a new solution is
		/// created, given the project as its active project, made active and shown on the home
		/// page. Cancel, a null project, a rejected command or a failed solution creation all
		/// return false.
		/// </summary>
		private bool CreateProjectUsingQSW()
		{
            QuickStartWizard wizard = new QuickStartWizard();
            DialogResult dr = wizard.ShowDialog(this);
            if (dr == DialogResult.OK)
            {
                Project project = wizard.Project;
                if (project == null)
                {
                    return false;
                }
                if (this.ActiveSolution != null)
                {
                    ProjectInsertCommand command = new ProjectInsertCommand(project, this.ActiveSolution.ActiveProject, this.ActiveSolution.DataManager);
                    if (!this.ActiveSolution.CommandManager.SubmitCommand(this, command))
                    {
                        // The command manager did not accept the command, so it is disposed here
                        // before returning false.
                        command.Dispose();
                        command = null;
                        return false;
                    }
                }
                else
                {
                    Solution solution;
                    if (!SolutionManager.Instance.New(out solution))
                    {
                        return false;
                    }

                    solution.DataManager.AddProject(project);
                    solution.ActiveProject = project;
                    this.ActiveSolution = solution;
                    viewManager.UpdateViews(solution);
                    viewManager.ShowHomePage();
                }
                return true;
            }
            return false;
		}

		/// <summary>
		/// Opens the help index in the Help\WebHelp folder under the startup path in Internet
		/// Explorer. Any failure to start the process is reported in a message box instead of being
		/// thrown.
		/// </summary>
		public void InvokeApplicationHelp()
        {
            try
            {
                string startupPath = System.Windows.Forms.Application.StartupPath;
                Process.Start("iexplore.exe", Path.Combine(startupPath, "Help", "WebHelp", "index.htm"));
            }
            catch
            {
                MessageBox.Show("The help file could not be opened");
            }
		}
            
        public void SetSwitchViewTextAndImage(string txt, Image image)
        {
            switchViewsButton.Text = txt;
            switchViewsButton.Image = image;
        }
		
        public void SetStatusLabel(string objtype)
		{
			objecttypeToolStripStatusLabel.Text = objtype;
		}
		
		public void SetStatusLocation(Point pt)
		{
			// The resource string gives the layout; {0} receives X and {1} receives Y, so the
			// point (120, 45) fills those two places with 120 and 45.
			positionToolStripStatusLabel.Text = string.Format(rm.GetString("StatusLabelPositionFormat"), pt.X, pt.Y);
		}
      
		public void SetStatusDimension(Size dim)
		{
			dimensionToolStripStatusLabel.Text = string.Format(rm.GetString("StatusLabelDimensionFormat"), dim.Width, dim.Height);
		}
      
		/// <summary>
		/// The two reset methods put back the resource text for an empty position or dimension,
		/// used when nothing is to be measured.
		/// </summary>
		public void ResetStatusLocation()
		{
			positionToolStripStatusLabel.Text = rm.GetString("StatusLabelEmptyPosition");
		}
      
		public void ResetStatusDimension()
		{
			dimensionToolStripStatusLabel.Text = rm.GetString("StatusLabelEmptyDimension");
		}

		#region event handlers  

		/// <summary>
		/// Each of these menu handlers only asks the shared view manager to bring the named pane
		/// forward.
		/// </summary>
		private void projectOverviewToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			MainForm.viewManager.SelectPane(Zentevik.Pronto.Editor.ViewManager.ProjectViewPane.ProjectOverviewPane);
		}

		private void propertiesToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			MainForm.viewManager.SelectPane(Zentevik.Pronto.Editor.ViewManager.ProjectViewPane.PropertiesPane);			
		}

        private void buildingBlocksToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            MainForm.viewManager.SelectPane(Zentevik.Pronto.Editor.ViewManager.ProjectViewPane.BuildingBlocksPane);
        }

		private void resetRedockablePanelsToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
            viewManager.InitializeRedockablePanels(true);
		}

        /// <summary>
        /// Order matters here: bounds and window state are set before Show, and the splash screen
        /// is closed only after the form has been shown and activated.
        /// </summary>
        private void MainForm_Load(object sender, System.EventArgs e)
		{
            SetUIText();

            // Restore the form state from the configuration file
            Size? windowSize = null;
            try
            {
                string sizeText;
                AppConfiguration.GetValue("WindowSize", out sizeText);
                // Only two unsigned integers separated by a comma match; "1024,768" gives a Size
                // of 1024 by 768, while spaces or a minus sign fail the match and leave windowSize
                // null. A null text or a number too large for Int32 throws inside the try and has
                // the same result.
                Regex sizeRegex = new Regex("^([0-9]+),([0-9]+)$");
                Match sizeMatch = sizeRegex.Match(sizeText);
                if (sizeMatch.Success)
                {
                    windowSize = new Size(Convert.ToInt32(sizeMatch.Groups[1].Value), Convert.ToInt32(sizeMatch.Groups[2].Value));
                }
            }
            catch
            {
            }

            Point? windowLocation = null;
            try
            {
                string locationText;
                AppConfiguration.GetValue("WindowLocation", out locationText);
                // Same pattern as the size, so a stored location with a negative coordinate, such
                // as "-1280,0", does not match and the window opens maximized.
                Regex locationRegex = new Regex("^([0-9]+),([0-9]+)$");
                Match locationMatch = locationRegex.Match(locationText);
                if (locationMatch.Success)
                {
                    windowLocation = new Point(Convert.ToInt32(locationMatch.Groups[1].Value), Convert.ToInt32(locationMatch.Groups[2].Value));
                }
            }
            catch
            {
            }

            bool maximized = false;
            try
            {
                // If reading fails, maximized stays false and only the checks below can set it.
                AppConfiguration.GetValue("Maximized", out maximized);
            }
            catch
            {
            }

            // The stored bounds are used only when both the size and the location were parsed;
            // otherwise the window opens maximized.
            if (windowLocation.HasValue && windowSize.HasValue)
            {
                bool restored = false;
                try
                {
                    Rectangle bounds = new Rectangle(windowLocation.Value, windowSize.Value);
                    // Screen.FromRectangle picks the display holding the largest part of the
                    // stored rectangle. If that display is at least as wide and as tall as the
                    // stored size, the bounds are applied as they are. Otherwise the window is
                    // moved to the display's working area and maximized there, as with a 1920x1080
                    // size stored against a 1366x768 screen.
                    Screen screen = Screen.FromRectangle(bounds);
                    if (screen != null)
                    {
                        if (screen.Bounds.Width >= windowSize.Value.Width && screen.Bounds.Height >= windowSize.Value.Height)
                        {
                            Size = windowSize.Value;
                            Location = windowLocation.Value;
                        }
                        else
                        {
                            // the stored size does not fit on the screen
                            maximized = true;
                            Location = screen.WorkingArea.Location;
                        }
                        restored = true;
                    }
                }
                catch
                {
                }
                finally
                {
                    // An exception before restored is set, or a null screen, also falls back to a
                    // maximized window.
                    if (!restored)
                    {
                        maximized = true;
                    }
                }
            }
            else
            {
                maximized = true;
            }

            if (maximized)
            {
                WindowState = FormWindowState.Maximized;
            }

            Show();
            Activate();
            Program.CloseSplasher();

            // Initialize RecentFileListManager
            recentFileListManager = new RecentFileListManager(fileRecentFilesToolStripMenuItem,
                new RecentFileListManager.ClickedHandler(LoadRecentFile), 4);

            // Set up default pronto type
            ProntoType projectDefaultType = ProntoType.Unknown;
            string projectType;
            AppConfiguration.GetValue("Default ProntoType", out projectType);
            // This type becomes the fallback for each start mode below that creates a new project.
            projectDefaultType = Zentevik.Pronto.Editor.Project.GetProntoTypeFromString(projectType);

			// startWith chooses the first content. The File and QSW cases fall back to a new
			// project of the default type when opening or the wizard fails; AdvancedFileOpenDialog
			// has no such fallback.
			switch (startWith)
			{
                case StartWith.NewFile:	// when desired use empty project
		        {
                        NewProject(projectDefaultType);
			        }
                    break;
                case StartWith.File:  // when desired load file
			        {
				        bool success = false;
				        // A null or empty path counts as a failure without any attempt to open it.
				        if (Program.ProjectFilePath != null && Program.ProjectFilePath.Length > 0)
				        {
                            success = OpenProject(Program.ProjectFilePath, true);
				        }

                        // if something went wrong use default setting !!!
                        if (!success)
                        {
                            NewProject(projectDefaultType);
                        }
			        }
                    break;
                case StartWith.QSW:     // when using QSW
			        {
                        if (!CreateProjectUsingQSW())
                        {
                            NewProject(projectDefaultType);
                        }
			        }
                    break;
                case StartWith.AdvancedFileOpenDialog:
			        {
                        OnFileOpenProject(null);
			        }
                    break;
			}      
        }

		/// <summary>
		/// Handles FormClosing. A false result from CloseSolution cancels the close. Only after a
		/// successful close are the database pane's other connections, service channel and basic IR
		/// code released.
		/// </summary>
		private void OnApplicationExit(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// forbid close (esc) if solution could not be closed
            if (!CloseSolution())
            {
                e.Cancel = true;
            }
            else //  success
            {
                viewManager.DatabasePane.CloseOtherDbConn();
                viewManager.DatabasePane.UnregisterServiceChannel();
                viewManager.DatabasePane.CleanBasicIrCode();
            }

			// kill simulator process.
			string strSimulatorProcessName 	= Program.RM.GetString("SimulatorProcessName");
			// Every process with the simulator's name is killed, whether or not this instance
			// started it, and the one this instance started last (under Mono a managed program is not
			// found by its name). This runs even when the close was cancelled above.
			Process[] runningProcesses 		= Process.GetProcessesByName(strSimulatorProcessName);
			foreach (Process simulatorProcess in runningProcesses)
			{
				simulatorProcess.Kill();
			}            
			// HasExited is checked so that Kill is only called on the simulator while it is still
			// running.
			if (Project.Simulator != null && !Project.Simulator.HasExited)
				Project.Simulator.Kill();
		}

		private void MainForm_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// While the active project is in any operation other than Idle, the drop is ignored
			// and no effect is set.
			if (ActiveProject.CurrentProjectOperation != ProjectOperation.Idle)
			{
				// Prohibit drag&drop when critical operation is going on
				return;
			}
			if (e.Data.GetDataPresent(DataFormats.FileDrop, false))
			{
				e.Effect = DragDropEffects.All;
			}
			// Only the first dropped file is opened; any further files in the same drop are
			// ignored.
			string[] fileNames = (string[])e.Data.GetData(DataFormats.FileDrop);
			if (!String.IsNullOrEmpty(fileNames[0]))
			{
				if (viewManager.CurrentView == Zentevik.Pronto.Editor.ViewManager.EditorView.DatabaseView)
				{
					this.OnSwitchToDatabaseView(null);
				}
				this.OpenProject(fileNames[0], true);
			}
		}

		/// <summary>
		/// Sets the drag effect from the extension of the first dragged file. An ".xcf" file in any
		/// letter case, such as "Config.XCF", is accepted and any other extension is refused.
		/// </summary>
		private void MainForm_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				// check whether the dragged item is a xcf file.
				string[] fileNames = (string[])e.Data.GetData(DataFormats.FileDrop);
				if (!String.IsNullOrEmpty(fileNames[0]))
				{
                    if (Path.GetExtension(fileNames[0]).Equals(".xcf", StringComparison.OrdinalIgnoreCase))
					{
						e.Effect = DragDropEffects.All;
					}
					else
					{
						e.Effect = DragDropEffects.None;
					}
				}
			}
		}

        private void MainForm_Resize(object sender, EventArgs e)
        {
            viewManager.Resize(this);
        }

		/// <summary>
		/// The base handler runs first for every message. The QueryCancelAutoPlay message id is
		/// registered on first use and cached in queryCancelAutoPlay, where 0 means not yet
		/// registered. Matching messages are passed to CommDLL.
		/// </summary>
		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			base.WndProc(ref m);

            if (queryCancelAutoPlay == 0)
            {
                queryCancelAutoPlay = RegisterWindowMessage("QueryCancelAutoPlay");
            }

            if (m.Msg == queryCancelAutoPlay)
            {
                CommDLL.HandleQueryCancelAutoPlay(ref m, this);
            }
			// 74 stands for WM_COPYDATA
			if (m.Msg == 74)
			{
                // The sender's data is read as a Unicode string and treated as a project path,
                // which is opened the same way as a dropped file.
                COPYDATASTRUCT myCDS = (COPYDATASTRUCT)m.GetLParam(typeof(COPYDATASTRUCT));
                string cmdLine = Marshal.PtrToStringUni(myCDS.lpData);
				if (viewManager.CurrentView == Zentevik.Pronto.Editor.ViewManager.EditorView.DatabaseView)
				{
					this.OnSwitchToDatabaseView(null);
				}
				this.OpenProject(cmdLine, true);
			}
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
            // remove db file in database folder
            string destination = "";
            AppConfiguration.GetValue("Database Path", out destination);
            // The temporary file lives in the folder of the configured database. The path is cut
            // at the database file name and the resource file name is appended, so
            // C:\Data\ComponentDatabase.db becomes C:\Data\ followed by that name.
            int index = destination.IndexOf(@"ComponentDatabase.db", StringComparison.OrdinalIgnoreCase);
            destination = destination.Remove(index);
            destination += Program.RM.GetString("Database_TempDb_File");
            try
            {
                if(File.Exists(destination))
                {
                    File.Delete(destination);
                }
            }
            catch (Exception)
            {
                
            }
            
            // Save the form state to the configuration file
            bool maximized = false;
            maximized = (WindowState == FormWindowState.Maximized);
            try
            {
                AppConfiguration.SetValue("Maximized", maximized);
            }
            catch
            {
            }

            try
            {
                string windowSize, windowLocation;
                // When the window is maximized, RestoreBounds holds the normal-window bounds, so
                // those are saved and Maximized brings the maximized state back on the next load.
                // Values are written as "width,height" and "x,y" to match the pattern that
                // MainForm_Load parses.
                if (maximized)
                {
                    windowSize = RestoreBounds.Width + "," + RestoreBounds.Height;
                    windowLocation = RestoreBounds.Location.X + "," + RestoreBounds.Location.Y;
                }
                else
                {
                    windowSize = Size.Width + "," + Size.Height;
                    windowLocation = Location.X + "," + Location.Y;
                }
                AppConfiguration.SetValue("WindowSize", windowSize);
                AppConfiguration.SetValue("WindowLocation", windowLocation);
            }
            catch
            {
            }
            
            try
            {
                // The dock layout goes to panels.xml under the application data path. A failure is
                // only logged, so it does not stop the window from closing.
                dockPanel.SaveAsXml(Path.Combine(Project.AppDataPath, "panels.xml"));
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }            

			base.OnClosing(e);
		}

		/// <summary>Fix to make mdi child active.</summary>
		protected override void OnMdiChildActivate(EventArgs e)
		{
			base.OnMdiChildActivate(e);
            try
            {
                // After each activation, reflection sets the non-public FormerlyActiveMdiChild
                // property of Form to null. Any reflection failure, such as the member being
                // absent on the running framework, is ignored.
                typeof(Form).InvokeMember
                (
                    "FormerlyActiveMdiChild",
                    System.Reflection.BindingFlags.SetProperty | //setter
                    System.Reflection.BindingFlags.NonPublic |   //private setter
                    System.Reflection.BindingFlags.Instance,     //it's an instance member        
                    null,
                    this,
                    new object[] { null }
                );
            }
            catch (Exception)
            {

            }
		}

		#endregion

        /// <summary>
        /// The caption is updated only for events from the current ActiveSolution. The asserts log
        /// a null or mismatched sender, and the if keeps such events away from the caption.
        /// </summary>
        private void ActiveSolution_SolutionModified(object sender, SolutionChangeEventArgs e)
        {
            Solution source = sender as Solution;
            Log.Assert(source != null, "Sender == null");
            Log.Assert(source == ActiveSolution, "Solutions do not match !");
            if ((source != null) && (source == ActiveSolution))
            {
                SetCaption();
            }
        }

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}

			if (disposing)
			{
				// viewManager is reached as MainForm.viewManager elsewhere, so it is static, and
				// setting it to null here clears it for the whole class.
				viewManager = null;
			}

			base.Dispose( disposing );
		}
	}
}
