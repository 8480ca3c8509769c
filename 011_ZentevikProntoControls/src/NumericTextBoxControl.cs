/*
 * A text box for digits only. Its KeyPress handler drops typed characters that are neither digits
 * nor control characters, and WndProc filters pastes. Ctrl+Z and Ctrl+Y never reach the text box:
 * they are turned into HandleUndoRedo events carrying "Undo" or "Redo" for subscribers to act on.
 * A paste may still contain dots or a sign that typing would refuse, because the paste check only
 * requires the text to parse as a long once its dots are removed.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Zentevik.Pronto.Controls
{
    public class NumericTextBoxControl: TextBox
    {
        /// <summary>
        /// These are the standard Win32 message numbers for paste, key down and system key down.
        /// </summary>
        static readonly int WM_PASTE = 0x302;
        static readonly int WM_KEYDOWN = 0x100;
        static readonly int WM_SYSKEYDOWN = 0x104;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Raised with the text "Undo" or "Redo"; the text box's own undo is not run for these
        /// keys.
        /// </summary>
        public event EventHandler<UndoRedoEventArgs> HandleUndoRedo;

        #region Constructor
        public NumericTextBoxControl()
        {
            InitializeComponent();
        }
        #endregion

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs pe)
        {
            base.OnPaint(pe);
        }
        
        #region Key Handlers

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Only key-down messages are matched, so the key's release goes through the base path
            // unchanged.
            if (msg.Msg == WM_KEYDOWN || msg.Msg == WM_SYSKEYDOWN)
            {
                switch (keyData)
                {
                    case Keys.Control | Keys.Z:
                        if (HandleUndoRedo != null)
                        {
                            HandleUndoRedo(this, new UndoRedoEventArgs("Undo"));
                        }
                        // Returning true marks the key as handled even when nothing subscribes, so
                        // Ctrl+Z does nothing at all in that case.
                        return true;
                    case Keys.Control | Keys.Y:
                        if (HandleUndoRedo != null)
                        {
                            HandleUndoRedo(this, new UndoRedoEventArgs("Redo"));
                        }
                        return true;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void WndProc(ref Message m)
        {
            // A paste is passed on only when the clipboard text, with dots removed, parses as a
            // long. Otherwise it is silently dropped. For example, "1.234" becomes "1234" and is
            // accepted, while "12a" is rejected. The original text, dots included, is what gets
            // pasted.
            // Read before the clipboard, whose reading can let the Ctrl key's release through.
            bool pasteKey = ChannelTextControl.IsPasteKey(m);
            if (m.Msg == WM_PASTE || pasteKey)
            {
                IDataObject iData = Clipboard.GetDataObject();
                if (iData == null)
                {
                    // With no clipboard object, the message goes to the base text box unfiltered.
                    base.WndProc(ref m);
                    return;
                }
                // autoConvert is true, so text stored in another text format can also be returned;
                // the result is null when no text is available.
                string str = (string)iData.GetData(DataFormats.StringFormat, true);
                if (str == null)
                {
                    // No text means the paste message is swallowed and nothing is inserted.
                    return;
                }
                long result;
                // Text such as "-12" or "+3" also parses, and so does a string of dots: "1..2"
                // becomes "12". A string of dots alone, such as "..", becomes empty and fails.
                // More than 19 digits overflows a long, so the paste is refused.
                if (long.TryParse(str.Replace(".", ""), out result))
                {
                    // As in ChannelTextControl: under Mono the key pastes the text itself.
                    if (pasteKey)
                        this.Paste(str);
                    else
                        base.WndProc(ref m);
                    return;
                }
            }
            else
            {
                base.WndProc(ref m);
            }
        }
        #endregion

        #region Event Handlers

        private void NumericTextBoxControl_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Control characters such as backspace pass through, so editing keys keep working;
            // letters, spaces, dots and minus signs are dropped.
            if (!Char.IsControl(e.KeyChar) && !Char.IsDigit(e.KeyChar))
            {
                e.Handled = true;
            }
        }
        
        #endregion

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // NumericTextBoxControl
            // 
            this.KeyPress += new KeyPressEventHandler(NumericTextBoxControl_KeyPress);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
