namespace Zentevik.Pronto.Controls
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Text;

    /// <summary>
    /// Pronto Script Text- This will avoid the single "\n" to be treated as new line char 
    /// when assigned from file containing Interfaces.
    /// </summary>
    public class ProntoScriptTextBox : RichTextBox
    {
        private IContainer components;
        //Event to be fired to external module for handling undo/redo.
        public event EventHandler<UndoRedoEventArgs> HandleUndoRedo;
        private static readonly int WM_KEYDOWN = 0x100;
        private static readonly int WM_SYSKEYDOWN = 0x104;

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:System.Windows.Forms.TextBox"/> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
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
            components = new Container();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProntoScriptTextBox"/> class.
        /// </summary>
        public ProntoScriptTextBox()
        {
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
                // Replacing the new line characters with raw new line. 
                if (string.IsNullOrEmpty(value))
                {
                    value = "";
                }
                // Collapsing CRLF to LF first keeps existing CRLF pairs from becoming CR CR LF, so
                // "a\r\nb\nc" ends up as "a\r\nb\r\nc".
                StringBuilder sb = new StringBuilder(value.Replace("\r\n", "\n"));
                sb.Replace("\n", "\r\n");
                base.Text = sb.ToString();

            }
        }


        /// <summary>
        /// Handles the Key events like ctrl+a, ctrl+v, ctrl+z and ctrl+y 
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (msg.Msg == WM_KEYDOWN ||
                msg.Msg == WM_SYSKEYDOWN)
            {
                switch (keyData)
                {
                    // Ctrl+W and Ctrl+X leave the switch and fall through to the base handling,
                    // unlike the other shortcuts handled here.
                    case Keys.Control | Keys.W:
                    case Keys.Control | Keys.X:
                        break;
                    // Undo and redo are handed to the host through HandleUndoRedo and the key is
                    // always consumed, so the built-in undo never runs even when no handler is
                    // attached.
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

                    // Paste goes through PasteClipboardText so pasted text gets the same
                    // line-break normalization as assigned text.
                    case Keys.Control | Keys.V:

                        this.PasteClipboardText();
                        return true;

                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }


        /// <summary>
        /// Checks To Paste Text.
        /// </summary>
        private void PasteClipboardText()
        {
            if (Clipboard.ContainsText())
            {
                Paste();
                // Taken before Text is reassigned, because the reassignment moves the caret.
                int selStart = SelectionStart;
                // Reassigning Text runs the setter again, which normalizes line breaks in the
                // pasted text; that resets the caret, so it is restored afterwards.
                Text = Text;
                SelectionStart = selStart;
            }

        }
        
    }

}
