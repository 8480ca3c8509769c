using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace Zentevik.Pronto.Controls
{
    /// <summary>
    /// Text box that checks pasted text and discards a paste that fails. Typed input is not
    /// filtered here.
    /// </summary>
    public class ChannelTextControl : TextBox
    {
        /// <summary>
        /// The Win32 paste message.
        /// </summary>
        const int WM_PASTE = 770;

        /// <summary>
        /// The Win32 key-down message. Mono's text box pastes on Ctrl+V and Shift+Insert itself,
        /// without sending WM_PASTE, so these keys take the same check as a paste.
        /// </summary>
        const int WM_KEYDOWN = 0x100;

        internal static bool IsPasteKey(Message m)
        {
            Keys key = (Keys) m.WParam.ToInt32() | Control.ModifierKeys;
            return m.Msg == WM_KEYDOWN && (key == (Keys.Control | Keys.V) || key == (Keys.Shift | Keys.Insert));
        }

        public ChannelTextControl()
        {
            this.InitializeComponent();
        }

        protected override void WndProc(ref Message m)
        {
            // Read before the clipboard, whose reading can let the Ctrl key's release through.
            bool pasteKey = IsPasteKey(m);
            if (m.Msg == WM_PASTE || pasteKey)
            {
                IDataObject iData = Clipboard.GetDataObject();

                // obtain clipboard info
                if (iData == null)
                {
                    base.WndProc(ref m);
                    return;
                }
                // Null when the clipboard holds no text. IsValidText rejects null, so such a paste
                // is dropped.
                string clipboardText = (string)(iData.GetData(DataFormats.StringFormat, true));

                // verify paste content
                if (IsValidText(clipboardText))
                {
                    // Under Mono nothing is pasted once the clipboard was read here, so the key
                    // pastes the text itself.
                    if (pasteKey)
                        this.Paste(clipboardText);
                    else
                        base.WndProc(ref m);
                    return;
                }
            }
            else
                base.WndProc(ref m);
        }

        /// <summary>
        /// After dots are removed, only digits and '-' may remain. Examples: "12.3" and "1.2.3"
        /// become "123" and pass, "-5" passes, "12 a" fails. An empty string passes. char.IsDigit
        /// accepts any Unicode decimal digit, not only 0-9.
        /// </summary>
        private bool IsValidText(string copiedText)
        {
            bool rc = true;

            if (copiedText == null)
                return false;

            // ignore punctuation
            // Channel numbers may be written as X.X (subchannel) or X.XXX (point ID); both formats are treated as equivalent.
            // So we ignore all "." 
            copiedText = copiedText.Replace(".", "");

            char[] charText = copiedText.ToCharArray();

            // .NET BREAKING CHANGE char.GetNumericValue(x) == -1 is no longer valid
            foreach (char x in charText)
                if (!char.IsDigit(x) && x != '-')
                {
                    rc = false;
                    break;
                }

            return rc;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code
        private System.ComponentModel.IContainer components;
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
