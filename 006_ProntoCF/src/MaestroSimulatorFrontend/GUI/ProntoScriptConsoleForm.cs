/*
 * Shows the simulator session's debug messages in a read-only multiline text box. From the menus
 * the user can clear, copy, select or save that text, and toggle three trace flags. The session
 * constructor subscribes to the session's MessageReceived event and sets the three Debug menu
 * checks from the session's PSDebugMask; each toggle click then flips its check and writes the new
 * value back to that mask. Messages can arrive off the UI thread, so AppendText moves them onto it
 * and drops them once Dispose has run.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

namespace MaestroSimulatorFrontend.GUI
{
	/// <summary>
	/// Console window showing the ProntoScript debug output of the simulated guest.
	/// </summary>
	public class ProntoScriptConsoleForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem menuItemFile;
		private System.Windows.Forms.MenuItem menuItemDebug;
		private System.Windows.Forms.MenuItem menuItemShowPrint;
		private System.Windows.Forms.MenuItem menuItemShowEntry;
		private System.Windows.Forms.MenuItem menuItemShowBytecode;
		private System.Windows.Forms.MenuItem menuItemSaveAsText;
		private System.Windows.Forms.MenuItem menuItemExit;
		private System.Windows.Forms.MenuItem menuItemClear;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.MenuItem menuItemEdit;
		private System.Windows.Forms.MenuItem menuItemCut;
		private System.Windows.Forms.MenuItem menuItemCopy;
		private System.Windows.Forms.MenuItem menuItemPaste;
		private System.Windows.Forms.MenuItem menuItemSelectAll;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;

		public ProntoScriptConsoleForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Puts the caret at the start with nothing selected.
			textBox1.Select(0, 0);
		}

		/// <summary>
		/// Chains to the parameterless constructor so the menu items exist before their checks are
		/// set; a form built without a session leaves simSession null, which the toggle handlers
		/// test for.
		/// </summary>
		public ProntoScriptConsoleForm(SimSession simSession) : this()
		{
			this.simSession = simSession;
			simSession.MessageReceived += new EventHandler(SimSession_MessageReceived);
			menuItemShowPrint.Checked = simSession.PSDebugMask.ShowPrint;
			menuItemShowEntry.Checked = simSession.PSDebugMask.ShowExec;
			menuItemShowBytecode.Checked = simSession.PSDebugMask.ShowByteCode;
		}

		/// <summary>
		/// Writes the whole text box, replacing any existing file; any exception, such as an
		/// unwritable path, is swallowed and the user sees no error.
		/// </summary>
		private void DoSaveConsoleLog(string filename)
		{
			try
			{
				StreamWriter writer = File.CreateText(filename);
				writer.Write(textBox1.Text);
				writer.Close();
			}
			catch (Exception)
			{
			}
		}

		// Event handlers
		private void SimSession_MessageReceived(object sender, EventArgs e)
		{
			// Event arguments of any other type are ignored.
			if (e is MaestroIPC.PSDebugEventArgs)
			{
				string message = ((MaestroIPC.PSDebugEventArgs) e).Message;
				// Bare "\n" line ends become "\r\n", which the multiline TextBox needs to break
				// lines, so "a\nb" shows as two lines.
				AppendText(message.Replace("\n", "\r\n"));
			}
		}
		private void menuItemExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void menuItemClear_Click(object sender, EventArgs e)
		{
			textBox1.Clear();
		}

		private void menuItemSaveAsText_Click(object sender, EventArgs e)
		{
			DialogResult result;

			result = saveFileDialog1.ShowDialog(this);
			string temp_filename;
			temp_filename = saveFileDialog1.FileName;

			// Saves only when the user confirmed the dialog.
			if ((result == DialogResult.OK) && (temp_filename != null))
			{
				DoSaveConsoleLog(temp_filename);
			}
		}

		private void menuItemShowPrint_Click(object sender, EventArgs e)
		{
			// The new state is the inverse of the current check; the mask is written only when
			// there is a session, but the check flips either way.
			bool show_print_enabled = ! this.menuItemShowPrint.Checked;

			if (this.simSession != null)
			{
				this.simSession.PSDebugMask.ShowPrint = show_print_enabled;
			}

			this.menuItemShowPrint.Checked = show_print_enabled;
		}

		private void menuItemShowEntry_Click(object sender, EventArgs e)
		{
			bool show_entry_enabled = ! this.menuItemShowEntry.Checked;

			if (this.simSession != null)
			{
				this.simSession.PSDebugMask.ShowExec = show_entry_enabled;
			}

			this.menuItemShowEntry.Checked = show_entry_enabled;
		}

		private void menuItemShowBytecode_Click(object sender, EventArgs e)
		{
			bool show_bytecode_enabled = ! this.menuItemShowBytecode.Checked;

			if (this.simSession != null)
			{
				this.simSession.PSDebugMask.ShowByteCode = show_bytecode_enabled;
			}

			this.menuItemShowBytecode.Checked = show_bytecode_enabled;
		}

		private void menuItemCopy_Click(object sender, EventArgs e)
		{
			textBox1.Copy();
		}

		private void menuItemSelectAll_Click(object sender, EventArgs e)
		{
			this.textBox1.SelectAll();
		}

		/// <summary>
		/// Shared entry for all appended text, whatever thread delivers it.
		/// </summary>
		private void AppendText(string text)
		{
			// Once the form is disposed the text box must not be touched, so late messages are
			// dropped.
			if (this.disposed)
				return;

			// Off the UI thread this calls itself again through Invoke, which blocks until the
			// form's thread has appended; any exception there is swallowed, so a message racing
			// with the form's closing is lost instead of thrown back at the sender.
			if (this.textBox1.InvokeRequired)
			{
				AppendTextCallback d = new AppendTextCallback(AppendText);
				try
				{
					this.Invoke(d, new object[] {text});
				}
				catch
				{}
			}
			else this.textBox1.AppendText(text);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
			this.menuItemFile = new System.Windows.Forms.MenuItem();
			this.menuItemClear = new System.Windows.Forms.MenuItem();
			this.menuItemSaveAsText = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.menuItemExit = new System.Windows.Forms.MenuItem();
			this.menuItemEdit = new System.Windows.Forms.MenuItem();
			this.menuItemCut = new System.Windows.Forms.MenuItem();
			this.menuItemCopy = new System.Windows.Forms.MenuItem();
			this.menuItemPaste = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItemSelectAll = new System.Windows.Forms.MenuItem();
			this.menuItemDebug = new System.Windows.Forms.MenuItem();
			this.menuItemShowPrint = new System.Windows.Forms.MenuItem();
			this.menuItemShowEntry = new System.Windows.Forms.MenuItem();
			this.menuItemShowBytecode = new System.Windows.Forms.MenuItem();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.SuspendLayout();
			//
			// mainMenu1
			//
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
					this.menuItemFile,
					this.menuItemEdit,
					this.menuItemDebug});
			//
			// menuItemFile
			//
			this.menuItemFile.Index = 0;
			this.menuItemFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
					this.menuItemClear,
					this.menuItemSaveAsText,
					this.menuItem8,
					this.menuItemExit});
			this.menuItemFile.Text = "&File";
			//
			// menuItemClear
			//
			this.menuItemClear.Index = 0;
			this.menuItemClear.Text = "&Clear";
			this.menuItemClear.Click += new System.EventHandler(this.menuItemClear_Click);
			//
			// menuItemSaveAsText
			//
			this.menuItemSaveAsText.Index = 1;
			this.menuItemSaveAsText.Text = "&Save as text file";
			this.menuItemSaveAsText.Click += new System.EventHandler(this.menuItemSaveAsText_Click);
			//
			// menuItem8
			//
			this.menuItem8.Index = 2;
			this.menuItem8.Text = "-";
			//
			// menuItemExit
			//
			this.menuItemExit.Index = 3;
			this.menuItemExit.Text = "E&xit";
			this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
			//
			// menuItemEdit
			//
			this.menuItemEdit.Index = 1;
			this.menuItemEdit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
					this.menuItemCut,
					this.menuItemCopy,
					this.menuItemPaste,
					this.menuItem5,
					this.menuItemSelectAll});
			this.menuItemEdit.Text = "&Edit";
			//
			// menuItemCut
			//
			this.menuItemCut.Enabled = false;
			this.menuItemCut.Index = 0;
			this.menuItemCut.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
			this.menuItemCut.Text = "Cu&t";
			//
			// menuItemCopy
			//
			this.menuItemCopy.Index = 1;
			this.menuItemCopy.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
			this.menuItemCopy.Text = "&Copy";
			this.menuItemCopy.Click += new System.EventHandler(this.menuItemCopy_Click);
			//
			// menuItemPaste
			//
			this.menuItemPaste.Enabled = false;
			this.menuItemPaste.Index = 2;
			this.menuItemPaste.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
			this.menuItemPaste.Text = "&Paste";
			//
			// menuItem5
			//
			this.menuItem5.Index = 3;
			this.menuItem5.Text = "-";
			//
			// menuItemSelectAll
			//
			this.menuItemSelectAll.Index = 4;
			this.menuItemSelectAll.Shortcut = System.Windows.Forms.Shortcut.CtrlA;
			this.menuItemSelectAll.Text = "Select &All";
			this.menuItemSelectAll.Click += new System.EventHandler(this.menuItemSelectAll_Click);
			//
			// menuItemDebug
			//
			this.menuItemDebug.Index = 2;
			this.menuItemDebug.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
					this.menuItemShowPrint,
					this.menuItemShowEntry,
					this.menuItemShowBytecode});
			this.menuItemDebug.Text = "&Debug";
			//
			// menuItemShowPrint
			//
			this.menuItemShowPrint.Index = 0;
			this.menuItemShowPrint.Text = "Show System.&print() output";
			this.menuItemShowPrint.Click += new System.EventHandler(this.menuItemShowPrint_Click);
			//
			// menuItemShowEntry
			//
			this.menuItemShowEntry.Index = 1;
			this.menuItemShowEntry.Text = "Show script &entry";
			this.menuItemShowEntry.Click += new System.EventHandler(this.menuItemShowEntry_Click);
			//
			// menuItemShowBytecode
			//
			this.menuItemShowBytecode.Index = 2;
			this.menuItemShowBytecode.Text = "Show &bytecode tracing";
			this.menuItemShowBytecode.Click += new System.EventHandler(this.menuItemShowBytecode_Click);
			//
			// textBox1
			//
			this.textBox1.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.textBox1.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.textBox1.Location = new System.Drawing.Point(0, 0);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBox1.Size = new System.Drawing.Size(592, 392);
			this.textBox1.TabIndex = 0;
			//
			// saveFileDialog1
			//
			this.saveFileDialog1.DefaultExt = "txt";
			this.saveFileDialog1.FileName = "console-output.txt";
			this.saveFileDialog1.Filter = "Text files|*.txt|All files|*.*";
			//
			// ProntoScriptConsoleForm
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(592, 390);
			this.Controls.Add(this.textBox1);
			this.Menu = this.mainMenu1;
			this.Name = "ProntoScriptConsoleForm";
			this.Text = "ProntoScript Console";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private SimSession simSession;
		private IContainer components;

		/// <summary>
		/// Set only on the disposing path of Dispose, and read by AppendText.
		/// </summary>
		private bool disposed = false;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
				this.disposed = true;
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Matches AppendText's signature so Invoke can call it on the UI thread.
		/// </summary>
		private delegate void AppendTextCallback(string text);
	}
}
