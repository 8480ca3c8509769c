using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;

namespace Zentevik.Pronto.Controls
{
    /// <summary>
    /// Dialog of the SymbolKeyboard.SymbolSet property editor: one string of the collection per
    /// line. OK returns DialogResult.OK; GetStringCollection then gives the lines.
    /// </summary>
    internal class StringCollectionForm : Form
    {
        private TextBox linesBox = new TextBox();
        private Button okButton = new Button();
        private Button cancelButton = new Button();

        public StringCollectionForm()
        {
            this.Text = "String Collection Editor";
            this.ClientSize = new Size(360, 300);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            linesBox.Multiline = true;
            linesBox.ScrollBars = ScrollBars.Both;
            linesBox.WordWrap = false;
            linesBox.AcceptsReturn = true;
            linesBox.SetBounds(8, 8, 344, 250);
            linesBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            okButton.Text = "OK";
            okButton.DialogResult = DialogResult.OK;
            okButton.SetBounds(196, 266, 75, 25);
            okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cancelButton.Text = "Cancel";
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.SetBounds(277, 266, 75, 25);
            cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.Controls.AddRange(new Control[] { linesBox, okButton, cancelButton });
            this.AcceptButton = okButton;
            this.CancelButton = cancelButton;
        }

        public void SetStringCollection(StringCollection strings)
        {
            string[] lines = new string[strings == null ? 0 : strings.Count];
            if (strings != null)
            {
                strings.CopyTo(lines, 0);
            }
            linesBox.Lines = lines;
        }

        public StringCollection GetStringCollection()
        {
            StringCollection strings = new StringCollection();
            strings.AddRange(linesBox.Lines);
            return strings;
        }
    }
}
