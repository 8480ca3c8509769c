/*
 * A multi-line text box that turns its scroll bars on only when the text is larger than the client
 * area, and routes Ctrl+Z and Ctrl+Y to an event instead of its own undo. Text set through the
 * Text property has its line endings normalized. Each size or text change calls SetAutoScrolls,
 * which measures the text and picks the scroll bars. While SetAutoScrolls assigns ScrollBars it
 * raises the settingscrolls flag, so size, text and leave notifications during that assignment are
 * ignored.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;

namespace Zentevik.Pronto.Controls
{
	/// <summary>
	/// Summary description for AutoscrollTextBox.
	/// </summary>
	public class AutoscrollTextBox : System.Windows.Forms.TextBox
	{
		/// <summary>
		/// Win32 key-down message ids; ProcessCmdKey only intercepts shortcuts carried by these two
		/// messages.
		/// </summary>
		private static readonly int WM_KEYDOWN = 0x0100;
		private static readonly int WM_SYSKEYDOWN = 0x0104;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// True only between the two assignments in SetAutoScrolls, so it guards against
		/// re-entering it.
		/// </summary>
		private bool settingscrolls = false;
		/// <summary>
		/// Raised with "Undo" or "Redo"; the keys are consumed even when nobody subscribes.
		/// </summary>
		public event EventHandler<UndoRedoEventArgs> HandleUndoRedo = null;

		public AutoscrollTextBox()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		public override string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				// Null becomes "" so the Replace calls below never run on null.
				if (String.IsNullOrEmpty(value))
				{
					value = "";
				}
				// Collapsing CRLF to LF first and then expanding every LF to CRLF turns mixed
				// endings like "a\r\nb\nc" into "a\r\nb\r\nc" without producing "\r\r\n".
				StringBuilder str = new StringBuilder(value.Replace("\r\n", "\n"));
				str.Replace("\n", "\r\n");
				base.Text = str.ToString();
			}
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged (e);
			if (settingscrolls == false)
			{
				this.SetAutoScrolls();
			}
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged (e);
			if (settingscrolls == false)
			{
				this.SetAutoScrolls();
			}
		}

		/// <summary>
		/// Leave is not raised while the scroll bars are being switched.
		/// </summary>
		protected override void OnLeave(EventArgs e)
		{
			if (settingscrolls == false)
			{
                base.OnLeave(e);
			}
		}

		private void SetAutoScrolls()
		{
			Graphics g = this.CreateGraphics();
			Size extent = g.MeasureString(Text, this.Font).ToSize();
			// The width is reduced by one "8" glyph, so a horizontal bar appears only when the
			// text is wider than the client area by more than about one character.
			extent.Width = extent.Width - (int)g.MeasureString("8", Font).Width;
			g.Dispose();
			int count = this.Lines.Length;
			if (count > 1)
			{
				string last = this.Lines[count-1];
				// Text ending in a newline has an empty last line; one font height is added for it
				// so that line counts toward the height.
				if (last.Length <= 0)
				{
					extent.Height += this.Font.Height;
				}
			}

			ScrollBars bars = ScrollBars.None;
			Size client = this.ClientSize;
			if (client.Width < extent.Width)
			{
				bars = ScrollBars.Horizontal;
			}
			if (client.Height < extent.Height)
			{
				if (bars == ScrollBars.None)
				{
					bars = ScrollBars.Vertical;
				}
				else
				{
					bars = ScrollBars.Both;
				}
			}
			settingscrolls = true;
			// ScrollBars is assigned only when the choice actually changes.
			if (this.ScrollBars != bars)
			{
				this.ScrollBars = bars;
			}
			settingscrolls = false;
			// Keeps the caret visible after each recalculation.
			base.ScrollToCaret();
		}
		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData)
		{
			if (msg.Msg == WM_KEYDOWN || msg.Msg == WM_SYSKEYDOWN)
			{
				switch (keyData)
				{
					// Returning true consumes the key, so the built-in undo of the text box never
					// runs.
					case Keys.Control | Keys.Z:
						if (HandleUndoRedo != null)
						{
							HandleUndoRedo(this, new UndoRedoEventArgs("Undo"));
						}
						return true;
					case Keys.Control | Keys.Y:
						if (HandleUndoRedo != null)
						{
							HandleUndoRedo(this, new UndoRedoEventArgs("Redo"));
						}
						return true;

					case Keys.Control | Keys.A:
						SelectAll();
						return true;
				}
			}
			return base.ProcessCmdKey (ref msg, keyData);
		}

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
