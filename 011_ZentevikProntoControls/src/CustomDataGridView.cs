namespace Zentevik.Pronto.Controls
{
    using System.ComponentModel;
    using System.Windows.Forms;

    /// <summary>
    /// A datagridview control with custom key handling and copy/paste of the current cell value.
    /// </summary>
    public class CustomDataGridView : DataGridView
    {
        // Key constants
        private const int WM_KEYDOWN = 0x100;
        private const int WM_KEYUP = 0x101;
        private const int WM_SYSKEYDOWN = 0x104;
        private IContainer components;
        private bool keyInEdit;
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
        /// Initializes a new instance of the <see cref="CustomDataGridView"/> class.
        /// </summary>
        public CustomDataGridView()
        {
            this.InitializeComponent();
        }

        protected override bool ProcessKeyPreview(ref Message m)
        {
             // Masking with KeyCode removes modifier bits, so Shift+Left matches Keys.Left as
             // well.
             Keys key = (Keys)(int)m.WParam & Keys.KeyCode;
             if (m.Msg == WM_KEYDOWN || m.Msg == WM_KEYUP ||
                 m.Msg == WM_SYSKEYDOWN)
             {
                 switch (key)
                 {
                     // Up goes to the base preview like any unlisted key.
                     case Keys.Up:
                         break;
                     case Keys.Return:
                     case Keys.End:
                     case Keys.Home:
                     case Keys.Left:
                     case Keys.Right:
                     case Keys.Insert:
                     case Keys.Delete:
                         // Returning false lets these keys through to the normal key handling, so
                         // Enter, Home, End, arrows, Insert and Delete behave as they do in the
                         // focused editing control.
                         return false;
                 }
             }
           
            return base.ProcessKeyPreview(ref m);
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Enter is not treated as a dialog key, so it does not move to the next row or press a
            // form's accept button.
            if (keyData == Keys.Return)
            {
                return false;
            }
            return base.ProcessDialogKey(keyData);
        }

        protected override bool ProcessKeyEventArgs(ref Message m)
        {
            // Mono's grid hands each key to the cell's edit box and then takes it as its own.
            keyInEdit = IsCurrentCellInEditMode;
            return base.ProcessKeyEventArgs(ref m);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Enter typed in a cell's edit box is the edit box's alone, so the grid neither
            // handles it again nor moves to the next row.
            if (e.KeyCode != Keys.Return || !keyInEdit)
            {
                base.OnKeyDown(e);
            }
        }
       
        /// <summary>
        /// Handles copy and paste in a cell.
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // && binds tighter than ||, so WM_SYSKEYDOWN is handled here even when the grid is
            // ReadOnly.
            if (!ReadOnly && msg.Msg == WM_KEYDOWN ||
                msg.Msg == WM_SYSKEYDOWN)
            {
                switch (keyData)
                {
                    case Keys.Control | Keys.C:
                        if (CurrentCell != null)
                        {
                            // EditedFormattedValue includes text typed into a cell that has not
                            // been committed yet.
                            string clipboardValue = CurrentCell.EditedFormattedValue.ToString();
                            // Passing true keeps the text on the clipboard after the application
                            // exits.
                            Clipboard.SetDataObject(clipboardValue, true);
                        }
                        // Ctrl+C is consumed even without a current cell, so the base grid copy
                        // never runs.
                        return true;

                    case Keys.Control | Keys.V:
                        // Outside edit mode Ctrl+V goes to the base handler.
                        if (IsCurrentCellInEditMode)
                        {
                            var dataObject = Clipboard.GetDataObject();
                            if (EditingControl != null && dataObject.GetDataPresent(DataFormats.Text))
                            {
                                var text = (string)dataObject.GetData(DataFormats.Text);
                                // Replaces the whole editor text instead of inserting at the
                                // caret.
                                EditingControl.Text = text;
                            }
                            return true;
                        }   
                        break;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
        }
    }
}
