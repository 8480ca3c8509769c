namespace Zentevik.Pronto.Editor
{
	#region Using Directives

	using System.ComponentModel;
	using System.Drawing.Printing;
	using System.IO;
	using System.IO.Compression;
	using System.Runtime.Remoting;
	using System.Runtime.Remoting.Lifetime;
	using System.Security;
	using System.Security.Cryptography;
	using System.Security.Cryptography.X509Certificates;
	using System.ServiceProcess;
	using System.Threading;
	using System.Windows.Forms;
	using System.Xml.Serialization;

	using WeifenLuo.WinFormsUI.Docking;

	#endregion

	/// <summary>
	/// Main ProntoEdit application program.
	/// </summary>
	public partial class MainForm : Form
	{
		#region Fields

		/// <summary>Clipboard.</summary>
		private static Clipboard clipboard = null;

		/// <summary>View Manager.</summary>
		private static ViewManager viewManager = null;

		/// <summary>Gallery Manager.</summary>
		private static GalleryManager galleryManager = null;

		/// <summary>Script Manager.</summary>
		private static ProntoScriptManager scriptManager = null;

		/// <summary>Library Manager.</summary>
		private static LibraryManager libraryManager = null;

		/// <summary>Cursor for item delete and move operations.</summary>
		public static Cursor FunctionCursor = null;

		/// <summary>Cursor for Replace funtion selected jumps with other functions or pages.</summary>
		public static Cursor JumpsCursor = null;

		/// <summary>Cursor for delay operations.</summary>
		public static Cursor DelayCursor = null;

		/// <summary>Cursor for Actions operations.</summary>
		public static Cursor ActionsCursor = null;

		/// <summary>Cursor for Images operations.</summary>
		public static Cursor ImagesCursor = null;

		/// <summary>Cursor for Replace operations.</summary>
		public static Cursor ReplaceCursor = null;

		/// <summary>Cursor for copy operations.</summary>
		public static Cursor CopyCursor = null;

		/// <summary>Cursor for move operations.</summary>
		public static Cursor MoveCursor = null;

		/// <summary>Cursor for no drop operations.</summary>
		public static Cursor NoDropCursor = null;

		/// <summary>Cursor for Replace Delay operations.</summary>
		public static Cursor ReplaceDelayCursor = null;

		/// <summary>Cursor for Replace all Functions with selected Function operations.</summary>
		public static Cursor ReplaceFunctionCursor = null;

		/// <summary>Cursor for Replace Jump dops with selected Fucntion/jump operations.</summary>
		public static Cursor ReplaceJumpsCursor = null;

		/// <summary>Singleton Instance of object that is instantiated on first use.</summary>
		private static MainForm instance = null;

		/// <summary>Lock use when creating instance singleton third mutex.</summary>
		private static object instanceLock = new object();

		/// <summary>What to open on startup.</summary>
		public static StartWith startWith = StartWith.NewFile;

		/// <summary>Types of StartWiths available:
		/// Open a new file, open a specific File, open a Qsw, or open a file dialog.
		/// </summary>
		public enum StartWith
		{
			/// <summary>New file.</summary>
			NewFile,

			/// <summary>Open specific file.</summary>
			File,

			/// <summary>Open Qsw.</summary>
			QSW,

			/// <summary>Open File Dialog.</summary>
			AdvancedFileOpenDialog,
		}

		#endregion
	}
}
