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

	using Database;
	using Database.Databases.ProntoConfiguration;

	using Org.BouncyCastle.Asn1;
	using Org.BouncyCastle.Asn1.X9;
	using Org.BouncyCastle.Crypto.Parameters;

	using WeifenLuo.WinFormsUI.Docking;

	using Application = Zentevik.Controls.Application;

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

		/// <summary>Types of Save available, save, or save as.</summary>
		protected enum SaveType
		{
			/// <summary>Save.</summary>
			Save,
			
			/// <summary>Save As.</summary>
			SaveAs,
		}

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

		#region Properties

		/// <summary>Gets View Manager.</summary>
		public static ViewManager ViewManager
		{
			// The value is static, so every MainForm and every caller shares one view manager
			// rather than one per window.
			get
			{
				// The backing field starts as null and this getter never creates it, so callers
				// get null until it has been assigned and must check for that.
				return viewManager;
			}
		}

		/// <summary>Gets Gallery Manager.</summary>
		public static GalleryManager GalleryManager
		{
			get
			{
				// Like the other managers, this returns the static field as it stands: no lazy
				// creation and no use of instanceLock, so a read racing the assignment on another
				// thread may still see null.
				return galleryManager;
			}
		}

		/// <summary>Gets Library Manager.</summary>
		public static LibraryManager LibraryManager
		{
			get
			{
				// Null until the static field is set; the property has no setter, so the manager
				// can only be replaced from inside MainForm.
				return libraryManager;
			}
		}

		/// <summary>Clipboard.</summary>
		public static Clipboard Clipboard
		{
			// Returns the one shared clipboard, so a copy made in one place can be pasted anywhere
			// in the application; it is null until assigned.
			get
			{
				// The static Clipboard property has the same name as its type, so inside MainForm
				// an unqualified Clipboard member access binds to this property; to reach the
				// Windows Forms clipboard, qualify it as System.Windows.Forms.Clipboard.
				return clipboard;
			}
		}

		#endregion
	}
}
