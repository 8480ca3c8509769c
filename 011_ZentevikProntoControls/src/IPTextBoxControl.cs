/*
 * Splits an IPv4 address into four three-character boxes separated by dot labels. Keystrokes move
 * focus between the boxes: space, '.', a full box, or an arrow key at a box edge goes to the next
 * or previous box. Values are clamped to 0–255 when a box loses focus, and the whole address is
 * normalised through the Text setter when the control loses focus. The boxes are laid out again
 * whenever the control is resized. Ctrl+Z and Ctrl+Y are taken away from the inner text boxes and
 * reported through HandleUndoRedo instead.
 */
using System;
using System.Drawing;
using System.Net;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Zentevik.Pronto.Common;

namespace Zentevik.Pronto.Controls
{
    public partial class IPTextBoxControl : UserControl
    {
        /// <summary>
        /// Win32 message ids. ProcessCmdKey checks against them so undo and redo fire only on a key
        /// press, including one made while Alt is held (WM_SYSKEYDOWN).
        /// </summary>
        static readonly int WM_KEYDOWN = 0x100;
        static readonly int WM_SYSKEYDOWN = 0x104;

        public IPTextBoxControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Getter joins the four boxes with dots and does no validation, so empty boxes give a
        /// result such as "10...1".
        /// </summary>
        public override String Text
        {
            get
            {
                return Box1.Text + "." + Box2.Text + "." + Box3.Text + "." + Box4.Text;
            }
            set
            {
                IPAddress address = new IPAddress(0);
                // Any string that IPAddress cannot parse resets all four boxes to 0.0.0.0.
                if (!IPAddress.TryParse(value, out address))
                {
                    address = IPAddress.Any;
                }
                // The four boxes take the first four bytes of the parsed address, each written as
                // a plain decimal number.
                byte[] ipAdrressBytes = address.GetAddressBytes();
                Box1.Text = ipAdrressBytes[0].ToString();
                Box2.Text = ipAdrressBytes[1].ToString();
                Box3.Text = ipAdrressBytes[2].ToString();
                Box4.Text = ipAdrressBytes[3].ToString();
            }
        }

        /// <summary>
        /// Empties the four boxes without filling in zeros, so Text then returns "...".
        /// </summary>
        public void Clear()
        {
            Box1.Clear();
            Box2.Clear();
            Box3.Clear();
            Box4.Clear();
        }

        /// <summary>
        /// Raised by ProcessCmdKey with the string "Undo" or "Redo". The control does not change
        /// its boxes itself.
        /// </summary>
        public event EventHandler<UndoRedoEventArgs> HandleUndoRedo;

        /// <summary>
        /// Intercepts Ctrl+Z and Ctrl+Y before the focused inner TextBox sees them. Every other key
        /// goes to the base handling.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (msg.Msg == WM_KEYDOWN || msg.Msg == WM_SYSKEYDOWN)
            {
                switch (keyData)
                {
                    case Keys.Z | Keys.Control:
                        if (HandleUndoRedo != null)
                        {
                            HandleUndoRedo(this, new UndoRedoEventArgs("Undo"));
                        }
                        // Returns true even when nothing is subscribed, so the TextBox's own undo
                        // never runs.
                        return true;
                    case Keys.Y | Keys.Control:
                        if (HandleUndoRedo != null)
                        {
                            HandleUndoRedo(this, new UndoRedoEventArgs("Redo"));
                        }
                        return true;
                    default:
                        break;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// The boxes have no border, so the control and all four boxes are recoloured together to
        /// look like one field, enabled or disabled.
        /// </summary>
        private void IPTextBoxControl_EnabledChanged(object sender, EventArgs e)
        {
            if (this.Enabled)
            {
                this.BackColor = SystemColors.Window;
                Box1.BackColor = SystemColors.Window;
                Box2.BackColor = SystemColors.Window;
                Box3.BackColor = SystemColors.Window;
                Box4.BackColor = SystemColors.Window;
            }
            else
            {
                this.BackColor = SystemColors.Control;
                Box1.BackColor = SystemColors.Control;
                Box2.BackColor = SystemColors.Control;
                Box3.BackColor = SystemColors.Control;
                Box4.BackColor = SystemColors.Control;
            }
        }

        /// <summary>
        /// Filters the characters typed into any of the four boxes and handles moving between them.
        /// </summary>
        private void Box_KeyPress(object sender, KeyPressEventArgs e)
        {
            TextBox box = sender as TextBox;
            if (box == null) return;

            switch (e.KeyChar)
            {
                case '\b' :
                    {
                        // Backspace at the very start of a box with nothing selected moves to the
                        // previous box, with the caret at its end. In Box1 the move is skipped
                        // because SetPrevFocus returns the same box.
                        if (box.SelectionLength <= 0 && box.SelectionStart == 0)
                        {
                            box = SetPrevFocus(box);
                            if (!Object.ReferenceEquals(box, sender))
                            {
                                box.SelectionStart = box.Text.Length;
                            }
                        }
                        return;
                    }
                case ' ':
                    {
                        SetNextFocus(box);
                        e.Handled = true;
                        return;
                    }
                default:
                    break;
            }

            if (e.KeyChar == '.' )
            {
                SetNextFocus(box);
                e.Handled = true;
                return;
            }
            else
            {
                // Non-digit characters are swallowed. Backspace has already returned above, so it
                // still reaches the box.
                if (!Char.IsDigit(e.KeyChar))
                {
                    e.Handled = true;
                    return;
                }

                // Typing a third 9 into "99" makes the box "255" and consumes the key.
                if (box.Text.Length == 2 && box.Text == "99")
                {
                    if (e.KeyChar == '9' || e.KeyChar == 'i')
                    {
                        box.Text = "255";
                        e.Handled = true;
                    }
                }
                    
                // Relies on MaxLength 3: a full box with nothing selected cannot take the digit, so
                // focus moves on and the digit replaces the next box's text.
                if (box.Text.Length == 3 && box.SelectionLength == 0)
                {
                    TextBox nextBox = SetNextFocus(box);
                    // In the last box, or when moving into a full Box4, the digit is dropped. A
                    // shorter Box4 has its text replaced by the digit.
                    if (nextBox.Text.Length == 3 && nextBox.Equals(this.Box4))
                    {
                        return;
                    }
                    nextBox.Text = e.KeyChar.ToString();
                    nextBox.SelectionStart = nextBox.Text.Length;
                }
                return;
            }
        }

        /// <summary>
        /// Arrow keys cross box edges. A plain arrow moves only when the caret is already at the
        /// edge; Ctrl+arrow always moves one box.
        /// </summary>
        private void Box_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            TextBox box = sender as TextBox;
            if (box == null) return;

            switch (e.KeyData)
            {
                case Keys.Left:
                    if (box.SelectionStart == 0)
                    {
                        box = SetPrevFocus(box);
                        if (!Object.ReferenceEquals(box, sender))
                        {
                            box.SelectionStart = box.Text.Length;
                        }
                        return;
                    }
                    break;
                case Keys.Right:
                    {
                        // Right at the end of a box's text moves to the next box with the caret at
                        // its start.
                        if (box.SelectionStart == box.Text.Length)
                        {
                            box = SetNextFocus(box);
                            if (!Object.ReferenceEquals(box, sender))
                            {
                                box.SelectionStart = 0;
                                box.SelectionLength = 0;
                            }
                        }
                        return;
                    }
                // Ctrl+arrow just changes focus and leaves the caret where focusing puts it.
                case Keys.Left | Keys.Control:
                    {
                        SetPrevFocus(box);
                        return;
                    }
                case Keys.Right | Keys.Control:
                    {
                        SetNextFocus(box);
                        return;
                    }
            }
        }

        /// <summary>
        /// Selecting the whole box on entry lets the next digit typed replace the old value.
        /// </summary>
        private void Box_Enter(object sender, EventArgs e)
        {
            TextBox box = sender as TextBox;
            if (box == null) return;

            box.SelectAll();
        }

        /// <summary>
        /// Clamps the box to 0–255 as it loses focus. Empty or non-numeric text becomes "0", "300"
        /// becomes "255", and an in-range value such as "007" is left as typed.
        /// </summary>
        private void Box_Leave(object sender, EventArgs e)
        {
            TextBox box = sender as TextBox;
            if (box == null) return;

            int val;
            if (!int.TryParse(box.Text, out val))
            {
                val = 0;
            }
            if (val <= 0)
            {
                box.Text = "0";
            }
            else if (val > 255)
            {
                box.Text = "255";
            }
            return;
        }

        /// <summary>
        /// Fills any empty box with "0", then writes the address back through the Text setter. The
        /// boxes then hold the parser's byte values.
        /// </summary>
        private void IPTextBoxControl_Leave(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(Box1.Text))
            {
                Box1.Text = "0";
            }
            if (String.IsNullOrEmpty(Box2.Text))
            {
                Box2.Text = "0";
            }
            if (String.IsNullOrEmpty(Box3.Text))
            {
                Box3.Text = "0";
            }
            if (String.IsNullOrEmpty(Box4.Text))
            {
                Box4.Text = "0";
            }
            Text = Box1.Text + "." + Box2.Text + "." + Box3.Text + "." + Box4.Text; // make sure the IP address parse succeed in case of user typed 256.256.256.256 then operation moved out of control.
            return;
        }

        /// <summary>
        /// Returns the box that now has focus. At the first box (and likewise at the last box in
        /// SetNextFocus) it returns its argument without changing focus, and callers compare
        /// references to tell whether a move happened.
        /// </summary>
        private TextBox SetPrevFocus(TextBox box)
        {
            if (ReferenceEquals(box, Box2))
            {
                Box1.Focus();
                return Box1;
            }
            else if (ReferenceEquals(box, Box3))
            {
                Box2.Focus();
                return Box2;
            }
            else if (ReferenceEquals(box, Box4))
            {
                Box3.Focus();
                return Box3;
            }
            return box;
        }

        private TextBox SetNextFocus(TextBox box)
        {
            if (ReferenceEquals(box, Box1))
            {
                Box2.Focus();
                return Box2;
            }
            else if (ReferenceEquals(box, Box2))
            {
                Box3.Focus();
                return Box3;
            }
            else if (ReferenceEquals(box, Box3))
            {
                Box4.Focus();
                return Box4;
            }
            return box;
        }

        private void IPTextBoxControl_SizeChanged(object sender, EventArgs e)
        {
            //Deflate size of user control by 2 on all sides
            int textY = 1;
            int textHeight = this.Height - 6;
            int dotWidth = 8;
            // Worked example at the designer size 106×19: textWidth = (106−6−18)/4 = 20 and
            // textHeight = 13.
            int textWidth = (this.Width - 6 - (dotWidth - 2) * 3) / 4;
            int currentX = 0;

            Box1.Location = new Point(currentX, textY);
            Box1.Size = new Size(textWidth, textHeight);
            // Each step is one pixel short, so neighbours overlap by a pixel. At width 106 the
            // boxes start at x = 0, 26, 52 and 78, and the dots at 19, 45 and 71.
            currentX += textWidth - 1;

            Dot1.Location = new Point(currentX, textY);
            Dot1.Size = new Size(dotWidth, textHeight);
            currentX += dotWidth - 1;

            Box2.Location = new Point(currentX, textY);
            Box2.Size = new Size(textWidth, textHeight);
            currentX += textWidth - 1;

            Dot2.Location = new Point(currentX, textY);
            Dot2.Size = new Size(dotWidth, textHeight);
            currentX += dotWidth - 1;

            Box3.Location = new Point(currentX, textY);
            Box3.Size = new Size(textWidth, textHeight);
            currentX += textWidth - 1;

            Dot3.Location = new Point(currentX, textY);
            Dot3.Size = new Size(dotWidth, textHeight);
            currentX += dotWidth - 1;

            Box4.Location = new Point(currentX, textY);
            Box4.Size = new Size(textWidth, textHeight);
        }
    }
}
