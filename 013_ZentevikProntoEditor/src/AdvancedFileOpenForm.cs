/*
 * Shows a modal picker that lists files matching a filter under a projects directory as a
 * two-level tree. Each immediate subdirectory becomes a group holding every matching file in its
 * subtree, and matching files directly in the top directory go under an "Others" group. Each file
 * node's Name holds its full path, and its Tag holds a FileDetails record. Expanding a group reads
 * each file's zip comment once to fill that record and choose an icon. Selecting a file shows its
 * details and extracts an embedded preview.png once. The caller reads FileName after an OK result.
 */
using System;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Windows.Forms;

using ICSharpCode.SharpZipLib.Zip;

using Zentevik.Pronto.Common;

namespace Zentevik.Pronto.Editor
{
    public class AdvancedFileOpenForm : Form
    {
        /// <summary>
        /// Full path of the selected file node; selecting a group node resets it to an empty
        /// string, and it stays null until the first selection.
        /// </summary>
        private String selectedfile;
        private String projectdir;
        private String filefilter;

        public String FileName
        {
            get { return this.selectedfile; }
        }

        public String ProjectsDirectory
        {
            get { return this.projectdir; }
        }

        public String FileFilter
        {
            get { return this.filefilter; }
            set { this.filefilter = value; }
        }

        /// <summary>
        /// Per-file record stored in a file node's Tag; the two flags make the comment parse and
        /// the preview extraction run at most once per node.
        /// </summary>
        public class FileDetails : System.IDisposable
        {
            public String FileName;
            public String LastModified;
            public String FileSize;
            public String ProntoType;
            public String MyDbVersion;
            public String UserComments;
            public ImageSource Preview;
            public bool   PreviewParsed;
            public bool   DetailsParsed;

            #region IDisposable Members

            /// <summary>
            /// Releases only the cached preview image and clears the reference, so a second call
            /// does nothing.
            /// </summary>
            public void Dispose()
            {
                if (this.Preview != null)
                {
                    this.Preview.Dispose();
                    this.Preview = null;
                }
            }

            #endregion
        }

        /// <summary>
        /// Result of GetXcfType: "004.000" maps to PEP1, "005.000" maps to PEP2, and anything else,
        /// including null, maps to Invalid.
        /// </summary>
        public enum XcfType
        {
            Invalid = 0,
            PEP1    = 1,
            PEP2    = 2,
        }

        /// <summary>
        /// Slot positions in the array returned by ParseComments. The Version slot only chooses the
        /// node icon and is not copied into FileDetails.
        /// </summary>
        public enum FileDetailsIndex
        {
            ProntoType = 0,
            Version    = 1,
            MyDb       = 2,
            Comment    = 3,
        }

        /// <summary>
        /// Both arguments are checked after InitializeComponent, and the tree is filled straight
        /// away, so the controls must already exist before LoadFiles runs.
        /// </summary>
        public AdvancedFileOpenForm(String directory, String filter)
        {
            this.InitializeComponent();

            if (String.IsNullOrEmpty(directory))
            {
                throw new ArgumentNullException();
            }

            if (String.IsNullOrEmpty(filter))
            {
                throw new ArgumentNullException();
            }

            this.projectdir = directory;
            this.filefilter = filter;
            this.LoadFiles();
        }

        #region private UI handlers

        /// <summary>
        /// With a file selected, this closes the dialog with OK. With a group selected,
        /// selectedfile is empty, so the group is expanded instead, which triggers the lazy comment
        /// parse.
        /// </summary>
        private void buttonOpen_Click(object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty(this.selectedfile))
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }

            TreeNode node = this.FileTree.SelectedNode;
            if ((node != null) && (node.Level == 0))
            {
                node.Expand();
            }
        }

        /// <summary>
        /// Group nodes have Level 0 and leave FileName empty. File nodes supply their full path,
        /// which ParseDirectory stored in Name.
        /// </summary>
        private void treeViewFileList_AfterSelect(object sender, TreeViewEventArgs e)
        {
            this.selectedfile = "";

            if (e.Node.Level != 0)
            {
                this.selectedfile = e.Node.Name;
            }

            this.DisplayFileDetails(e.Node);
            this.DisplayPreviewImage(e.Node);
        }

        private void FileTree_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // Image index 4 marks an expanded group; BeforeCollapse and ParseDirectory set it back
            // to 3.
            e.Node.ImageIndex         = 4;
            e.Node.SelectedImageIndex = 4;

            // check if we've already parsed comments
            if (e.Node.Nodes.Count < 1)
            {
                return;
            }

            FileDetails details;
            details = e.Node.Nodes[0].Tag as FileDetails;
            if (details == null)
            {
                return;
            }

            if (details.DetailsParsed == true)
            {
                return;
            }

            // parse out our Pronto comments
            foreach (TreeNode node in e.Node.Nodes)
            {
                details = node.Tag as FileDetails;
                if (details == null)
                {
                    continue;
                }

                // A missing key or an unreadable archive leaves its slot null, so the matching
                // detail field stays null.
                String[] tmpcomm = this.ParseComments(node.Name);
                details.ProntoType      = tmpcomm[(int)FileDetailsIndex.ProntoType];
                details.MyDbVersion     = tmpcomm[(int)FileDetailsIndex.MyDb];
                details.UserComments    = tmpcomm[(int)FileDetailsIndex.Comment];
                details.DetailsParsed   = true;

                XcfType type = this.GetXcfType(tmpcomm[(int)FileDetailsIndex.Version]);
                if (type == XcfType.PEP1)
                {
                    node.ImageIndex = 1;
                    node.SelectedImageIndex = 1;
                }
                else if (type == XcfType.PEP2)
                {
                    node.ImageIndex = 2;
                    node.SelectedImageIndex = 2;
                }
                else
                {
                    node.ImageIndex = 0;
                    node.SelectedImageIndex = 0;
                }
            }
        }

        private void FileTree_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
            e.Node.ImageIndex = 3;
            e.Node.SelectedImageIndex = 3;
        }

        private void FileTree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Double-clicking accepts only a file node with a non-empty path; double-clicking a
            // group just lets the tree expand or collapse it.
            if (e.Button == MouseButtons.Left && this.FileTree.SelectedNode.Level != 0 && !String.IsNullOrEmpty(e.Node.Name))
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        #endregion

        /// <summary>
        /// If the directory is missing or cannot be listed, the result is set to Abort and the tree
        /// stays empty.
        /// </summary>
        private void LoadFiles()
        {
            if (Directory.Exists(this.projectdir) == false)
            {
                this.DialogResult = DialogResult.Abort;
                return;
            }

            DirectoryInfo[] dirs;
            DirectoryInfo   topdir;
            
            try
            {
                topdir = new DirectoryInfo(this.projectdir);
                dirs   = topdir.GetDirectories();
            } 
            catch
            {
                this.DialogResult = DialogResult.Abort;
                return;
            }

            // Sums the matched files across all groups; for example, 3 files in subfolders plus 1
            // loose file gives "My Projects [4 Projects]".
            Int32 cnt = 0;
            foreach (DirectoryInfo dir in dirs)
            {
                cnt += this.ParseDirectory(dir, dir.Name, true);
            }

            // The top directory is searched without recursion, so files inside subfolders are
            // counted only once, under their own group.
            cnt += this.ParseDirectory(topdir, "Others", false);
            this.FileListTitle.Text = this.GetDirTitle("My Projects", cnt);
        }

        /// <summary>
        /// Returns how many files matched. A group node is added only when that count is above
        /// zero, and any listing error is treated as zero files.
        /// </summary>
        private Int32 ParseDirectory(DirectoryInfo dir, String text, bool recurse)
        {
            FileInfo[] fileList = null;
            try
            {
                if (recurse == true)
                {
                    fileList = dir.GetFiles(this.FileFilter, SearchOption.AllDirectories);
                }
                else
                {
                    fileList = dir.GetFiles(this.FileFilter);
                }
            }
            catch
            {
                return (0);
            }

            if (fileList.Length <= 0)
            {
                return (0);
            }
            
            // Group Name holds the full directory path; the visible text is the folder name, or
            // "Others" for the top directory.
            TreeNode dirNode  = new TreeNode();
            dirNode.Name                = dir.FullName;
            dirNode.ToolTipText         = dir.FullName;
            dirNode.Text                = text;
            dirNode.ImageIndex          = 3;
            dirNode.SelectedImageIndex  = 3;

            this.SortFiles(fileList);

            foreach (FileInfo xcfFile in fileList)
            {
                TreeNode childNode  = new TreeNode(xcfFile.Name);
                childNode.ToolTipText = xcfFile.Name;
                childNode.Name        = xcfFile.FullName;
                
                FileDetails details = new FileDetails();
                details.FileName     = xcfFile.Name;
                // LastModified and FileSize are filled here. The zip-comment fields wait until the
                // group is first expanded.
                details.LastModified = xcfFile.LastWriteTime.ToLongDateString();
                details.FileSize     = this.GetFileSizeInMB(xcfFile.Length);
                childNode.Tag        = details;
                dirNode.Nodes.Add(childNode);
            }
            this.FileTree.Nodes.Add(dirNode);
            
            return (fileList.Length);
        }

        #region Xcf-file-related methods

        /// <summary>
        /// Sorts in place by file name using culture-aware CompareTo. It swaps whenever a later
        /// item compares lower, so ["b","c","a"] becomes ["a","c","b"] after the first outer pass
        /// and ["a","b","c"] after the second. Cost grows with the square of the count.
        /// </summary>
        private void SortFiles(FileInfo[] xcfFiles)
        {
            FileInfo tmp = null;
            int cnt1 = 0;
            int cnt2 = 0;
            
            for (cnt1 = 0; cnt1 < xcfFiles.Length - 1; cnt1++)
            {
                for (cnt2 = cnt1 + 1; cnt2 < xcfFiles.Length; cnt2++)
                {
                    if (xcfFiles[cnt1].Name.CompareTo(xcfFiles[cnt2].Name) > 0)
                    {
                        tmp = xcfFiles[cnt1];
                        xcfFiles[cnt1] = xcfFiles[cnt2];
                        xcfFiles[cnt2] = tmp;
                    }
                }
            }
        }

        /// <summary>
        /// Chooses singular or plural: a count of 1 gives "[1 Project]", while 0 or 2 give "[0
        /// Projects]" or "[2 Projects]".
        /// </summary>
        private String GetDirTitle(String dirName, int projectCount)
        {
            System.Text.StringBuilder strBld = new System.Text.StringBuilder(dirName);

            strBld.Append(" [");
            strBld.Append(projectCount);
            if(projectCount == 1)
            {
                strBld.Append(" Project]");
            }
            else
            {
                strBld.Append(" Projects]");
            }

            return strBld.ToString();
        }


        /// <summary>
        /// Needs an exact, case-sensitive string match; "4.0" or "004.000 " with a trailing space
        /// both give Invalid.
        /// </summary>
        private XcfType GetXcfType(String version)
        {
            XcfType type = XcfType.Invalid;
            if(version != null)
            {
                if (version.CompareTo("004.000") == 0)
                {
                    type = XcfType.PEP1;
                }
                else if (version.CompareTo("005.000") == 0)
                {
                    type = XcfType.PEP2;
                }
            }
            return type;
        }

        #endregion
        
        #region Display/Parse methods
        
        /// <summary>
        /// Shows the cached preview if one exists; otherwise it reads preview.png from the archive,
        /// with a non-file node clearing the preview area.
        /// </summary>
        private void DisplayPreviewImage(TreeNode node)
        {
            FileDetails details = node.Tag as FileDetails;
            if (details == null)
            {
                this.ImagePreviewControl.ImageSource = null;
                this.ImagePreviewControl.ShowText = false;
                this.ImagePreviewControl.Refresh();
                return;
            }

            if (details.PreviewParsed)
            {
                this.ImagePreviewControl.ImageSource = details.Preview;
                this.ImagePreviewControl.ShowText = true;
                this.ImagePreviewControl.Refresh();
                return;
            }

            // Set before the attempt so that a file with no preview, or a failed read, is not
            // reopened on later selections.
            details.PreviewParsed = true;
            if (!String.IsNullOrEmpty(node.Name))
            {
                FileStream FILE_INPUTXCF = null;
                ZipInputStream zipStream = null;
                MemoryStream memStream   = null;
                ZipFile zipFile          = null;
                try
                {
                    zipFile = new ZipFile(node.Name);
                    // The ZipFile is used only to find the entry's index and is closed right away;
                    // the data is then read sequentially by index.
                    Int32 entry = zipFile.FindEntry("preview.png", true);
                    zipFile.Close();
                    if (entry != -1)
                    {
                        // Reopens the archive through FileName, which the AfterSelect handler set
                        // to this node's path just before this call.
                        FILE_INPUTXCF = new FileStream(this.FileName, FileMode.Open, FileAccess.Read);
                        zipStream = new ZipInputStream(FILE_INPUTXCF);
                        // Runs entry+1 times, so for index 2 it steps past entries 0 and 1 and
                        // stops on entry 2.
                        for (Int32 count = 0; count <= entry; count++)
                        {
                            zipStream.GetNextEntry();
                        }

                        memStream = new MemoryStream((Int32)zipStream.Length);
                        Int32 nRead;
                        Byte[] data = new Byte[2048];
                        while ((nRead = zipStream.Read(data, 0, data.Length)) > 0)
                        {
                            memStream.Write(data, 0, nRead);
                        }
                        // Rewinds the buffered bytes so FromStream decodes from the start of the
                        // image.
                        memStream.Position = 0;
                        details.Preview = new ImageSource();
                        details.Preview.FromStream(memStream);
                        this.ImagePreviewControl.ImageSource = details.Preview;
                    }
                } 
                catch
                {
                }
                finally
                {
                    if (zipFile != null)
                    {
                        zipFile.Close();
                    }
                    if (memStream != null)
                    {
                        memStream.Close();
                    }
                    if (zipStream != null)
                    {
                        zipStream.Close();
                    }
                    if (FILE_INPUTXCF != null)
                    {
                        FILE_INPUTXCF.Close();
                    }
                    // Only a valid decoded image is displayed; otherwise the control shows its
                    // default text, because ShowText is set to true below.
                    if ((details.Preview != null) && (details.Preview.Valid))
                    {
                        this.ImagePreviewControl.ImageSource = details.Preview;
                    }
                    else
                    {
                        this.ImagePreviewControl.ImageSource = null;
                    }
                    this.ImagePreviewControl.ShowText = true;
                    this.ImagePreviewControl.Refresh();
                }
            }
        }

        /// <summary>
        /// A node without FileDetails, such as a group, blanks every field. Zip-comment fields can
        /// appear empty until the parent group's expand handler has filled them.
        /// </summary>
        private void DisplayFileDetails(TreeNode node)
        {
            FileDetails details = node.Tag as FileDetails;
            if (details == null)
            {
                this.FileDetailsControl.FileName = "";
                this.FileDetailsControl.LastModified = "";
                this.FileDetailsControl.FileSize = "";
                this.FileDetailsControl.ProntoType = "";
                this.FileDetailsControl.MyDbVersion = "";
                this.FileDetailsControl.UserComments = "";
            }
            else
            {
                this.FileDetailsControl.FileName = details.FileName;
                this.FileDetailsControl.LastModified = details.LastModified;
                this.FileDetailsControl.FileSize = details.FileSize;
                this.FileDetailsControl.ProntoType = details.ProntoType;
                this.FileDetailsControl.MyDbVersion = details.MyDbVersion;
                this.FileDetailsControl.UserComments = details.UserComments;
            }
            this.FileDetailsControl.Refresh();
        }

        /// <summary>
        /// Divides by 1048576; for example, 1572864 bytes gives 1.5. "F" uses the culture's default
        /// number of decimals, so this is typically "1.50  MB", with two spaces before the unit.
        /// </summary>
        private String GetFileSizeInMB(long size)
        {
            Double sizeInMB = ((Double)size) / (1024 * 1024);
            return String.Format("{0:F}  MB", sizeInMB);
        }

        /// <summary>
        /// Returns four slots, and any key that is absent stays null. The whole comment is split
        /// into lines, each line is split at its first colon into a key and a value, and "Type:Foo"
        /// puts "Foo" into slot 0.
        /// </summary>
        private String[] ParseComments(String filename)
        {
            String[] comments = new String[4];  // pronotype, pepversion, mydbversion, user-comment
            ZipFile zipFile = null;
            
            try 
            {
                // the pep editor stores user settings in the zip-comment of any xcf-file it creates
                // parse our type and version from that.
                zipFile = new ZipFile(filename);
                String fullcomment = zipFile.ZipFileComment;
                
                String[] sep1 = new String[] { "\n", "\r\n" };
                Char[]   sep2 = new Char[] { ':' };
                
                String[] zipcomments = fullcomment.Split(sep1, StringSplitOptions.RemoveEmptyEntries);
                for (Int32 cnt = 0; cnt < zipcomments.Length; cnt++)
                {
                    // A limit of 2 keeps colons inside the value intact, so "Comments:a:b" yields
                    // "a:b".
                    String[] comment = zipcomments[cnt].Split(sep2, 2, StringSplitOptions.None);
                    if (comment[0].CompareTo("Type") == 0)
                    {
                        comments[(int)FileDetailsIndex.ProntoType] = comment[1];
                    }
                    if (comment[0].CompareTo("Version") == 0)
                    {
                        comments[(int)FileDetailsIndex.Version] = comment[1];
                    }
                    if (comment[0].CompareTo("MyDb") == 0)
                    {
                        comments[(int)FileDetailsIndex.MyDb] = comment[1];
                    }
                    if (comment[0].CompareTo("Comments") == 0)
                    {
                        // With exactly four lines, the comment is one line. Otherwise every later
                        // line is appended with a trailing newline, so the lines "Comments:x" and
                        // "y" in a five-line comment give "x\ny\n".
                        if (zipcomments.Length == 4)
                        {
                            comments[(int)FileDetailsIndex.Comment] = comment[1];
                        }
                        else
                        {
                            // multi-line issue
                            String comlist = comment[1] + '\n';
                            for (int count = cnt+1; count < zipcomments.Length; count++)
                            {
                                comlist += zipcomments[count] + '\n';
                            }
                            comments[(int)FileDetailsIndex.Comment] = comlist;
                        }
                    }
                }
                
            }
            catch
            {
            }
            finally
            {
                if (zipFile != null) 
                {
                    zipFile.Close();
                }
            }

            return comments;
        }
        #endregion
        
        #region Windows Form Designer generated code

        /// <summary>
        /// Runs after the constructor, so resource strings replace the designer's default texts
        /// before the dialog is shown.
        /// </summary>
        private void AdvancedFileOpenForm_Load(object sender, EventArgs e)
        {
            this.SetUIText();
        }

        private void SetUIText()
        {
            ResourceManager rm = Program.RM;

            this.Text = rm.GetString("AdvancedFileOpenFormText");

            // Buttons
            this.buttonCancel.Text     = rm.GetString("buttonCancelText");
            this.buttonClassicView.Text = rm.GetString("buttonClassicViewText");
            this.buttonOpen.Text       = rm.GetString("buttonOpenText");

            // FileDetailsControl
            this.FileDetailsControl.CommentTitle = rm.GetString("FileDetailsControlCommentTitle");
            this.FileDetailsControl.MyDbTitle    = rm.GetString("DatabaseVersionControlDefaultText");

            // ImagePreviewControl
            this.ImagePreviewControl.Text        = rm.GetString("ImagePreviewControlText");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Wires the tree's four handlers and the image list whose indices the handlers use: 0 to 2
        /// are file icons and 3 to 4 are group icons. Cancel and the hidden classic-view button
        /// close the dialog through their DialogResult values of Cancel and Abort. Enter triggers
        /// the Open handler as the AcceptButton.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdvancedFileOpenForm));
            this.FileTree = new System.Windows.Forms.TreeView();
            this.FolderImages = new System.Windows.Forms.ImageList(this.components);
            this.buttonClassicView = new System.Windows.Forms.Button();
            this.buttonOpen = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.FileListTitle = new System.Windows.Forms.Label();
            this.ImagePreviewControl = new Zentevik.Pronto.Editor.FileImagePreview();
            this.FileDetailsControl = new Zentevik.Pronto.Editor.FileDetailsPane();
            this.SuspendLayout();
            // 
            // FileTree
            // 
            this.FileTree.BackColor = System.Drawing.Color.WhiteSmoke;
            this.FileTree.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.FileTree.FullRowSelect = true;
            this.FileTree.HideSelection = false;
            this.FileTree.ImageIndex = 0;
            this.FileTree.ImageList = this.FolderImages;
            this.FileTree.Indent = 19;
            this.FileTree.Location = new System.Drawing.Point(18, 47);
            this.FileTree.Name = "FileTree";
            this.FileTree.SelectedImageIndex = 0;
            this.FileTree.ShowLines = false;
            this.FileTree.ShowNodeToolTips = true;
            this.FileTree.Size = new System.Drawing.Size(208, 466);
            this.FileTree.TabIndex = 1;
            this.FileTree.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.FileTree_NodeMouseDoubleClick);
            this.FileTree.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.FileTree_BeforeExpand);
            this.FileTree.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.FileTree_BeforeCollapse);
            this.FileTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewFileList_AfterSelect);
            // 
            // FolderImages
            // 
            this.FolderImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("FolderImages.ImageStream")));
            this.FolderImages.TransparentColor = System.Drawing.Color.Transparent;
            this.FolderImages.Images.SetKeyName(0, "fileIconGray.png");
            this.FolderImages.Images.SetKeyName(1, "fileIconGray.png");
            this.FolderImages.Images.SetKeyName(2, "fileIcon.png");
            this.FolderImages.Images.SetKeyName(3, "fileOpen.png");
            this.FolderImages.Images.SetKeyName(4, "fileOpen.png");
            // 
            // buttonClassicView
            // 
            this.buttonClassicView.DialogResult = System.Windows.Forms.DialogResult.Abort;
            this.buttonClassicView.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonClassicView.Location = new System.Drawing.Point(18, 538);
            this.buttonClassicView.Name = "buttonClassicView";
            this.buttonClassicView.Size = new System.Drawing.Size(135, 23);
            this.buttonClassicView.TabIndex = 2;
            this.buttonClassicView.Text = "Switch to Classic View";
            this.buttonClassicView.UseVisualStyleBackColor = true;
            this.buttonClassicView.Visible = false;
            // 
            // buttonOpen
            // 
            this.buttonOpen.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonOpen.Location = new System.Drawing.Point(456, 538);
            this.buttonOpen.Name = "buttonOpen";
            this.buttonOpen.Size = new System.Drawing.Size(75, 23);
            this.buttonOpen.TabIndex = 3;
            this.buttonOpen.Text = "Open";
            this.buttonOpen.UseVisualStyleBackColor = true;
            this.buttonOpen.Click += new System.EventHandler(this.buttonOpen_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonCancel.Location = new System.Drawing.Point(550, 538);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // FileListTitle
            // 
            this.FileListTitle.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(132)))), ((int)(((byte)(135)))), ((int)(((byte)(168)))));
            this.FileListTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.FileListTitle.ForeColor = System.Drawing.Color.White;
            this.FileListTitle.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.FileListTitle.Location = new System.Drawing.Point(18, 23);
            this.FileListTitle.Name = "FileListTitle";
            this.FileListTitle.Padding = new System.Windows.Forms.Padding(6, 4, 0, 0);
            this.FileListTitle.Size = new System.Drawing.Size(208, 24);
            this.FileListTitle.TabIndex = 8;
            // 
            // ImagePreviewControl
            // 
            this.ImagePreviewControl.BackColor = System.Drawing.Color.White;
            this.ImagePreviewControl.BorderColor = System.Drawing.SystemColors.ControlDark;
            this.ImagePreviewControl.BorderWidth = 1;
            this.ImagePreviewControl.DefaultText = "No Preview Image Available";
            this.ImagePreviewControl.ImageSource = null;
            this.ImagePreviewControl.Location = new System.Drawing.Point(233, 121);
            this.ImagePreviewControl.Name = "ImagePreviewControl";
            this.ImagePreviewControl.ShowText = false;
            this.ImagePreviewControl.Size = new System.Drawing.Size(392, 392);
            this.ImagePreviewControl.TabIndex = 7;
            this.ImagePreviewControl.Text = "imagePreview1";
            // 
            // FileDetailsControl
            // 
            this.FileDetailsControl.BackColor = System.Drawing.Color.WhiteSmoke;
            this.FileDetailsControl.BorderColor = System.Drawing.SystemColors.ControlDark;
            this.FileDetailsControl.BorderWidth = 1F;
            this.FileDetailsControl.CommentTitle = "Comments:";
            this.FileDetailsControl.FileName = "";
            this.FileDetailsControl.FileSize = "";
            this.FileDetailsControl.LastModified = "";
            this.FileDetailsControl.Location = new System.Drawing.Point(233, 23);
            this.FileDetailsControl.MyDbTitle = "My Database Build ";
            this.FileDetailsControl.MyDbVersion = null;
            this.FileDetailsControl.Name = "FileDetailsControl";
            this.FileDetailsControl.ProntoType = "";
            this.FileDetailsControl.Size = new System.Drawing.Size(392, 100);
            this.FileDetailsControl.TabIndex = 6;
            this.FileDetailsControl.UserComments = "";
            // 
            // AdvancedFileOpenForm
            // 
            this.AcceptButton = this.buttonOpen;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(644, 587);
            this.Controls.Add(this.FileListTitle);
            this.Controls.Add(this.ImagePreviewControl);
            this.Controls.Add(this.FileTree);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOpen);
            this.Controls.Add(this.buttonClassicView);
            this.Controls.Add(this.FileDetailsControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AdvancedFileOpenForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Open Project";
            this.Load += new System.EventHandler(this.AdvancedFileOpenForm_Load);
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TreeView FileTree;
        private System.Windows.Forms.Button buttonClassicView;
        private System.Windows.Forms.Button buttonOpen;
        private System.Windows.Forms.Button buttonCancel;
        private FileDetailsPane FileDetailsControl;
        private FileImagePreview ImagePreviewControl;
        private System.Windows.Forms.Label FileListTitle;
        private System.Windows.Forms.ImageList FolderImages;
        #endregion
    }
}
