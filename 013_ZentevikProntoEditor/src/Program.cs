/*
 * Starts the editor and defines the gallery items that are dragged from it. Main sets up exception
 * handlers and a dot decimal separator. It then hands a command-line file to an already running
 * instance, or checks that file's version, shows a splash screen on its own STA thread and runs
 * the main form. The splash state lives in two static fields that the splash form's HandleCreated
 * and FormClosing events fill and clear; Status and CloseSplasher read them. Each gallery class
 * works out its drag operation, cursor and description in SetKeyState from the mouse button and
 * the Shift key.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Security.Principal;
using System.Security.Permissions;

using PEPResources;

using Zentevik.Pronto.Common;
using Zentevik.Pronto.Controls;
using Zentevik.Pronto.Editor.XmlParser;

namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// Main program of ProntoEdit. This class contains Main
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// Non-null only from the splash form's HandleCreated event until its FormClosing event;
		/// Status and CloseSplasher do nothing while it is null.
		/// </summary>
		private static SplashForm splashScreen = null;	// reference to the splashscreen form. Reference is kept so that splashscreen status can be updated while loading
		private static System.Threading.Thread splashThread = null;
		/// <summary>
		/// An empty string means no file was given; Main only checks the file's version and opens
		/// it when this is non-empty.
		/// </summary>
		public  static string ProjectFilePath = "";    // command line argument , can be a '\q' for the advanced file open dialog
        static MainForm mainform = null;
        /// <summary>
        /// Both members are set up during static initialization, so the PEPResources assembly must
        /// load before any member of Program is used.
        /// </summary>
        static Assembly resources = Assembly.Load("PEPResources");
		static ResourceManager rm = new ResourceManager("PEPResources.PEPResource", Assembly.Load("PEPResources"));


		/// <summary>
		/// Win32 call that writes the long form of a short (8.3) path into longPath, up to
		/// longPathLength characters.
		/// </summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		public static extern int GetLongPathName(
		 [MarshalAs(UnmanagedType.LPTStr)]
            string path,
		 [MarshalAs(UnmanagedType.LPTStr)]
            System.Text.StringBuilder longPath,
		 int longPathLength
		);  


		/// <summary>
		/// Main entry point of application
		/// </summary>
		[STAThread]
		[SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.ControlAppDomain)]
		static void Main(string[] args)
		{
			// handle unchaught exceptions
			AppDomain currentDomain = AppDomain.CurrentDomain;
			// Both handlers route to HandleExceptionAndQuitApplication, so any uncaught exception,
			// on the UI thread or elsewhere, ends the process.
			currentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledExceptionHandler);
			System.Windows.Forms.Application.ThreadException += new ThreadExceptionEventHandler (Application_ThreadExceptionHandler);

			System.Windows.Forms.Application.EnableVisualStyles();
			System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);

			// Set the decimal-point character to the dot. There are some locales out there (e.g. German)
			// that use the comma character and this leads to problems when parsing our XML files. Because
			// the XML format is not language specific, using the dot character explicitly makes it
			// compatible with other locales.
			CultureInfo cultureInfo = System.Windows.Forms.Application.CurrentCulture.Clone() as CultureInfo;
			// For example, the value 1.5 is then formatted and parsed as "1.5" instead of "1,5"
			// under a German culture.
			cultureInfo.NumberFormat.NumberDecimalSeparator = ".";
			System.Windows.Forms.Application.CurrentCulture = cultureInfo;

			// Check if this is the only instance of the application already running.
            SingleInstance[] appInstances;

			// The resource product name decides which instance names to check, so the build's
			// branding also controls single-instance detection.
			string prodName = RM.GetString("MainFormText");

			// Get Array of SingleInstance objects (one per previous application name) to check.
			if (prodName.StartsWith("prontoedit professional", StringComparison.InvariantCultureIgnoreCase))
			{
				appInstances = new SingleInstance[2];
				appInstances[0] = new SingleInstance("ProntoEdit Professional 2.0"); // V1 string
				appInstances[1] = new SingleInstance("ProntoEdit Professional 2"); // V2 string
			}
			else
			{
				appInstances = new SingleInstance[1];
				appInstances[0] = new SingleInstance(prodName); // Name of this version
			}

			bool singleInstanceAppAlreadyExists = false;

			// Temp file name which is used to save the current process id so that QSW
			// can use id for Process.WaitForExit()
			string singleAppProcessIdFile = System.IO.Path.GetTempPath() + RM.GetString("SingleInstanceProcessIdFile");

			// Stops at the first name that has a running instance, so at most one instance is
			// asked to activate.
			for (int i = 0; i < appInstances.Length && !singleInstanceAppAlreadyExists; i++)
			{
                if (appInstances[i].Exists)
                {
                    // The "\q" and "\o" switches name no file, so the running instance is passed
                    // an empty path for them.
                    if (args.Length > 0 && args[0] != "\\q" && args[0] != "\\o")
                    {
                        StringBuilder builder = new StringBuilder(255);
                        // Expands the argument into a 255-character buffer, so the running
                        // instance gets the long form of the path.
                        GetLongPathName(args[0], builder, builder.Capacity);
                        ProjectFilePath = builder.ToString();
                    }

					// Tell the other instance to activate
                    appInstances[i].ActivateExisting(ProjectFilePath, singleAppProcessIdFile);

					// Then, exit application
					singleInstanceAppAlreadyExists = true;
				}
			}

			// The early returns below still pass through the finally block, so the SingleInstance
			// objects are disposed on every path out of Main.
			try
			{
				if (!singleInstanceAppAlreadyExists)
				{
					// write the process id into the temp file
					try
					{
						// A failure to write this file is only logged; startup goes on without it.
						System.IO.File.WriteAllText(singleAppProcessIdFile, Process.GetCurrentProcess().Id.ToString());
					}
					catch (System.Exception e)
					{
						Log.Exception(e);
					}

					// Only the first argument is read; "\q" and "\o" choose a start mode, and
					// anything else is treated as a file path.
					if (args.Length > 0)
					{
						if (args[0] == "\\q")
						{
							// Start from Q-Edit?
							MainForm.startWith = MainForm.StartWith.QSW;
						}
						else if (args[0] == "\\o")
						{
							MainForm.startWith = MainForm.StartWith.AdvancedFileOpenDialog;
						}
						else
						{
							StringBuilder builder = new StringBuilder(255);
							GetLongPathName(args[0], builder, builder.Capacity);
							ProjectFilePath = builder.ToString();

							MainForm.startWith = MainForm.StartWith.File;
						}							
					}

                    // Reads the file's XML version before any UI appears, so a rejected file never
                    // shows the splash screen.
                    if (!String.IsNullOrEmpty(ProjectFilePath))
                    {
                        ProntoFileType fileType = UtilityFunctions.GetProntoFileType(ProjectFilePath);
                        bool isSupportedVersion = false;
                        // A file type other than Project or Solution leaves isSupportedVersion
                        // false, so the error box below is shown and Main returns.
                        switch (fileType)
                        {
                            case ProntoFileType.Project:
                                {
                                    ConfigFileMetadata xcfMetadata = Project.ReadConfigFileMetadata(ProjectFilePath);

                                    bool isOlderVersion;
                                    bool isNewerVersion;

                                    XmlParserFactory.IsSupportedXmlVersion(xcfMetadata.XmlMajorVersion, xcfMetadata.XmlMinorVersion,
                                        out isOlderVersion, out isNewerVersion);

                                    // The isOlderVersion flag from the factory alone decides
                                    // whether the file is accepted; isNewerVersion is not read.
                                    isSupportedVersion = isOlderVersion;
                                    break;
                                }

                            case ProntoFileType.Solution:
                                {
                                    SolutionFileMetadata psfMetadata = Solution.ReadSolutionFileMetadata(ProjectFilePath);

                                    bool isOlderVersion;
                                    bool isNewerVersion;

                                    SolutionXmlParserFactory.IsSupportedXmlVersion(psfMetadata.XmlMajorVersion, psfMetadata.XmlMinorVersion,
                                        out isOlderVersion, out isNewerVersion);

                                    isSupportedVersion = isOlderVersion;
                                    break;
                                }
                        }

                        if (!isSupportedVersion)
                        {
                            string message = RM.GetString("UnSupportedXCFLoadMessage");
                            MessageBox.Show(message, System.Windows.Forms.Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            // Returns before Application.Run, so the process ends once the finally
                            // block has disposed the instance objects.
                            return;
                        }
                    }

					// The splash appearance must be set before ShowSplasher starts the thread that
					// displays it.
					InitializeSplash();
					ShowSplasher();
						
					mainform = MainForm.Instance;
					// Each Status assignment shows up on the splash only once its handle exists;
					// until then the text is dropped.
					Status = RM.GetString("SplashTextInitApp");
					bool OK = mainform.Init();
					
					Status = RM.GetString("SplashTextLoadAppData");
					// The system project is initialized only if the main form's Init succeeded.
					if (OK)
						OK = SystemProjectManager.Instance.Init();

					if (OK == false)
					{
						MessageBox.Show(
							RM.GetString("LoadSystemProjectMessage"), System.Windows.Forms.Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
						// The splash thread is a background thread, so returning here also ends
						// it.
						return;
					}
					
					Status = RM.GetString("SplashTextLoadUserInterface");
                         
					// When splashScreen is null (the handle is not yet created or the form is
					// closing), this tries to close the singleton splash through Invoke; any
					// exception, such as having no handle yet, is swallowed.
					if (splashScreen == null)
					{
                            try
                            {
                                SplashForm.Instance.Invoke(new MethodInvoker(SplashForm.Instance.Close));
                            }
                            catch
                            {
                            }

						splashThread = null;
					}

                    // A missing database connection only produces a warning; the main form still
                    // runs.
                    if (!DatabaseAccess.Instance.ConnectedToDb)
						MessageBox.Show(RM.GetString("Database_Service_Not_Running"), System.Windows.Forms.Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);

                    if (OK)
						System.Windows.Forms.Application.Run(mainform);
				} // if att ( !singleInstanceAppAlreadyExists )
			}
			catch (Exception exception)
			{
				HandleExceptionAndQuitApplication(exception);
			}
			finally
			{
				// dispose the single instance objects
				foreach (SingleInstance instance in appInstances)
				{
					if (instance != null)
					{
						instance.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Starts Splasher
		/// </summary>
		public static void ShowSplasher()
		{
			// A second call while a splash thread exists returns before subscribing the event
			// handlers again.
			if (splashThread != null)
			{
				// already running splash-thread
				return;
			}

            // These subscriptions are made before the thread starts, so splashScreen is set once
            // the form's handle exists.
            SplashForm.Instance.HandleCreated += new EventHandler(SplashInstance_HandleCreated);
            SplashForm.Instance.FormClosing += new FormClosingEventHandler(SplashInstance_FormClosing);
            // Display runs on the new thread, so the splash has its own message loop while the
            // main thread keeps initializing.
            splashThread = new Thread(() => SplashForm.Instance.Display());
			
			splashThread.IsBackground = true; // Splashscreen will automatically closed when all possible other threads are finished (= MessageLoop ends)
			// Windows Forms UI needs a single-threaded apartment, and this must be set before
			// Start.
			splashThread.SetApartmentState(ApartmentState.STA);
			splashThread.Start();
		}

        /// <summary>
        /// Handles the FormClosing event of the SplashInstance control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.FormClosingEventArgs"/> instance containing the event data.</param>
        private static void SplashInstance_FormClosing(object sender, FormClosingEventArgs e)
        {
            splashScreen = null;
        }

        /// <summary>
        /// Handles the HandleCreated event of the SplashInstance control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private static void SplashInstance_HandleCreated(object sender, EventArgs e)
        {
            splashScreen = SplashForm.Instance;
        }

		/// <summary>
		/// Handles unhandled system exceptions (of exceptions that occurres on the main thread).
		/// </summary>
		static void UnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs e)
		{
			// ExceptionObject is cast to Exception; the handler assumes that it is one.
			HandleExceptionAndQuitApplication((Exception)e.ExceptionObject);
		}

		/// <summary>
		/// Handles unhandled system exceptions (of exceptions that occurres on none main thread).
		/// </summary>
		static void Application_ThreadExceptionHandler(object sender, ThreadExceptionEventArgs e)
		{
			HandleExceptionAndQuitApplication(e.Exception);
		}

		/// <summary>
		/// Handles unchaught exceptions, by displaying an error message to the user and terminating the application.
		/// </summary>
		static void HandleExceptionAndQuitApplication(Exception e)
		{
			// The finally block makes the process exit with code 9 even if logging or the message
			// box throws.
			try
			{
				// log error
				Log.Exception(e);

				// Tell the world
				MessageBox.Show(
					System.Windows.Forms.Application.ProductName + " has encountered an error and will be closed." + Environment.NewLine + 
					"Check the Windows Event Viewer for more information regarding the encountered error.",
					System.Windows.Forms.Application.ProductName,
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
			finally
			{
				// All else done, quit the application
				Environment.Exit(9); // Because error
			}
		}

		/// <summary>
		/// Closes Splasher
		/// </summary>
		public static void CloseSplasher()
		{
			// Returns unless both a splash thread exists and the form's handle has been created.
			if (splashThread == null || splashScreen == null)
			{
                    // not running splash-thread or splashScreen has already beem closed
                return;
			}
				
			try
			{
                // Close must run on the splash thread that owns the form, so it is marshalled
                // through Invoke; any exception from this is ignored.
                SplashForm.Instance.Invoke(new MethodInvoker(SplashForm.Instance.Close));
			}
			catch (System.Exception)
            {
            }
			finally
			{
                // Both fields are cleared even if closing failed, so a second call returns
                // straight away.
                splashThread = null;
                splashScreen = null;
            }
		}

		private static void InitializeSplash()
		{
            // Set image
		    Assembly assembly = Assembly.GetExecutingAssembly ();
            // The as-cast gives null if the resource is not a Bitmap.
            Bitmap splash = (RM.GetObject("splashImage") as Bitmap);
            SplashForm.Background = splash;

            // Set Texts and positions
		    SplashForm.StatusText = rm.GetString("MainFormText");

		    bool bv = true;
            // The status label's visibility, position, size, color and the display time all come
            // from the application configuration under fixed keys.
            AppConfiguration.GetValue("SplashScreenStatusVisible", out bv);
            SplashForm.StatusLabelVisible = bv;

		    Point p = new Point();
            AppConfiguration.GetValue("SplashScreenStatusPosition", out p);
            SplashForm.StatusLabelPosition = p;

            Size s = new Size();
		    AppConfiguration.GetValue("SplashScreenStatusSize", out s);
		    SplashForm.StatusLabelSize = s;

            Color c = new Color();
            AppConfiguration.GetValue("SplashScreenStatusColor", out c);
            SplashForm.StatusLabelColor = c;

            int t = 0;
            AppConfiguration.GetValue("SplashScreenDisplayTime", out t);
            SplashForm.DefaultDisplayTime = t;
        }

		// Function to update loading status
		private delegate void SplashStatusChangedHandle(string NewStatusInfo);

        /// <summary>
        /// Write-only status
        /// </summary>
        public static string Status
        {
            set
            {
				// Status text is dropped while the splash has no handle yet or is closing.
				if (splashScreen == null)
					return;

                // Invoke blocks the caller until the splash thread has applied the text.
                SplashForm.Instance.Invoke(new SplashStatusChangedHandle((str) => SplashForm.Instance.SetStatusInfo(str)), new object[] { value });
        }
        }

        /// <summary>
        /// Gets the resources.
        /// </summary>
        /// <value>The resources.</value>
		public static Assembly Resources { get { return resources; }}
        /// <summary>
        /// The ResourceManager that Main, the splash and the gallery classes use to look up text
        /// and images.
        /// </summary>
        public static ResourceManager RM { get { return rm; } }
        /// <summary>
        /// Null until Main reaches MainForm.Instance.
        /// </summary>
        public static MainForm MainForm { get { return mainform; } }
	}

	/// <summary>
	/// Gallery item whose image is one entry inside a zip archive, chosen by its preview index.
	/// </summary>
	internal class GalleryActivity : GalleryObjectBase
	{
		/// <summary>
		/// Zero-based entry index in the zip; 0 selects the first entry.
		/// </summary>
		int previewFileIndex = -1;
		private Cursor dragCursor = System.Windows.Forms.Cursors.Default;
		private string dragDescription = "Move";
		private string tooltip;
		/// <summary>
		/// Set once the image has been decoded, so the archive is read at most once per object.
		/// </summary>
		private bool initialized = false;
		private DragOperation dragOperation;

        #region Constructor
		public GalleryActivity(string directoryname, string filename, string label, int PreviewIndex, ProntoType prontotype)
			: base(directoryname, filename, label, prontotype)
		{
			previewFileIndex = PreviewIndex;
		}
        #endregion

        #region DragImage
		/// <summary>
		///	Returns a copy of the thumbnail of the normal image, used while dragging.
		/// </summary>
		public override System.Drawing.Bitmap DragImage( int zoom )
		{
			Bitmap returnimage = null;

			if( NormalImage != null )
			{
				// The thumbnail is made for the gallery item's image area and cloned, so the
				// caller gets a bitmap separate from the one Thumbnail returned.
				Rectangle area = new Rectangle( new Point( 0 , 0 ) , GalleryItemControl.ImageArea );
				Bitmap thumbnail = NormalImage.Thumbnail( ref area , true );
				if( thumbnail != null )
				{
					returnimage = thumbnail.Clone() as Bitmap;
				}
			}
			return returnimage;
		}
        #endregion

        #region Public property tooltipText
        public override string ToolTipText
		{
			get
			{
				// The tooltip is rebuilt whenever an image can be loaded; otherwise the last text
				// is returned, which is null before any image has loaded.
				if (this.NormalImage != null)
				{
					// Show image label as well
					tooltip = string.Format("{0}\n{1}{2}", this.Label, Program.RM.GetString("GalleryTooltipProntoTypeString"), this.prontotype);
				}
				return tooltip;
			}
		}
		#endregion

        #region NormalImage
        public override ImageSource NormalImage
		{
			get
			{
				// A missing file returns null without setting initialized, so the next access
				// checks for the file again.
				if (normalImage == null && !initialized)
				{
					if (!File.Exists(ImageFile))
					{
						return null;
					}

					FileStream fileStream = null;
					ICSharpCode.SharpZipLib.Zip.ZipInputStream zipStream = null;
					MemoryStream memoryStream = null;
					fileStream = new FileStream(ImageFile, FileMode.Open, FileAccess.Read);
					zipStream = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(fileStream);
					// Loops previewFileIndex + 1 times, leaving the stream at the wanted entry;
					// for example, index 2 calls GetNextEntry three times and reads the third
					// entry.
					for (int i = 0; i <= previewFileIndex; i++)
					{
						zipStream.GetNextEntry();
					}

					// The memory stream is pre-sized from the stream's Length value, cast to int.
					memoryStream = new MemoryStream((int) zipStream.Length);
					int size;
					
					byte[] data = new byte[2048];
					// Copies the entry in 2048-byte chunks until Read returns 0, which marks the
					// end of the entry.
					while (true)
					{
						size = zipStream.Read(data, 0, data.Length);
						if (size > 0)
						{
							memoryStream.Write(data, 0, size);
						}
						else
						{
							break;
						}
					}

					// Rewinds so that FromStream reads from the first byte instead of the end.
					memoryStream.Position = 0;

                    normalImage = new ImageSource();
                    normalImage.FromStream(memoryStream);

					initialized = true;

					if (fileStream != null)
					{
						fileStream.Close();
						fileStream.Dispose();
					}
					if (zipStream != null)
					{
						zipStream.Close();
						zipStream.Dispose();
					}
					if (memoryStream != null)
					{
						memoryStream.Close();
						memoryStream.Dispose();
					}

					// The three streams are closed before returning; the decoded image is kept in
					// normalImage.
					return normalImage;
				}
				else
				{
					return normalImage;
				}
			}
		}
		#endregion

        #region Public property dragDescription
        public override string DragDescription
		{
			get
			{
				return dragDescription;
			}
		}
		#endregion

        #region Public property DragOperation
        public override DragOperation DragOperation
		{
			get
			{
				return dragOperation;
			}
		}
		#endregion

        #region Public property DragCursor
        public override Cursor DragCursor
		{
			get
			{
				return dragCursor;
			}
			set
			{
				dragCursor = value;
			}
		}
		#endregion

        #region SetKeyState
        public override void SetKeyState()
		{
			// Only a left-button drag changes the state; otherwise the previous operation, cursor
			// and description stay, starting from the default operation and "Move".
			if (Control.MouseButtons == System.Windows.Forms.MouseButtons.Left)
			{
				dragOperation = DragOperation.GalleryActivityInsert;
				dragCursor = MainForm.CopyCursor;
				dragDescription = Program.RM.GetString("ActivityInsert");
			}
		}
		#endregion
	}

	/// <summary>
	/// Gallery item for a background image; a drag either inserts the background or, with Shift
	/// held, replaces one.
	/// </summary>
	internal class GalleryBackground : GalleryObjectBase
	{
		private Cursor dragCursor = System.Windows.Forms.Cursors.Default;
		private string dragDescription = "Move";
		private string tooltip;
		private DragOperation dragOperation;

        #region Constructor
		public GalleryBackground(string directoryname, string filename, string label)
			: base(directoryname, filename, label)
		{
		}
        #endregion
		
		#region DragImage
		/// <summary>
		///	Returns a copy of the thumbnail of the normal image, used while dragging.
		/// </summary>
		public override System.Drawing.Bitmap DragImage( int zoom )
		{
			Bitmap returnimage = null;

			if( NormalImage != null )
			{
				Rectangle area = new Rectangle( new Point( 0 , 0 ) , GalleryItemControl.ImageArea );
				Bitmap thumbnail = NormalImage.Thumbnail( ref area , true );
				if( thumbnail != null )
				{
					returnimage = thumbnail.Clone() as Bitmap;
				}
			}
			return returnimage;
		}
		#endregion

		#region tooltipText
		public override string ToolTipText
		{
			get
			{
				if (this.NormalImage != null)
				{
					// Shows the label and the image size, for example "Sky\nSize: 320x240",
					// assuming the resource text ends in "Size: ".
					tooltip = string.Format("{0}\n{1}{2}x{3}", this.Label, Program.RM.GetString("GalleryTooltipSizeString"), this.ImageSize.Width, this.ImageSize.Height);
				}
				return tooltip;
			}
		}
		#endregion

		#region dragOperation
		public override DragOperation DragOperation
		{
			get
			{
				return dragOperation;
			}
		}
		#endregion

		#region dragCursor
		public override Cursor DragCursor
		{
			get
			{
				return dragCursor;
			}
			set
			{
				dragCursor = value;
			}
		}
		#endregion

		#region dragDescription
		public override string DragDescription
		{
			get
			{
				return dragDescription;
			}
		}
		#endregion

		#region SetKeyState
		public override void SetKeyState()
		{
			// Shift must be tested first because the plain left-button test below would also
			// match; ModifierKeys must equal Shift exactly, so Ctrl+Shift falls to the second
			// branch.
			if (Control.MouseButtons == System.Windows.Forms.MouseButtons.Left
				&& Control.ModifierKeys == Keys.Shift)
			{
				dragOperation = Zentevik.Pronto.Editor.DragOperation.GalleryActivityBackgroundReplace;
				dragCursor = MainForm.ImagesCursor; 
				dragDescription = Program.RM.GetString("ActivityBackgroundImageReplace");
			}
			else if (Control.MouseButtons == System.Windows.Forms.MouseButtons.Left)
			{
				dragOperation = Zentevik.Pronto.Editor.DragOperation.GalleryActivityBackground;
				dragCursor = MainForm.ImagesCursor; 
				dragDescription = Program.RM.GetString("ActivityBackgroundImageReplace");
			}
		}
		#endregion
	}

    /// <summary>
	/// Gallery item for a button.
	/// </summary>
	public class GalleryButton : GalleryObjectBase
	{
		private Cursor dragCursor = System.Windows.Forms.Cursors.Default;
		private string dragDescription = "Move";
		private string tooltip;
		private DragOperation dragOperation;

	    #region Constructor
        public GalleryButton(string directoryname, string normalimagefile, string hoverimagefile, string displaylabel)
			: base(directoryname, normalimagefile, hoverimagefile, displaylabel)
		{
		}
		#endregion
		
        #region Tooltiptext
        /// <summary>
        /// Same label-and-size format as the background item; the image size is read only once
        /// NormalImage is non-null.
        /// </summary>
        public override string ToolTipText
		{
			get
			{
				if (this.NormalImage != null)
				{
					tooltip = string.Format("{0}\n{1}{2}x{3}", this.Label, Program.RM.GetString("GalleryTooltipSizeString"), this.ImageSize.Width, this.ImageSize.Height);
				}
				return tooltip;
			}
		}
		#endregion

        #region Public Normal Image
        /// <summary>
        /// Both the normal and the hover image must be usable, so an item whose hover image is
        /// invalid shows as having no image.
        /// </summary>
        public override ImageSource NormalImage
		{
			get
			{
				// Normal image is only returned if the hover image is valid
				if (base.HoverImage.Valid)
					return base.NormalImage;
				else
					return null;
			}
		}
		#endregion

        #region Public Property Operations
        public override DragOperation DragOperation
		{
			get
			{
				return dragOperation;
			}
		}
		#endregion

        #region Public Property Cursor
        public override Cursor DragCursor
		{
			get
			{
				return dragCursor;
			}
			set
			{
				dragCursor = value;
			}
		}
		#endregion

        #region Public Property DragDescription
        public override string DragDescription
		{
			get
			{
				return dragDescription;
			}
		}
		#endregion

        #region SetKeyState
        public override void SetKeyState()
		{
			// With Shift held the drag replaces the images of an existing button; a plain left
			// drag inserts a new button.
			if (Control.MouseButtons == System.Windows.Forms.MouseButtons.Left
				&& Control.ModifierKeys == Keys.Shift)
			{
				dragOperation = DragOperation.GalleryButtonImageReplace;
				dragCursor = MainForm.ImagesCursor;
				dragDescription = Program.RM.GetString("ButtonImageReplace");
			}
			else if (Control.MouseButtons == System.Windows.Forms.MouseButtons.Left)
			{
				dragOperation = DragOperation.GalleryButtonInsert;
				dragCursor = MainForm.CopyCursor;
				dragDescription = Program.RM.GetString("ButtonInsert");
			}
		}
		#endregion
	}

	/// <summary>
	/// Class that holds the input arguments to initialise import gallery process
	/// </summary>
	public class ImportGalleryArgs
	{
		/// <summary>
		/// Path of the gallery file to import; null until the caller sets it.
		/// </summary>
		public string gefFilePath;
		/// <summary>
		/// False by default, meaning the import does not replace the existing gallery unless the
		/// caller asks for it.
		/// </summary>
		public bool replaceGallery;

        #region Constructor
		public ImportGalleryArgs()
		{
			gefFilePath = null;
			replaceGallery = false;
		}
		#endregion

    }
}
