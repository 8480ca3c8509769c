using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Globalization;
using System.Windows.Forms;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Controls;

namespace Zentevik.Pronto.Editor
{
    #region LibraryObjectBase

    /// <summary>
    /// This is an abstract class that represents any Pronto Library that has a FileInfo. As "library" is a new word for Pronto
    /// (coming from ProntoScript), it might not necessarily match the file formats and contents that we know and love.
    /// </summary>
    public abstract class LibraryObjectBase : IDragObject, IGalleryObject
    {

        #region LibraryVarious

        /// <summary>
        /// A slightly difficult class to describe: This is all the things that can change about a Library.
        /// </summary>
        protected class LibraryState
        {
            /// <summary>
            /// Bit flags so more than one reason can be recorded at once; Valid needs all of them
            /// clear.
            /// </summary>
            private enum InvalidFlags : short
            {
                UnexistingFile = 0x0001,
                InvalidFilename = 0x0002,
                InvalidContent = 0x0004,
            }

            private InvalidFlags invalidFlags;

            public LibraryState()
            {
                Reset();
            }

            public void Reset()
            {
                invalidFlags = 0;
            }

            public bool UnexistingFile
            {
                get
                {
                    return ((invalidFlags & InvalidFlags.UnexistingFile) == InvalidFlags.UnexistingFile);
                }
                set
                {
                    if (value)
                        invalidFlags |= InvalidFlags.UnexistingFile;
                    else
                        invalidFlags &= ~InvalidFlags.UnexistingFile;
                }
            }

            public bool InvalidFilename
            {
                get
                {
                    return ((invalidFlags & InvalidFlags.InvalidFilename) == InvalidFlags.InvalidFilename);
                }
                set
                {
                    if (value)
                        invalidFlags |= InvalidFlags.InvalidFilename;
                    else
                        invalidFlags &= ~InvalidFlags.InvalidFilename;
                }
            }

            public bool InvalidContent
            {
                get
                {
                    return ((invalidFlags & InvalidFlags.InvalidContent) == InvalidFlags.InvalidContent);
                }
                set
                {
                    if (value)
                        invalidFlags |= InvalidFlags.InvalidContent;
                    else
                        invalidFlags &= ~InvalidFlags.InvalidContent;
                }
            }

            public bool Valid
            {
                get
                {
                    return !UnexistingFile && !InvalidFilename && !InvalidContent;
                }
            }
        }

        public class LibraryVersion
        {
            private int majorNumber;
            private int minorNumber;

            /// <summary>
            /// Accepts only 1 to 3 digits, a dot, and 1 to 3 digits, so both parts are 0..999 and
            /// Int32.Parse cannot overflow. Example: "2.10" gives major 2, minor 10, and sorts
            /// after "2.9".
            /// </summary>
            public LibraryVersion(string number)
            {
                // verify that it matches a regular expression
                System.Text.RegularExpressions.Regex exp =
                    new System.Text.RegularExpressions.Regex(@"^([0-9]{1,3})\.([0-9]{1,3})$");
                System.Text.RegularExpressions.Match result = exp.Match(number);
                if (result.Success)
                {
                    string major = result.Groups[1].Value;
                    string minor = result.Groups[2].Value;
                    MajorNumber = Int32.Parse(major);
                    MinorNumber = Int32.Parse(minor);
                }
                else
                {
                    throw new ArgumentException("The string '" + number + "' doesn't meet the Library Version Number Requirements.");
                }
            }

            public int MajorNumber
            {
                get
                {
                    return majorNumber;
                }
                private set
                {
                    majorNumber = value;
                }
            }

            public int MinorNumber
            {
                get
                {
                    return minorNumber;
                }
                private set
                {
                    minorNumber = value;
                }
            }
            /// <summary>
            /// Compares major, then minor. A null argument throws NullReferenceException.
            /// </summary>
            public int CompareTo(LibraryVersion version)
            {
                if (MajorNumber > version.MajorNumber)
                    return 1;
                if (MajorNumber < version.MajorNumber)
                    return -1;
                if (MinorNumber > version.MinorNumber)
                    return 1;
                if (MinorNumber < version.MinorNumber)
                    return -1;
                return 0;
            }

            public override string ToString()
            {
                string s = string.Format("{0}.{1}", MajorNumber, MinorNumber);
                return s;
            }
        }

        #endregion LibraryVarious

        private FileInfo fileinfo;
        protected LibraryState libraryState;
        private string invalidReason;
        private LibraryVersion version;
        protected ImageSource normalImage;

        private DragOperation dragOperation;

        /// <summary>
        /// Event when this library is changed or deleted. Use this if you need to modify your view if the library changes.
        /// </summary>
        public event EventHandler<LibraryFileEventArgs> FileChangedOrDeleted;

        /// <summary>
        /// Type of the library.
        /// </summary>
        public abstract LibraryType LibraryType
        {
            get;
        }

        /// <summary>
        /// Each library type has an expectation for a particular file name extension. Some applications create user interfaces
        /// that wouldn't open non-compliant file names. This will allow your application to properly warn your users.
        /// </summary>
        /// <returns>If the filename is per spec</returns>
        public abstract bool HasValidFilename();

        /// <summary>
        /// Setup this library from a FileInfo.
        /// </summary>
        /// <param name="path">FileInfo of library.</param>
        protected LibraryObjectBase(FileInfo path)
        {
            // FileInfo is required here; the parameterless constructor marks the library
            // UnexistingFile instead.
            if (path == null)
                throw new ArgumentException("FileInfo parameter cannot be NULL.");
            libraryState = new LibraryState();
            FileInfo = path;
        }

        protected LibraryObjectBase()
        {
            libraryState = new LibraryState();
            libraryState.UnexistingFile = true;
        }

        /// <summary>
        /// FileInfo of this library, set by the constructor or by derived classes.
        /// </summary>
        public FileInfo FileInfo
        {
            get
            {
                return fileinfo;
            }
            protected set
            {
                fileinfo = value;
            }
        }

        /// <summary>
        /// The name of the file of this library.
        /// </summary>
        public string Filename
        {
            get
            {
                if (FileInfo == null)
                    return null;
                else
                    return FileInfo.Name;
            }
        }

        /// <summary>
        /// If this script is missing, then its missing. There is nothing to do. It doesn't mean
        /// that the settings file is corrupt or invalid, but that a dependancy in that file is not installed.
        /// </summary>
        public bool UnexistingFile
        {
            get
            {
                return libraryState.UnexistingFile;
            }
        }

        /// <summary>
        /// The filename does not have the extension expected for this library type.
        /// </summary>
        public bool InvalidFilename
        {
            get
            {
                return libraryState.InvalidFilename;
            }
        }

        /// <summary>
        /// This is a Library that does not meet its specification. An exception would be thrown if executed, and
        /// this library is not guarenteed to execute. You can provide information to your user in the tooltip
        /// about what is wrong with this file.
        /// </summary>
        public bool InvalidContent
        {
            get
            {
                return libraryState.InvalidContent;
            }
        }

        /// <summary>
        /// This library is according to specifications.
        /// </summary>
        public bool Valid
        {
            get
            {
                return libraryState.Valid;
            }
        }

        /// <summary>
        /// When you call CheckValidity this may have been filled in, otherwise it would be NULL.
        /// </summary>
        public string InvalidReason
        {
            get
            {
                return invalidReason;
            }
            protected set
            {
                invalidReason = value;
            }
        }

        /// <summary>
        /// The version of this Library.
        /// </summary>
        public LibraryVersion Version
        {
            get
            {
                return version;
            }
            protected set
            {
                version = value;
            }
        }

        /// <summary>
        /// Check for any validity of file contents and filename.
        /// </summary>
        public virtual void CheckValidity()
        {
        }

        /// <summary>
        /// Derived classes can override to give a meaningful tooltip.
        /// </summary>
        public virtual string TooltipText
        {
            get
            {
                if (Valid)
                    return Filename;
                return InvalidReason;
            }
        }

        /// <summary>
        /// Returns a well formatted version string that does not depend on the culture of this process.
        /// </summary>
        /// <returns></returns>
        public string FormattedVersion()
        {
            // Version is an object, not a number, so the "##0.0##" pattern does not apply and
            // ToString gives "major.minor". A null Version gives an empty string.
            string v = string.Format(CultureInfo.InvariantCulture.NumberFormat, "{0:##0.0##}", Version);
            return v;
        }

        #region IDragObject Members

        /// <summary>
        /// Only a left-button drag sets an operation and a description; any other button leaves the
        /// earlier values.
        /// </summary>
        void IDragObject.SetKeyState()
        {
            if (Control.MouseButtons == MouseButtons.Left)
            {
                dragOperation = DragOperation.LibraryInsert;
                dragDescription = Program.RM.GetString("ComponentFunctionDragOut");
            }
        }

        public DragOperation DragOperation
        {
            get
            {
                return dragOperation;
            }
        }

		private Cursor dragCursor = Cursors.Default;
        public Cursor DragCursor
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

        private string dragDescription = "";
        public string DragDescription
        {
            get
            {
                return dragDescription;
            }
        }

        #endregion

        #region IGalleryObject Members

        string IGalleryObject.Label
        {
            get
            {
                return Filename;
            }
        }

        string IGalleryObject.ToolTipText
        {
            get
            {
                return TooltipText;
            }
        }

        public virtual ImageSource NormalImage
        {
            get
            {
                return null;
            }
        }

        public virtual ImageSource HoverImage
        {
            get
            {
                return normalImage;
            }
        }

        /// <summary>
        /// If someone is going to drag this item out of the biuldup, this is the image that they will carry.
        /// </summary>
        /// <param name="zoom">This should include the user zoom level.</param>
        /// <returns></returns>
        public virtual Bitmap DragImage(int zoom)
        {
            Bitmap r = null;
            // The cast to object makes this a reference check, skipping any == operator
            // ImageSource may define.
            if ((object)NormalImage != null)
            {
				Rectangle rect = new Rectangle(new Point(0, 0), GalleryItemControl.ImageArea);
                Bitmap temp = NormalImage.Thumbnail(ref rect, true);
                if (temp != null)
                    r = temp.Clone() as Bitmap;
            }
            return r;
        }

        #endregion IGalleryObject

        #region Activate Library

        /// <summary>
        /// Derived classes can override to open the library in an external application.
        /// </summary>
        public virtual void EditInExternalApplication()
        {
        }

        #endregion Activate Library

        #region Notify change

        /// <summary>
        /// Notify that the file has been deleted. You can use the event FileChangedOrDeleted if you want to be notified when
        /// that happens.
        /// </summary>
        public virtual void NotifyDeleted()
        {
            // No subscribers means nothing happens; NotifyDeleted here only raises the event.
            if (FileChangedOrDeleted != null)
            {
                LibraryFileEventArgs args = new LibraryFileEventArgs(LibraryFileEventArgs.ChangeFlags.Deleted);
                FileChangedOrDeleted(this, args);
            }
        }

        /// <summary>
        /// Notify that the file has been changed. You can use the event FileChangedOrDeleted if you want to be notified when
        /// that happens.
        /// </summary>
        public virtual void NotifyChanged()
        {
            if (FileChangedOrDeleted != null)
            {
                LibraryFileEventArgs args = new LibraryFileEventArgs(LibraryFileEventArgs.ChangeFlags.Changed);
                FileChangedOrDeleted(this, args);
            }
        }

        #endregion Notify change
    }
    #endregion LibraryObjectBase

    #region LibraryFileEventArgs
    public class LibraryFileEventArgs : EventArgs
    {
        public enum ChangeFlags
        {
            Deleted = 0,
            Changed = 1
        }
        private ChangeFlags flags;

        public LibraryFileEventArgs(ChangeFlags flags)
        {
            WhatChanged = flags;
        }

        public ChangeFlags WhatChanged
        {
            get
            {
                return flags;
            }
            private set
            {
                flags = value;
            }
        }

        public bool Deleted
        {
            get
            {
                return (WhatChanged == ChangeFlags.Deleted);
            }
        }

        public bool Changed
        {
            get
            {
                return (WhatChanged == ChangeFlags.Changed);
            }
        }
    }
    #endregion LibraryFileEventArgs

    #region LibraryScript
    /// <summary>
    /// A library script is a script that is only a part of a ProntoScript configuration, but not
    /// the configuration itself. List items in a configuration file can actually have other libraries
    /// as components.
    /// </summary>
    public class LibraryScript : LibraryObjectBase, IGalleryObject
    {
        public enum LibraryScriptType
        {
            UnProtected = 0,
            Protected = 1
        }

        private static Collection<ImageSource> icons;

        static LibraryScript()
        {
            icons = new Collection<ImageSource>();
            Bitmap b = Zentevik.Pronto.Editor.Properties.Resources.prontoScriptLibraryThumbnail;
            ImageSource isource = new ImageSource();
            isource.FromBitmap(b);
            icons.Add(isource);
            b = Zentevik.Pronto.Editor.Properties.Resources.prontoScriptProtectedLibraryThumbnail;
            isource = new ImageSource();
            isource.FromBitmap(b);
            icons.Add(isource);
        }

        public static readonly string EXTENSION = "js";
        private string author;
        private string title;

        public LibraryScript()
            : base()
        {
        }

        public LibraryScript(FileInfo file)
            : base(file)
        {
            // Validity is checked right away, so a new LibraryScript for a missing file is marked
            // UnexistingFile, not an error.
            CheckValidity();
        }

        public LibraryScript(string path)
            : this(new FileInfo(path))
        {
        }

        /// <summary>
        /// The author of the script. Not valid until verified.
        /// </summary>
        public string Author
        {
            get
            {
                return author;
            }
            protected set
            {
                author = value;
            }
        }

        /// <summary>
        /// The title of the script. Not valid until verified.
        /// </summary>
        public string Title
        {
            get
            {
                return title;
            }
            protected set
            {
                title = value;
            }
        }

        public virtual LibraryScriptType ScriptType
        {
            get
            {
                return LibraryScriptType.UnProtected;
            }
        }

        public override LibraryType LibraryType
        {
            get
            {
                return LibraryType.Script;
            }
        }

        public override bool HasValidFilename()
        {
            return (FileInfo.Extension.Equals("." + EXTENSION,StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Opens the library in the editor configured under "LibraryEditor", or with the shell's default
        /// program when none is configured. Notepad is tried when no program is associated with the file.
        /// </summary>
        public override void EditInExternalApplication()
        {
            // Extension includes the leading dot; a file without an extension has an empty
            // Extension and is not opened.
            if (FileInfo.Extension.Equals("." + EXTENSION,StringComparison.InvariantCultureIgnoreCase))
            {
                try
                {
                    string appPath;
                    // An empty or missing setting opens the file through the shell association. Mono 6.8
                    // tries to run the file itself, so there xdg-open is started by name.
                    AppConfiguration.GetValue("LibraryEditor", out appPath);
                    if (string.IsNullOrEmpty(appPath) && Environment.OSVersion.Platform == PlatformID.Unix)
                        System.Diagnostics.Process.Start("xdg-open", FileInfo.FullName);
                    else if (string.IsNullOrEmpty(appPath))
                        System.Diagnostics.Process.Start(FileInfo.FullName);
                    else
                        System.Diagnostics.Process.Start(appPath, FileInfo.FullName);
                }
                catch (System.ComponentModel.Win32Exception exc)
                {
                    bool fail = true;
                    // Win32 error 1155 means no application is associated with the file; only then
                    // is Notepad tried.
                    if (exc.NativeErrorCode == 1155)
                    {
                        try
                        {
                            // it's possible that they use a script server that doesn't give a choice of editor.
                            // we could still give notepad options to open up this file.
                            Process.Start("notepad.exe", FileInfo.FullName);
                            fail = false;
                        }
                        catch {}
                    }
                    if ( fail )
                        MessageBox.Show("Could not find any application to edit the ProntoScript Library.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch {}
            }
        }

        /// <summary>
        /// Verify the validity of the ProntoScript based on the requirements of the library.
        /// </summary>
        public override void CheckValidity()
        {
            // This is the format we are looking for... but humans make mistakes and sometimes the * is skipped!
            // -----------------------------------------------------------------------------
            // | /*!
            // | * @title [up to 80 chars]
            // | * @version [number in form of (range: 0.0 - 999.999)
            // | * @author [up to 80 chars]
            // | * ...
            // |  */
            // -----------------------------------------------------------------------------

            System.Text.RegularExpressions.Regex exp;
            System.Text.RegularExpressions.MatchCollection results;
            // this is here so that it doesn't have to be duplicated in future editing.
            string firstGroup = "^[\\t| ]*\\*?[\\t| ]*"; // * @title <space> Hello World
            // zero or more tabs and spaces before the optional *, zero or more spaces and tabs after it
            // notice that the groups also grab whitespace.
            string lastGroup = "[\\t| ]+([a-zA-Z0-9 ,.;\\-_:/\\@]{1,80}$)"; // modified to not allow quotes and capture from 1 to 80 chars.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            libraryState.Reset();

            // Refresh makes Exists and the extension show the current state of the disk, not the
            // state cached when the FileInfo was built.
            FileInfo.Refresh(); // not sure if we are sure that filesystem has been updated or not
            if (!HasValidFilename())
            {
                sb.Append("This Library has an invalid filename.\n");
                libraryState.InvalidFilename = true;
            }

            // A missing file skips the content checks. The filename message may come first, and
            // the Substring drops the last character of the missing-file message, which has no
            // newline.
            if (!FileInfo.Exists)
            {
                libraryState.UnexistingFile = true;
                sb.Append("This Library is used in this configuration file but it is was not installed on your PC.");
                // Returns before reading, so Title, Author and Version keep any older values.
                InvalidReason = sb.ToString().Substring(0, sb.ToString().Length - 1);
                return;
            }

            bool foundOpenComment = false;
            bool foundCloseComment = false;
            int linesRead = 0;
            string foundTitle = null;
            string foundAuthor = null;
            LibraryVersion foundVersion = null;
            try
            {
                // FileShare.ReadWrite lets the file be read while an editor still holds it open.
                using (FileStream fs = FileInfo.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // header must be found in the first screen of text
                    StreamReader f = new StreamReader(fs);
                    // Only the first 100 lines are scanned; a header closed later is reported as
                    // not closed. The post-increment makes linesRead count the line about to be
                    // read.
                    while (linesRead++ < 100 && !foundCloseComment)
                    {
                        string line;
                        try
                        {
                            line = f.ReadLine();
                            if (line == null)
                                break;
                        }
                        catch (Exception exc)
                        {
                            Log.Exception(exc);
                            break;
                        }
                        if (!foundOpenComment)
                        {
                            exp = new System.Text.RegularExpressions.Regex("^/\\*\\!");
                            results = exp.Matches(line);
                            if (results.Count == 1)
                                foundOpenComment = true;
                        }
                        else
                        {
                            // A line can fill only one tag. Once a tag is found, later lines with
                            // the same tag are ignored, and the first match wins.
                            bool foundOne = false;
                            if (foundTitle == null)
                            {
                                exp = new System.Text.RegularExpressions.Regex(firstGroup + @"@title" + lastGroup, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                                results = exp.Matches(line);
                                if (results.Count == 1)
                                {
                                    foundTitle = results[0].Groups[1].ToString().Trim();
                                    foundOne = true;
                                }
                            }
                            if (foundAuthor == null && !foundOne)
                            {
                                // IgnoreCase makes "@Author" match "@author" as well.
                                exp = new System.Text.RegularExpressions.Regex(firstGroup + @"@Author" + lastGroup, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                                results = exp.Matches(line);
                                if (results.Count == 1)
                                {
                                    foundAuthor = results[0].Groups[1].ToString().Trim();
                                    foundOne = true;
                                }
                            }
                            if (foundVersion == null && !foundOne)
                            {
                                // The version needs 1 to 3 digits on each side of the dot,
                                // matching what LibraryVersion accepts, so the constructor should
                                // not throw here. Text after the number is allowed.
                                exp = new System.Text.RegularExpressions.Regex(firstGroup + @"@version[\t| ]+([0-9]{1,3}\.[0-9]{1,3}).*", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                                results = exp.Matches(line);
                                if (results.Count == 1)
                                {
                                    string versiontxt = results[0].Groups[1].ToString().Trim();
                                    try
                                    {
                                        foundVersion = new LibraryVersion(versiontxt);
                                        foundOne = true;
                                    }
                                    catch (Exception exc)
                                    {
                                        Log.Exception(exc);
                                    }
                                }
                            }
                            if (!foundOne)
                            {
                                // The closing line may have one leading space and trailing spaces
                                // only; it is checked only when the line held no tag.
                                exp = new System.Text.RegularExpressions.Regex(@"^ ?\*/ *$");
                                results = exp.Matches(line);
                                if (results.Count == 1)
                                    foundCloseComment = true;
                            }
                        }
                    }
                    // Closing the reader also closes fs; the using block then disposes an already
                    // closed stream, which is allowed.
                    f.Close();
                    f.Dispose();
                }
                if (!foundOpenComment)
                {
                    sb.Append("No header found !\n");
                    libraryState.InvalidContent = true;
                }
                else if (!foundCloseComment)
                {
                    sb.Append("Header was not closed within the first 100 lines.\n");
                    libraryState.InvalidContent = true;
                }
                else
                {
                    // InvalidReason is set to empty so the Length checks below work; the final
                    // text still comes from sb.
                    InvalidReason = "";
                    if (foundTitle == null)
                    {
                        sb.Append("No valid title tag was found.\n");
                        libraryState.InvalidContent = true;
                    }
                    if (foundAuthor == null)
                    {
                        if (InvalidReason.Length > 0)
                            InvalidReason += "\n";
                        sb.Append("No valid author tag was found.\n");
                        libraryState.InvalidContent = true;
                    }
                    if (foundVersion == null)
                    {
                        if (InvalidReason.Length > 0)
                            InvalidReason += "\n";
                        sb.Append("No valid version tag was found.\n");
                        libraryState.InvalidContent = true;
                    }
                }
                // Removes the last character of sb, the trailing newline of the last message.
                if (sb.ToString().Length > 0)
                    InvalidReason = sb.ToString().Substring(0, sb.ToString().Length - 1);
                else
                    InvalidReason = "";
                // assign values
                if (libraryState.InvalidContent == false && libraryState.UnexistingFile == false)
                {
                    Title = foundTitle;
                    Version = foundVersion;
                    Author = foundAuthor;
                }
            }
            catch (Exception exc)
            {
                Log.Exception(exc);
            }
        }

        /// <summary>
        /// Provide a detailed tooltip about this library.
        /// </summary>
        public override string TooltipText
        {
            get
            {
                if (!Valid)
                    return InvalidReason;
                StringBuilder sb = new StringBuilder();
                sb.Append("Title:\t");
                sb.Append(Title);
                sb.Append("\nVersion:\t");
                sb.Append(FormattedVersion());
                sb.Append("\nAuthor:\t");
                sb.Append(Author);
                sb.Append("\nFile:\t");
                sb.Append(FileInfo.Name);
                return sb.ToString();
            }
        }

        /// <summary>
        /// Return the title and version in a format that might be used in a list control.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return Title + " (v" + FormattedVersion() + ")";
        }

        #region Icon

        public virtual bool Protected
        {
            get
            {
                return false;
            }
        }

        string IGalleryObject.Label
        {
            get
            {
                // Shows Title, which is null until a valid header has been read.
                return Title + ", v" + FormattedVersion();
            }
        }

        public override ImageSource NormalImage
        {
            get
            {
                // Index 1 is the protected icon and index 0 the plain one, in the order the static
                // constructor adds them.
                if (Protected)
                    return icons[1];
                return icons[0];
            }
        }

        #endregion Icon

        #region State Change Notifications

        /// <summary>
        /// Validity is checked again before subscribers are told, so handlers see the updated state
        /// and reason.
        /// </summary>
        public override void NotifyDeleted()
        {
            CheckValidity();
            base.NotifyDeleted();
        }

        public override void NotifyChanged()
        {
            CheckValidity();
            base.NotifyChanged();
        }

        #endregion State Change Notifications

    } // class LibraryScript
    #endregion LibraryScript

    #region LibraryScriptProtected
    public class LibraryScriptProtected : LibraryScript
    {
        #region Data Structures
        public struct KeyIDBlock
        {
            public uint CryptKeyID;
            public uint SignatureKeyID;
        };

        /// <summary>
        /// A fixed 304-byte layout: 8 + 4 + 32 + 4 + 256 = 304, so the Size attribute matches the
        /// sum of the fields.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 304)]
        public struct SignedSymmetricKey
        {
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 8)]
            public System.Byte[] Magic;
            public System.UInt32 Version;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 32)]
            public System.Byte[] RandomKey;
            public System.UInt32 SignatureKeyID;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 256)]
            public System.Byte[] Signature;
        };
        #endregion
        #region Members
        /// <summary>
        /// "new" hides the base EXTENSION, so the base HasValidFilename would still check "js".
        /// This is why the override below is needed.
        /// </summary>
        new public static readonly string EXTENSION = "pjs";
        // header
        private static readonly byte[] _magic = { 0x00, 0x70, 0x4a, 0x73, 0x54, 0xc4, 0x16, 0x23 };
        private static readonly UInt32 _version = 0x00;
        private static readonly UInt32 _metadataType = 0x01;
        private static readonly UInt32 _keyIDType = 0x0101;
        private static readonly UInt32 _cryptedKeyType = 0x0201;
        private static readonly UInt32 _signatureType = 0x0301;
        private static readonly UInt32 _cryptedPayloadType = 0x0401;
        private static readonly UInt32 _typeEND = 0x00;
        private static readonly UInt32 _startEND = 0x00;
        private static readonly UInt32 _sizeEND = 0x00;

        // Header with default values
        private byte[] magic = _magic;
        private UInt32 version = _version;

        private UInt32 metadataType = _metadataType;
        /// <summary>
        /// 0x54 is 84, the size of the fixed header that comes before the metadata.
        /// </summary>
        private UInt32 metadataStart = 0x54;

        private UInt32 keyIDType = _keyIDType;

        private UInt32 cryptedKeyType = _cryptedKeyType;

        private UInt32 signatureType = _signatureType;

        private UInt32 cryptedPayloadType = _cryptedPayloadType;

        private UInt32 typeEND = _typeEND;
        private UInt32 startEND = _startEND;
        private UInt32 sizeEND = _sizeEND;

        private byte[] metadata;
        private KeyIDBlock keyID;
        private byte[] cryptedKey;
        private byte[] signature;
        private byte[] cryptedPayload;
        #endregion
        #region Constructors
        public LibraryScriptProtected() { }
        public LibraryScriptProtected(string path)
            : this(new FileInfo(path))
        {
        }
        public LibraryScriptProtected(FileInfo fileinfo)
            : base(fileinfo)
        {
        }
        #endregion
        #region Properties
        public byte[] Magic
        {
            get { return magic; }
            set { magic = value; }
        }
        public UInt32 PjsVersion
        {
            get { return version; }
            set { version = value; }
        }
        public UInt32 MetadataType
        {
            get { return metadataType; }
            set { metadataType = value; }
        }
        public UInt32 KeyIDType
        {
            get { return keyIDType; }
            set { keyIDType = value; }
        }
        public UInt32 CryptedKeyType
        {
            get { return cryptedKeyType; }
            set { cryptedKeyType = value; }
        }
        public UInt32 SignatureType
        {
            get { return signatureType; }
            set { signatureType = value; }
        }
        public UInt32 CryptedPayloadType
        {
            get { return cryptedPayloadType; }
            set { cryptedPayloadType = value; }
        }
        public UInt32 TypeEND
        {
            get { return typeEND; }
            set { typeEND = value; }
        }
        public UInt32 StartEND
        {
            get { return startEND; }
            set { startEND = value; }
        }
        public UInt32 SizeEND
        {
            get { return sizeEND; }
            set { sizeEND = value; }
        }
        public byte[] Metadata
        {
            get { return metadata; }
            set 
            { 
                metadata = value;
                // Layout is three length-prefixed UTF-8 strings: title, author, version, each with
                // a UInt32 byte count first. Example: 00 00 00 03 then three bytes reads as a
                // 3-byte title only if the bytes are little-endian, as BinaryReader expects.
                using (MemoryStream ms = new MemoryStream(value))
                {
                    using (BinaryReader br = new BinaryReader(ms))
                    {
                        UInt32 n;
                        System.Text.Encoding enc = System.Text.Encoding.UTF8;
                        n = br.ReadUInt32();
                        // Title and Author are not guarded; a short buffer throws out of the
                        // setter, which CheckValidity catches as invalid content.
                        Title = enc.GetString(br.ReadBytes((int)n));
                        n = br.ReadUInt32();
                        Author = enc.GetString(br.ReadBytes((int)n));
                        // A missing or badly formed version is logged and skipped, so title and
                        // author stay set while Version keeps its previous value.
                        try
                        {
                            n = br.ReadUInt32();
                            string v = enc.GetString(br.ReadBytes((int)n));
                            Version = new LibraryVersion(v);
                        }
                        catch (Exception e)
                        {
                            Log.Exception(e);
                        }
                    }
                } 
            }
        }
        public UInt32 CryptKeyID
        {
            get { return keyID.CryptKeyID; }
            set { keyID.CryptKeyID = value; }
        }
        public UInt32 SignatureKeyID
        {
            get { return keyID.SignatureKeyID; }
            set { keyID.SignatureKeyID = value; }
        }
        public byte[] CryptedKey
        {
            get { return cryptedKey; }
            set { cryptedKey = value; }
        }
        public byte[] Signature
        {
            get { return signature; }
            set { signature = value; }
        }
        public byte[] CryptedPayload
        {
            get { return cryptedPayload; }
            set { cryptedPayload = value; }
        }
        #endregion
        #region LibraryObjectBase Abstracts
        public override LibraryScriptType ScriptType
        {
            get { return LibraryScriptType.Protected; }
        }

        public override bool Protected
        {
            get { return true; }
        }

        public override bool HasValidFilename()
        {
            return (FileInfo.Extension.Equals("." + EXTENSION,StringComparison.InvariantCultureIgnoreCase));
        }

        public override void CheckValidity()
        {
            // State and reason are reset at the start so a file that has become valid no longer
            // shows old flags.
            libraryState.Reset();
            StringBuilder sb = new StringBuilder();
            try
            {
                if (!HasValidFilename())
                {
                    libraryState.InvalidFilename = true;
                    sb.Append("This Library has an invalid filename.\n");
                }
                using (Stream stream = FileInfo.OpenRead())
                {
                    using (BinaryReader binaryReader = new BinaryReader(stream))
                    {
                        #region Initialisation
                        // First, read in all the values
                        Magic = binaryReader.ReadBytes(_magic.Length);
                        PjsVersion = binaryReader.ReadUInt32();
                        MetadataType = binaryReader.ReadUInt32();
                        UInt32 metadataPos = binaryReader.ReadUInt32();
                        UInt32 metadataSize = binaryReader.ReadUInt32();
                        KeyIDType = binaryReader.ReadUInt32();
                        UInt32 cryptKeyIDPos = binaryReader.ReadUInt32();
                        // Size of the key ID block; it is not stored because the block is always
                        // two UInt32 values.
                        binaryReader.ReadUInt32(); // always 8 bytes long
                        CryptedKeyType = binaryReader.ReadUInt32();
                        UInt32 cryptedKeyPos = binaryReader.ReadUInt32();
                        UInt32 cryptedKeySize = binaryReader.ReadUInt32();
                        SignatureType = binaryReader.ReadUInt32();
                        UInt32 signaturePos = binaryReader.ReadUInt32();
                        UInt32 signatureSize = binaryReader.ReadUInt32();
                        CryptedPayloadType = binaryReader.ReadUInt32();
                        UInt32 cryptedPayloadPos = binaryReader.ReadUInt32();
                        UInt32 cryptedPayloadSize = binaryReader.ReadUInt32();
                        TypeEND = binaryReader.ReadUInt32();
                        StartEND = binaryReader.ReadUInt32();
                        // The END entry is stored but not checked by HeaderValid.
                        SizeEND = binaryReader.ReadUInt32();

                        // Second, read through all fields

                        // Metadata
                        stream.Position = metadataPos;
                        // Setting Metadata also parses Title, Author and Version from it, so this
                        // assignment fills the tooltip data.
                        Metadata = binaryReader.ReadBytes((int)metadataSize);

                        // Keys IDs
                        stream.Position = cryptKeyIDPos;
                        // The key IDs, key, signature and payload are only read to make sure the
                        // sections are there; a short read or a bad position ends in the catch-all
                        // as invalid content.
                        binaryReader.ReadUInt32();
                        binaryReader.ReadUInt32();

                        // Keys
                        stream.Position = cryptedKeyPos;
                        binaryReader.ReadBytes((int)cryptedKeySize);

                        // Signature
                        stream.Position = signaturePos;
                        binaryReader.ReadBytes((int)signatureSize);

                        // Payload
                        stream.Position = cryptedPayloadPos;

                        binaryReader.ReadBytes((int)cryptedPayloadSize);
                        #endregion
                        // Checks run only after every section was read, so a truncated file is
                        // reported through the exception path instead.
                        if (!HeaderValid)
                        {
                            libraryState.InvalidContent = true;
                            sb.Append("This Protected Library is not according to specs.\n");
                        }
                    }
                }
            }
            catch (System.IO.FileNotFoundException)
            {
                // A missing file is marked UnexistingFile instead of InvalidContent, so the
                // tooltip says the library is not installed.
                libraryState.UnexistingFile = true;
                sb.Append("This Library is used in this configuration file but it is was not installed on your PC.");
            }
            catch (System.IO.DirectoryNotFoundException)
            {
                libraryState.UnexistingFile = true;
                sb.Append("This Library is used in this configuration file but it is was not installed on your PC.");
            }
            catch
            {
                // Any other failure, such as a short read, a negative size or bad metadata, is
                // treated as a file that does not meet the format.
                libraryState.InvalidContent = true;
                sb.Append("This Protected Library is not according to specs.\n");
            }
            finally
            {
                // Update IR
                if (sb.ToString().Length > 0)
                    InvalidReason = sb.ToString().Substring(0, sb.ToString().Length - 1);
                else
                    InvalidReason = "";
            }
        }

        private bool HeaderValid
        {
            get
            {
                bool valid = true;
                // A magic array of a different length, such as one from a truncated file, counts
                // as a mismatch before any bytes are compared.
                if (Magic.Length == _magic.Length)
                {
                    for (int i = 0; i < Magic.Length; i++)
                    {
                        if (Magic[i] != _magic[i])
                        {
                            valid = false;
                            break;
                        }
                    }
                }
                else
                    valid = false;

                // Every section type and the format version must equal the values this class
                // writes; offsets and sizes are not checked here.
                return (valid && PjsVersion == _version && MetadataType == _metadataType && KeyIDType == _keyIDType && CryptedKeyType == _cryptedKeyType && SignatureType == _signatureType && CryptedPayloadType == _cryptedPayloadType);
            }
        }
        #endregion
        #region Serialisation
        public void Serialize(string path)
        {
            using (Stream s = File.Open(path, FileMode.Create))
            {
                using (BinaryWriter bw = new BinaryWriter(s))
                {
	                UInt32 metadataOffset, keyIDOffset, cryptedKeyOffset, signatureOffset;

	                // Remainder of the metadata end offset modulo 4, used to pad the metadata
	                // section to a 4-byte boundary. Example: metadataStart 0x54 (84) plus 10 bytes
	                // of metadata ends at 94, 94 % 4 = 2, so 2 zero bytes follow and the key ID
	                // block starts at 96.
	                uint nbBytes = (uint)((uint)metadataStart + Metadata.Length) % 4;

	                // Remove padding of metadata section
	                metadataOffset =  metadataStart + (UInt32)Metadata.Length;
	                if (nbBytes > 0) {
	                  // Only pad when not already aligned; with nbBytes 0 adding 4 - 0 would
	                  // insert four needless bytes.
	                  metadataOffset += 4 - nbBytes;
	                }

	                // Add n bytes KeyIDBlock
	                keyIDOffset = metadataOffset;
	                // The key ID block is two UInt32 values, CryptKeyID then SignatureKeyID, so it
	                // always spans 8 bytes.
	                keyIDOffset += 8;

	                // Add n bytes crypted key
	                cryptedKeyOffset = keyIDOffset + (UInt32)CryptedKey.Length;

	                // Add n bytes Signature
	                signatureOffset = cryptedKeyOffset + (UInt32)Signature.Length;

					// Main header
                    bw.Write(Magic);
                    bw.Write(PjsVersion);

                    // Metadata section
                    bw.Write(MetadataType);
                    // The metadata always starts at metadataStart, directly after the fixed
                    // header: 8 magic bytes plus 19 UInt32 fields is 84 bytes, which is 0x54.
                    // Adding or removing a header field would need this value changed too.
                    bw.Write(metadataStart); // doesn't change
                    // Metadata.Length is an int, so BinaryWriter writes 4 bytes, the same width as
                    // the UInt32 that CheckValidity reads back.
                    bw.Write(Metadata.Length);

                    // KeyIDBlock section
                    bw.Write(KeyIDType);
                    // Each section entry is written as type, start offset, size. The key ID block
                    // starts at the aligned end of the metadata, not right after the metadata
                    // bytes.
                    bw.Write(metadataOffset);
                    // The literal 8 is an int and is written as 4 bytes; CheckValidity skips this
                    // field on read.
                    bw.Write(8); // always 64bits in size

					// Crypted key section
                    bw.Write(CryptedKeyType);
                    bw.Write(keyIDOffset);
                    bw.Write(CryptedKey.Length);

					// Signature section
                    bw.Write(SignatureType);
                    // Offsets for the key, signature and payload sections come straight from
                    // adding lengths, so those sections are only padded to 4 bytes if the lengths
                    // before them are multiples of 4.
                    bw.Write(cryptedKeyOffset);
                    bw.Write(Signature.Length);

                    // Payload section
                    bw.Write(CryptedPayloadType);
                    bw.Write(signatureOffset);
                    bw.Write(CryptedPayload.Length);

                    // END section
                    bw.Write(TypeEND);
                    bw.Write(StartEND);
                    bw.Write(SizeEND);

					// The stream is at metadataStart here only while the header layout stays 84
					// bytes; the padding loops below write zeros until each precomputed offset is
					// reached.
					bw.Write(Metadata);

					// Add padding zero for added 4bytes alignment
					while (bw.BaseStream.Position < metadataOffset) {
					  bw.Write((byte)0);
					}

                    bw.Write(keyID.CryptKeyID);
                    bw.Write(keyID.SignatureKeyID);

					// Add padding zero for added 4bytes alignment
				    while (bw.BaseStream.Position < keyIDOffset) {
						bw.Write((byte)0);
					}

					bw.Write(CryptedKey);

					// Add padding zero for added 4bytes alignment
				    while (bw.BaseStream.Position < cryptedKeyOffset) {
						bw.Write((byte)0);
					}

					bw.Write(Signature);

					// Add padding zero for added 4bytes alignment
				    while (bw.BaseStream.Position < signatureOffset) {
						bw.Write((byte)0);
					}

					bw.Write(CryptedPayload);

                    // The FileInfo is set only after every byte is written, so it points at the
                    // new file only when serialisation did not throw.
                    FileInfo = new FileInfo(path);
                }
            }
        }
        #endregion
    }
    #endregion LibraryScriptProtected
}
