/*
 * Provides a Windows Forms symbol picker made of a fixed grid of 48 symbol buttons and a row of
 * tab-like activator buttons, one per keyboard, all built from one flat list of strings. Setting
 * SymbolSet parses that list into per-keyboard symbol and tooltip lists, rebuilds the activator
 * buttons and refills the grid for the shown keyboard. Activator handlers switch the shown
 * keyboard and redraw it. Symbol handlers check the chosen button and raise SymbolClicked with its
 * text. CurrentSymbol searches every keyboard for a symbol and selects both the symbol and its
 * keyboard, and a nested design-time editor lets the property grid edit SymbolSet through a modal
 * dialog.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Text;
using System.Drawing.Design;
using System.ComponentModel;
using System.Drawing;

namespace Zentevik.Pronto.Controls
{
    /// <summary>
    /// Keyboards are numbered from 1 in the order they appear in SymbolSet, and keyboardSymbolList
    /// and keyboardToolTipList hold keyboard n at position n - 1. Activator buttons run the other
    /// way: activator panel index i belongs to keyboard KeyboardCount - i, so index 0 is the
    /// rightmost button and shows the last keyboard. With 3 keyboards, index 0 shows keyboard 3 and
    /// index 2 shows keyboard 1. The 48 grid buttons are shared by all keyboards, so
    /// keyboardWithSelButton records which keyboard the checked grid button was chosen on.
    /// </summary>
    public class SymbolKeyboard : UserControl
    {
        /// <summary>
        /// This Class allows the use of a Custom dialog to set symbols in SymbolKeyboard
        /// control through the property grid.
        /// </summary>
        internal class StringEditor : UITypeEditor
        {

            /// <summary>
            /// Kept between calls, so a later call that gets a null provider reuses the service
            /// found by an earlier call.
            /// </summary>
            private System.Windows.Forms.Design.IWindowsFormsEditorService editorService;

            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                // Modal makes the property grid show an ellipsis button, and that button opens the
                // dialog through EditValue.
                return UITypeEditorEditStyle.Modal;
            }


            /// <summary>
            /// Returns the dialog's collection only when the dialog closes with OK. On cancel, or
            /// when no editor service is available, the incoming value is returned unchanged, so
            /// the property keeps its old collection.
            /// </summary>
            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {

                if (provider != null)
                {
                    editorService = provider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService)) as System.Windows.Forms.Design.IWindowsFormsEditorService;
                }

                if (editorService != null)
                {
                    // If the property value is not a StringCollection, strCol is null and that
                    // null is passed to the dialog.
                    StringCollection strCol = value as StringCollection;
                    // The using block disposes the dialog after ShowDialog returns, whatever the
                    // result.
                    using (StringCollectionForm form = new StringCollectionForm())
                    {
                        form.SetStringCollection(strCol);
                        if (editorService.ShowDialog(form) == DialogResult.OK)
                        {
                            value = form.GetStringCollection();
                        }
                    }
                }

                return value;
            }
        }

        /// <summary>
        /// Carraige return character
        /// </summary>
        private const char charEnter = '\r';

        /// <summary>
        /// Spacebar character
        /// </summary>
        private const char charSpace = ' ';

        /// <summary>
        /// Symbol selected event handler
        /// </summary>
        public event EventHandler<SymbolKeyEventArgs> SymbolClicked;

        /// <summary>
        /// Control that holds list of symbols
        /// </summary>
        private StringCollection symbolSet = new StringCollection();

        /// <summary>
        /// Symbol keyboards populated with symbols
        /// </summary>
        private ArrayList keyboardSymbolList = new ArrayList();

        /// <summary>
        /// To know which tooltips are present
        /// </summary>
        private ArrayList keyboardToolTipList = new ArrayList();

        /// <summary>
        /// Checked keyboard button
        /// </summary>
        private SymbolKeyboardButton currentKeyboardButton;

        /// <summary>
        /// Currently active keyboard in use
        /// </summary>
        private int currentKeyboard = 1;

        /// <summary>
        /// Number of keyboards
        /// </summary>
        private int countKeyboards;

        /// <summary>
        /// Keyboard number with symbol selected
        /// </summary>
        private int keyboardWithSelButton;

        /// <summary>
        /// Controls the Symbol Keyboard visibility
        /// </summary>
        private bool showControls = true;

        /// <summary>
        /// Enables and Disables the Symbol Keyboard
        /// </summary>
        private bool enabledControls = true;

        /// <summary>
        /// Current selected symbol
        /// </summary>
        private string currentSymbol = "";

        /// <summary>
        /// All keyboard buttons
        /// </summary>
        private SymbolKeyboardButton[] keyboardActivatorButtonList;

        public SymbolKeyboard()
        {
            //Not updating properly on redraw of standard control
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            // InitializeComponent sets this control's BackColor to Color.Transparent, and WinForms
            // accepts a transparent back color only while this style is on.
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.UpdateStyles();

            // This must run before the Font assignment below, because the overridden Font setter
            // walks the Controls of both panels, and the panels do not exist until
            // InitializeComponent creates them.
            InitializeComponent();

            // Any exception from creating the named font falls back to the system default font.
            // Either assignment goes through the Font override and so reaches every button.
            try
            {
                Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            }
            catch
            {
                Font = SystemFonts.DefaultFont;
            }
        }

        #region Properties
        /// <summary>
        /// Updates the Symbol Keyboard with the symbolset.
        /// </summary>
        [Browsable(true), Editor(typeof(StringEditor), typeof(UITypeEditor))]
        [Category("Design")]
        public StringCollection SymbolSet
        {
            get { return symbolSet; }
            set
            {
                // A null value is ignored and the current set is kept.
                if(value != null)
                {
                    // The collection is kept by reference, so removing empty entries below also
                    // changes the caller's collection.
                    symbolSet = value;
                    // Walks backwards so that RemoveAt does not shift entries not yet visited. For
                    // example, ["KEYBOARD", "", "x", ""] becomes ["KEYBOARD", "x"].
                    for (int index = symbolSet.Count - 1; index >= 0; index--)
                    {
                        if (symbolSet[index].Length == 0)
                        {
                            symbolSet.RemoveAt(index);
                        }
                    }

                    // The rebuild order is required. UpdateKeyboardChars sets KeyboardCount,
                    // CreateKeyboardActivatorButtons sizes its array from that count, and
                    // UpdateKeyboard indexes the new activator buttons, which must already be in
                    // the panel.
                    UpdateKeyboardChars();
                    DisposeCurrentKbdActivatorButtons();
                    CreateKeyboardActivatorButtons();
                    UpdateKeyboard();
                }
            }
        }

        /// <summary>
        /// Sets or gets the current keyboard button to be selected.
        /// </summary>
        [Category("Action")]
        [Description("Sets or Gets the currently selected keyboard button")]
        [Browsable(false)]
        public SymbolKeyboardButton CurrentKeyboardButton
        {
            get { return currentKeyboardButton; }
            set
            {
                // Assigning null only clears the reference. The keyboard marker and the buttons'
                // check states stay as they are.
                currentKeyboardButton = value;
                if (currentKeyboardButton != null)
                {
                    // Records the shown keyboard as the owner of the check, because the same grid
                    // buttons are reused by every keyboard. Callers must set currentKeyboard
                    // before assigning this property.
                    keyboardWithSelButton = currentKeyboard;
                    currentKeyboardButton.Checked = true;
                    currentKeyboardButton.TabStop = true;
                    currentKeyboardButton.Focus();
                }
            }
        }

        /// <summary>
        /// Gets or sets the current active symbol selection in the keyboards
        /// </summary>
        [Description("Gets or sets the currently selected symbol on the keyboard")]
        [Category("Action")]
        [Browsable(false)]
        public string CurrentSymbol
        {
            get { return currentSymbol; }
            set
            {
                // Null and empty both become "", so currentSymbol is never null.
                if (string.IsNullOrEmpty(value))
                {
                    value = "";
                }
                currentSymbol = value;
                // Every assignment, even one that repeats the old value, reruns the search and
                // redraw in UpdateSymbolSelection.
                UpdateSymbolSelection();
            }
        }


        /// <summary>
        /// Updates the Symbol Keyboard with the number of keyboards
        /// </summary>
        [Description("Sets or Gets the Number of Keyboards")]
        [Category("Action")]
        [Browsable(false)]
        public int KeyboardCount
        {
            get 
            {
                return countKeyboards;
            }
            set
            {
                // This is plain storage with no rebuild. UpdateKeyboardChars sets it, the
                // activator creation and redraw loops read it, and the next SymbolSet assignment
                // recomputes it from the symbol set.
                countKeyboards = value;
            }
        }

        /// <summary>
        /// Updates the Symbol Keyboard with Font
        /// </summary>
        [Description("Updates the Symbol Keyboard with the current Font Selection")]
        [Category("Appearance")]
        [Browsable(true)]
        public override Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                // Pushes the font to every symbol and activator button so they follow the
                // control's font. Activators created later copy this.Font in
                // CreateKeyboardActivatorButtons.
                base.Font = value;
                foreach (SymbolKeyboardButton tempRadioButton in KeyboardButtonPanel.Controls)
                {
                    tempRadioButton.Font = value;
                }

                foreach (SymbolKeyboardButton tempRadioButton in KeyboardActivatorButtonPanel.Controls)
                {
                    tempRadioButton.Font = value;
                }


            }
        }

        /// <summary>
        /// Updates the Symbol Keyboard with either the enabled state or disabled state.
        /// </summary>
        [Category("Appearance")]
        [Description("Updates the Symbol Keyboard with either the enabled state or disabled state.")]
        [Browsable(true)]
        public bool Enabled
        {
            get
            {
                return enabledControls;
            }
            set
            {
                // This property hides Control.Enabled instead of overriding it, so it only toggles
                // the child buttons. Code that reaches the control through a Control reference
                // gets the base property. New activator buttons also copy this flag when they are
                // created.
                enabledControls = value;

                foreach (SymbolKeyboardButton tempRadioButton in KeyboardButtonPanel.Controls)
                {
                    tempRadioButton.Enabled = enabledControls;
                }
                foreach (SymbolKeyboardButton tempRadioButton in KeyboardActivatorButtonPanel.Controls)
                {
                    tempRadioButton.Enabled = enabledControls;
                }
            }
        }


        
        /// <summary>
        /// Hides/Shows all the controls inside this User Control
        /// </summary>
        [Description("Hides/Shows all the controls inside this User Control")]
        [Category("Appearance")]
        [Browsable(true)]
        public bool ShowControls
        {
            get
            {
                return showControls;
            }
            set
            {
                // Only a real change calls ShowAllControls, so assigning the same value again does
                // nothing.
                if (showControls != value)
                {
                    showControls = value;
                    ShowAllControls(showControls);
                }
            }
        }

        #endregion

        #region Private methods
        /// <summary>
        /// Creates custom keyboard activator buttons
        /// </summary>
        private void CreateKeyboardActivatorButtons()
        {

            // Buttons are added in index order but placed from right to left, so index 0 sits at
            // the right edge and belongs to the last keyboard.
            keyboardActivatorButtonList = new SymbolKeyboardButton[KeyboardCount];

            for (int index = 0; index < KeyboardCount; index++)
            {
                int width = KeyboardActivatorButtonPanel.Width;
                // The button is two pixels shorter than this height, so the designer's 28-pixel
                // panel gives 24-pixel buttons.
                int height = KeyboardActivatorButtonPanel.Height - 2;
                int yPos = KeyboardActivatorButtonPanel.Location.Y + 3;

                SymbolKeyboardButton kbdActivatorButton = new SymbolKeyboardButton();
                keyboardActivatorButtonList.SetValue(kbdActivatorButton, index);

                // The highest index is the leftmost button, which is keyboard 1. It starts checked
                // and reachable by Tab, matching currentKeyboard, which UpdateKeyboardChars resets
                // to 1.
                if (index == KeyboardCount - 1)
                {
                    kbdActivatorButton.Checked = true;
                    kbdActivatorButton.TabStop = true;
                }
                kbdActivatorButton.Size = new Size(27, height - 2);
                // Each button is 27 wide with a 2-pixel gap, so x = width - 27(i + 1) - 2i. With
                // the 199-pixel panel, index 0 is at 172, index 1 at 143 and index 2 at 114.
                kbdActivatorButton.Location = new Point(width - kbdActivatorButton.Width * (index + 1) - 2 * index, yPos);
                kbdActivatorButton.TextAlign = ContentAlignment.MiddleCenter;
                kbdActivatorButton.CheckStateColor = System.Drawing.Color.Gold;
                kbdActivatorButton.Font = this.Font;
                // Click, MouseDown and Enter or space key presses all lead to
                // HandleActivatorButtonActivation. KeyDown handles arrow movement, and Enter
                // tracks which keyboard has focus.
                kbdActivatorButton.MouseDown += new System.Windows.Forms.MouseEventHandler(kbdActivatorButton_MouseDown);
                kbdActivatorButton.Click += new System.EventHandler(kbdActivatorButton_Click);
                kbdActivatorButton.KeyPress += new System.Windows.Forms.KeyPressEventHandler(kbdActivatorButton_KeyPress);
                kbdActivatorButton.KeyDown += new KeyEventHandler(kbdActivatorButton_KeyDown);
                kbdActivatorButton.Enter += new EventHandler(kbActivatorButton_Enter);
                kbdActivatorButton.Enabled = this.Enabled;                

            }

            // AddRange keeps the array order, so Controls[i] is keyboardActivatorButtonList[i].
            // Every index-to-keyboard mapping in this class relies on that.
            KeyboardActivatorButtonPanel.Controls.AddRange(keyboardActivatorButtonList);
        }


        /// <summary>
        /// Cleans up the current custom keyboard activator buttons
        /// </summary>
        private void DisposeCurrentKbdActivatorButtons()
        {
            // The old activators are disposed and the collection is cleared, so the new buttons
            // start again at panel index 0.
            foreach (Control kbdCtrl in KeyboardActivatorButtonPanel.Controls)
            {
                kbdCtrl.Dispose();
            }
            KeyboardActivatorButtonPanel.Controls.Clear();
        }


        /// <summary>
        /// Shows/Hides all controls on this user control
        /// </summary>
        /// <param name="bShow">bShow</param>
        private void ShowAllControls(bool bShow)
        {
            // Shows or hides the whole user control, not the panels one by one.
            if (bShow)
            {
                this.Show();
            }
            else
            {
                this.Hide();
            }
        }

        /// <summary>
        /// Updates the selection of symbols
        /// </summary>
        /// <param name="bReselect">bReselect</param>
        private void UpdateSelection(bool bReselect)
        {
            // Every symbol button is first unchecked and taken out of the tab order, so at most
            // one button ends up checked.
            foreach (SymbolKeyboardButton tempRadioButton in KeyboardButtonPanel.Controls)
            {
                tempRadioButton.Checked = false;
                tempRadioButton.TabStop = false;
            }

            // True restores the stored button, for when the shown keyboard owns the selection.
            // False leaves nothing checked and gives the first button the tab stop, so Tab into
            // the grid still lands on a button.
            if (bReselect)
            {
                if (CurrentKeyboardButton != null)
                {
                    CurrentKeyboardButton.Checked = true;
                    CurrentKeyboardButton.TabStop = true;
                }
            }
            else
            {
                if (KeyboardButtonPanel.Controls.Count > 0)
                {
                    KeyboardButtonPanel.Controls[0].TabStop = true;
                }
            }

        }


        /// <summary>
        /// Updates the key board chars.
        /// </summary>
        private void UpdateKeyboardChars()
        {
            // Both lists are emptied and the count is reset before parsing, so each call rebuilds
            // from SymbolSet alone.
            keyboardSymbolList.RemoveRange(0, keyboardSymbolList.Count);
            keyboardToolTipList.RemoveRange(0, keyboardToolTipList.Count);

            KeyboardCount = 0;
            // The display returns to keyboard 1 after every rebuild.
            currentKeyboard = 1;

            StringCollection tempList = null;
            StringCollection tempToolTipList = null;
            int numberKeyboards = 0;

            for (int index = 0; index < SymbolSet.Count; index++)
            {
                // An exact, case-sensitive "KEYBOARD" entry starts a new keyboard. Entries before
                // the first marker are skipped because tempList is still null.
                if (SymbolSet[index].Equals("KEYBOARD"))
                {

                    //Store a maximum of 6 keyboards
                    if (KeyboardCount > 5)
                        break;

                    KeyboardCount = ++numberKeyboards;

                    //Maintain a list per keyboard
                    tempList = new StringCollection();
                    tempToolTipList = new StringCollection();

                    keyboardSymbolList.Add(tempList);
                    keyboardToolTipList.Add(tempToolTipList);
                }
                else
                {
                    if (tempList != null && tempToolTipList != null)
                    {
                        string inputSymbolString = SymbolSet[index];
                        // A split limit of 2 cuts only at the first colon. "a:b:c" gives the
                        // symbol "a" and the tooltip "b:c", and an entry without a colon gives a
                        // single part.
                        string[] outputString = inputSymbolString.Split(new char[] { ':' }, 2);
                        int lengthOutputString = outputString.GetLength(0);

                        // Only entries with a colon add a tooltip. A keyboard's tooltip list can
                        // therefore be shorter than its symbol list, and tooltip n pairs with
                        // symbol n only if every earlier entry on that keyboard had a colon.
                        if (lengthOutputString >= 2)
                        {
                            tempToolTipList.Add(outputString[1]);
                            tempList.Add(outputString[0]);
                        }
                        else
                            if (lengthOutputString == 1)
                            {
                                tempList.Add(outputString[0]);
                            }
                    }
                }
            }
           
            //Delete empty keyboards
            for (int index = keyboardSymbolList.Count - 1; index >= 0; index--)
            {
                if ((keyboardSymbolList[index] as StringCollection).Count == 0)
                {
                    keyboardSymbolList.RemoveAt(index);
                    keyboardToolTipList.RemoveAt(index);
                    KeyboardCount -= 1;
                }
            }

        }

        /// <summary>
        /// Updates the Symbol keyboards with symbols
        /// </summary>
        private void UpdateKeyboard()
        {
            // Blanks every button first, so buttons past the current keyboard's symbol count stay
            // empty.
            ClearKeyboard();

            // kdbIndex counts down from KeyboardCount while index counts up, so activator i is
            // labelled with the first symbol of keyboard KeyboardCount - i. With 3 keyboards,
            // activators 0, 1 and 2 show keyboards 3, 2 and 1.
            for (int index = 0, kdbIndex = KeyboardCount; index < KeyboardCount; index++, kdbIndex--)
            {
                (KeyboardActivatorButtonPanel.Controls[index]).Text =
                    GetPrintableString((keyboardSymbolList[kdbIndex - 1] as StringCollection)[0]);
            }

            // With no keyboards, the lookup of keyboard 1 throws ArgumentOutOfRangeException. The
            // exception is swallowed and the grid stays blank.
            try
            {
                StringCollection disp = (StringCollection)keyboardSymbolList[currentKeyboard - 1];
                int index = 0;
                // Symbols fill the buttons in panel order, and symbols past the last button are
                // not shown.
                foreach (SymbolKeyboardButton symbolbutton in KeyboardButtonPanel.Controls)
                {
                    if (index < disp.Count)
                    {
                        symbolbutton.Text = GetPrintableString(disp[index++]);
                    }
                }
            }
            catch (ArgumentOutOfRangeException)
            {
            }
        }

        /// <summary>
        /// Gets the tool tip string.
        /// </summary>
        /// <param name="stringInput">The string input.</param>
        /// <returns>Printable tool tip string</returns>
        private static string GetToolTipString(string stringInput)
        {
            int count = Encoding.Unicode.GetByteCount(stringInput);
            int htmlValue = 0;

            StringBuilder hTmlTag = null;

            if (count > 0)
            {
                byte[] bytes = new byte[count];

                hTmlTag = new StringBuilder("ALT + ");

                //Encoding into UTF-16
                bytes = Encoding.Unicode.GetBytes(stringInput);
                htmlValue = bytes[0];
                for (int byteIndex = count - 1; byteIndex > 0; byteIndex--)
                {
                    htmlValue += bytes[byteIndex] * (int)Math.Pow(16, Math.Pow(2, byteIndex));
                }
            }

            if (hTmlTag != null)
            {
                hTmlTag.Append("0");
                hTmlTag.Append(htmlValue.ToString());
                return hTmlTag.ToString();
            }

            return "";
        }

        /// <summary>
        /// Gets the printable string.
        /// </summary>
        /// <param name="symbolSet">The symbol set.</param>
        private static string GetPrintableString(string symbolSet)
        {
            if (symbolSet.Length == 6)
            {
                string substringFirst2Chars = symbolSet.Substring(0, 2);
                if (substringFirst2Chars.Equals("\\U") || substringFirst2Chars.Equals("\\u"))
                {
                    string returnString = null;
                    byte[] binary = new byte[2];
                    try
                    {
                        binary[1] = System.Convert.ToByte(symbolSet.Substring(2, 2), 16);
                        binary[0] = System.Convert.ToByte(symbolSet.Substring(4, 2), 16);
                        //Decoding from UTF-16
                        returnString = Encoding.Unicode.GetString(binary);
                    }
                    catch (FormatException)
                    {
                        // A non-hex digit makes Convert.ToByte throw FormatException, and the
                        // entry then shows as an empty string.
                        return "";
                    }

                    return returnString;
                }
            }

            if (symbolSet.Length > 0)
            {
                return symbolSet.Substring(0, 1);
            }

            return "";
        }

        /// <summary>
        /// Clears the keyboard.
        /// </summary>
        private void ClearKeyboard()
        {
            // Only the texts are cleared. Check states and tab stops are left untouched.
            foreach (SymbolKeyboardButton tempRadioButton in KeyboardActivatorButtonPanel.Controls)
            {
                tempRadioButton.Text = "";
            }

            foreach (SymbolKeyboardButton tempRadioButton in KeyboardButtonPanel.Controls)
            {
                tempRadioButton.Text = "";
            }

        }

        /// <summary>
        /// Updates the symbol selection.
        /// </summary>
        private void UpdateSymbolSelection()
        {
            StringCollection tempList = null;
            int symbolIndex = -1;
            int keyboardButtonIndex = -1;
            // Keyboards are searched from 1 to KeyboardCount and symbols in list order, comparing
            // against the displayed form from GetPrintableString. When a symbol appears on several
            // keyboards, the first match wins.
            for (int index = 0; index < KeyboardCount; index++)
            {
                tempList = (StringCollection)(keyboardSymbolList[index]);
                //do linear search for symbol in given keyboard
                for (int symIndex = 0; symIndex < tempList.Count; symIndex++)
                {
                    if (currentSymbol == GetPrintableString(tempList[symIndex]))
                    {
                        symbolIndex = symIndex;
                        // Converts the list position to its activator index. With 3 keyboards, a
                        // match on keyboard 1 (list position 0) gives activator index 2.
                        keyboardButtonIndex = KeyboardCount - index - 1;
                        break;
                    }
                }
                if (symbolIndex != -1 && keyboardButtonIndex != -1)
                {
                    break;
                }
            }

            //Was the symbol present
            if (symbolIndex != -1 && keyboardButtonIndex != -1)
            {
                SymbolKeyboardButton foundButton = (KeyboardActivatorButtonPanel.Controls[keyboardButtonIndex] as SymbolKeyboardButton);
                SymbolKeyboardButton otherButton;
                for (int index = 0; index < KeyboardActivatorButtonPanel.Controls.Count; index++)
                {
                    otherButton = KeyboardActivatorButtonPanel.Controls[index] as SymbolKeyboardButton;
                    if (otherButton.Equals(foundButton))
                    {
                        // currentKeyboard must be set before CurrentKeyboardButton, because that
                        // setter copies it into keyboardWithSelButton.
                        currentKeyboard = KeyboardActivatorButtonPanel.Controls.Count - index;
                        // symbolIndex is the position in the keyboard's list. It equals the grid
                        // button index because UpdateKeyboard fills the buttons in that same
                        // order.
                        CurrentKeyboardButton =
                            KeyboardButtonPanel.Controls[symbolIndex] as SymbolKeyboardButton;
                        UpdateSelection(true);
                    }
                    // The found activator is unchecked here as well and is checked again after the
                    // loop, so it ends as the only checked activator.
                    otherButton.Checked = false;
                    otherButton.TabStop = false;
                }
                foundButton.Checked = true;
                foundButton.TabStop = true;
                // The redraw puts the found keyboard's symbols on the grid.
                UpdateKeyboard();
            }
            else //clear all selections
            {
                // With no match, every grid check is cleared, but the CurrentKeyboardButton
                // reference and keyboardWithSelButton are kept.
                for (int index = 0; index < KeyboardButtonPanel.Controls.Count; index++)
                {
                    SymbolKeyboardButton symbolButton = (SymbolKeyboardButton)KeyboardButtonPanel.Controls[index];
                    symbolButton.Checked = false;
                    symbolButton.TabStop = false;
                }
            }

        }

        #endregion

        #region Controls Handler
        /// <summary>
        /// Keyboard activator handler.
        /// </summary>
        /// <param name="sender">Object that raised the control.</param>
        /// <param name="e">EventArgs passed</param>
        private void kbdActivatorButton_Click(object sender, System.EventArgs e)
        {

            // A mouse press raises both MouseDown and Click, so activation runs twice. The second
            // run finds the same keyboard and leaves the same state.
            SymbolKeyboardButton symKeyboardButton = sender as SymbolKeyboardButton;
            if (symKeyboardButton != null)
            {
                HandleActivatorButtonActivation(symKeyboardButton);
            }
        }


        /// <summary>
        /// Keyboard activator button mouse down event handler.
        /// </summary>
        /// <param name="sender">Object that raised the control.</param>
        /// <param name="e">MouseEventArgs passed</param>
        private void kbdActivatorButton_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {

            SymbolKeyboardButton symKeyboardButton = sender as SymbolKeyboardButton;
            if (symKeyboardButton != null)
            {
                HandleActivatorButtonActivation(symKeyboardButton);
            }
        }


        /// <summary>
        /// Keyboard activator button key press event handler.
        /// </summary>
        /// <param name="sender">Object that raised the control.</param>
        /// <param name="e">KeyEventArgs passed</param>
        private void kbdActivatorButton_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {

            SymbolKeyboardButton symKeyboardButton = sender as SymbolKeyboardButton;
            if (symKeyboardButton != null)
            {
                // Only Enter and space activate, the same keys the symbol buttons accept.
                if (e.KeyChar == charEnter || e.KeyChar == charSpace)
                {
                    HandleActivatorButtonActivation(symKeyboardButton);
                }
            }
        }

        /// <summary>
        /// Handles the activator button activation. 
        /// </summary>
        /// <param name="symKbdButton">Activator button.</param>
        private void HandleActivatorButtonActivation(SymbolKeyboardButton symKbdButton)
        {
            //Get the keyboard/activator button selected
            SymbolKeyboardButton result = null;
            // Every activator is scanned. The one matching the sender sets currentKeyboard, and
            // all of them are unchecked, so after the loop only the sender is checked again.
            for (int index = 0; index < KeyboardActivatorButtonPanel.Controls.Count; index++)
            {
                result = KeyboardActivatorButtonPanel.Controls[index] as SymbolKeyboardButton;
                if (result.Equals(symKbdButton))
                {
                    currentKeyboard = KeyboardActivatorButtonPanel.Controls.Count - index;
                    // Because the grid buttons are shared, the checked button is shown only on the
                    // keyboard where it was chosen. Switching to any other keyboard clears all
                    // checks and gives the first button the tab stop.
                    if (currentKeyboard != keyboardWithSelButton)
                    {
                        UpdateSelection(false);
                    }
                    else
                    {
                        UpdateSelection(true);
                    }
                }
                result.Checked = false;
                result.TabStop = false;
            }

            symKbdButton.Checked = true;
            symKbdButton.TabStop = true;
            // UpdateKeyboard then refills the grid and the activator labels from the new keyboard.
            UpdateKeyboard();
        }

        /// <summary>
        /// Draws the border around the custom control.
        /// </summary>
        /// <param name="sender">Object that raised event.</param>
        /// <param name="e">PaintEventArgs passed</param>
        private void SymbolKeyboard_Paint(object sender, PaintEventArgs e)
        {
            // Draws a gray frame around the symbol panel in this control's coordinates. Bounds (6,
            // 32, 347, 120) inflate to (5, 31, 349, 122) and shift to (4, 30, 349, 122), so the
            // left and top lines sit 2 pixels outside the panel and the right and bottom lines sit
            // right beside it.
            Rectangle borderRect = KeyboardButtonPanel.Bounds;
            borderRect.Inflate(1, 1);
            borderRect.X -= 1;
            borderRect.Y -= 1;
            e.Graphics.DrawRectangle(System.Drawing.Pens.Gray, borderRect);
        }


        /// <summary>
        /// Symbol key press handler.
        /// </summary>
        /// <param name="sender">Object that raised event.</param>
        /// <param name="e">EventArgs passed</param>
        private void SymbolButton_KeyPressed(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {

            // Enter or space picks the focused symbol. All grid buttons are unchecked, and the
            // sender becomes CurrentKeyboardButton, which checks it, focuses it and records its
            // keyboard. SymbolClicked is then raised with the button's text, which is the
            // printable form of the symbol.
            if (e.KeyChar == charEnter || e.KeyChar == charSpace)
            {
                foreach (SymbolKeyboardButton tempRadioButton in KeyboardButtonPanel.Controls)
                {
                    tempRadioButton.TabStop = false;
                    tempRadioButton.Checked = false;
                }


                SymbolKeyboardButton symbolButton = sender as SymbolKeyboardButton;
                if (symbolButton != null)
                {
                    CurrentKeyboardButton = symbolButton;
                    // The event is raised only when it has a subscriber, and its sender is the
                    // grid button, not this control.
                    if (SymbolClicked != null)
                        SymbolClicked(sender, new SymbolKeyEventArgs(symbolButton.Text));
                }
            }
        }

        /// <summary>
        /// Symbol mouse clicked handler.
        /// </summary>
        /// <param name="sender">Object that raised event.</param>
        /// <param name="e">EventArgs passed</param>
        private void SymbolButton_MouseClicked(object sender, System.Windows.Forms.MouseEventArgs e)
        {

            // Makes the same selection as the Enter and space path, without any key check.
            foreach (SymbolKeyboardButton tempRadioButton in KeyboardButtonPanel.Controls)
            {
                tempRadioButton.TabStop = false;
                tempRadioButton.Checked = false;
            }

            SymbolKeyboardButton symbolButton = sender as SymbolKeyboardButton;
            if (symbolButton != null)
            {
                CurrentKeyboardButton = symbolButton;
                if (SymbolClicked != null)
                    SymbolClicked(sender, new SymbolKeyEventArgs(symbolButton.Text));
            }

        }

        /// <summary>
        /// Symbol mouse enter handler.
        /// </summary>
        /// <param name="sender">Object that raised event.</param>
        /// <param name="e">EventArgs passed</param>
        private void SymbolButton_MouseEntered(object sender, System.EventArgs e)
        {

            SymbolKeyboardButton symbolButton = sender as SymbolKeyboardButton;

            // If the sender is not found in the grid, index stays 0 and the first tooltip is used.
            int index = 0;

            if (symbolButton != null)
            {
                for (int i = 0; i < KeyboardButtonPanel.Controls.Count; i++)
                {
                    if (symbolButton.Equals((KeyboardButtonPanel.Controls[i] as SymbolKeyboardButton)))
                    {
                        index = i;
                        break;
                    }
                }
            }

            StringBuilder innerCaption = new StringBuilder();

            // Tooltips are looked up by grid position in the current keyboard's tooltip list. A
            // position past the end of that list shows "??", and when there are no keyboards the
            // tooltip is left empty.
            if (keyboardToolTipList.Count >= currentKeyboard)
            {
                StringCollection tempListToolTips = (StringCollection)keyboardToolTipList[currentKeyboard - 1];
                if (index < tempListToolTips.Count)
                {
                    innerCaption.Append(tempListToolTips[index]);
                }
                else
                    innerCaption.Append("??");
            }
            symbolButton.TooltipText = innerCaption.ToString();
        }

        /// <summary>
        /// Key down event for symbol button
        /// </summary>
        /// <param name="sender"> object reference</param>
        /// <param name="e"> event arguments</param>
        private void SymbolButton_KeyDown(object sender, KeyEventArgs e)
        {

            SymbolKeyboardButton symbolButton = sender as SymbolKeyboardButton;

            // The grid has four rows, so a row holds Count / 4 buttons. 48 / 4 = 12, so Up and
            // Down move 12 positions.
            int colWidth = KeyboardButtonPanel.Controls.Count / 4;

            int index = 0;

            if (symbolButton != null)
            {
                for (int i = 0; i < KeyboardButtonPanel.Controls.Count; i++)
                {
                    // TabStop is cleared on each button the loop visits, which means every button
                    // from the first one through the sender.
                    KeyboardButtonPanel.Controls[i].TabStop = false;
                    if (symbolButton.Equals((KeyboardButtonPanel.Controls[i] as SymbolKeyboardButton)))
                    {
                        index = i;
                        break;
                    }
                }
            }

            //Arrow keys
            switch (e.KeyCode)
            {
                case Keys.Up:
                    // In the top row (index below 12), Up does nothing. Index 20 moves to 8.
                    if ((index - colWidth) >= 0)
                    {
                        KeyboardButtonPanel.Controls[index - colWidth].Focus();
                    }
                    break;
                case Keys.Down:
                    // In the bottom row, Down does nothing. From index 40 the target would be 52,
                    // which is past index 47.
                    if ((index + colWidth) < KeyboardButtonPanel.Controls.Count)
                    {
                        KeyboardButtonPanel.Controls[index + colWidth].Focus();
                    }
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Handles down and up ctrl buttons
        /// </summary>
        /// <param name="sender">Object that raised event.</param>
        /// <param name="e">EventArgs passed</param>
        private void kbdActivatorButton_KeyDown(object sender, KeyEventArgs e)
        {

            SymbolKeyboardButton symbolButton = sender as SymbolKeyboardButton;

            int index = 0;
            if (symbolButton != null)
            {
                for (int i = 0; i < KeyboardActivatorButtonPanel.Controls.Count; i++)
                {
                    if (symbolButton.Equals((KeyboardActivatorButtonPanel.Controls[i] as SymbolKeyboardButton)))
                    {
                        index = i;
                        break;
                    }
                }

            }

            //Arrow keys
            switch (e.KeyCode)
            {
                case Keys.Up:
                    // Up moves to the next higher panel index, which is one button left and one
                    // keyboard lower. It wraps from the leftmost button to index 0, so with 3
                    // activators index 2 goes to 0.
                    index = index + 1;
                    if (index >= KeyboardActivatorButtonPanel.Controls.Count)
                    {
                        index = 0;
                    }
                    // Moving focus runs this activator's Enter handler, which updates
                    // currentKeyboard. The grid is not redrawn here.
                    KeyboardActivatorButtonPanel.Controls[index].Focus();
                    KeyboardActivatorButtonPanel.Controls[index].TabStop = true;
                    ((KeyboardActivatorButtonPanel.Controls[index] as SymbolKeyboardButton)).Checked = true;
                    break;
                case Keys.Down:
                    // Down moves one button right and wraps from index 0 to the last index.
                    index = index - 1;
                    if (index < 0)
                    {
                        index = KeyboardActivatorButtonPanel.Controls.Count - 1;
                    }
                    KeyboardActivatorButtonPanel.Controls[index].Focus();
                    KeyboardActivatorButtonPanel.Controls[index].TabStop = true;
                    ((KeyboardActivatorButtonPanel.Controls[index] as SymbolKeyboardButton)).Checked = true;
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Handles ctrl button activation
        /// </summary>
        /// <param name="sender">Object that raised event.</param>
        /// <param name="e">EventArgs passed</param>
        private void kbActivatorButton_Enter(object sender, EventArgs e)
        {

            SymbolKeyboardButton symbolButton = sender as SymbolKeyboardButton;

            if (symbolButton != null)
            {
                // Focusing an activator makes its keyboard current without a redraw, then picks
                // which grid button Tab reaches next.
                for (int i = 0; i < KeyboardActivatorButtonPanel.Controls.Count; i++)
                {
                    SymbolKeyboardButton activatorButton = KeyboardActivatorButtonPanel.Controls[i] as SymbolKeyboardButton;
                    if (activatorButton.Equals(symbolButton))
                    {
                        currentKeyboard = KeyboardActivatorButtonPanel.Controls.Count - i;
                        break;
                    }
                }

                // When nothing is selected yet, the first grid button takes the tab stop.
                if (CurrentKeyboardButton == null)
                {
                    if (KeyboardButtonPanel.Controls.Count > 0)
                    {
                        KeyboardButtonPanel.Controls[0].TabStop = true;
                    }
                }
                else
                {
                    // A selection made on another keyboard gives up its tab stop to the first grid
                    // button. On its own keyboard it keeps the tab stop.
                    if (currentKeyboard != keyboardWithSelButton)
                    {
                        CurrentKeyboardButton.TabStop = false;
                        if (KeyboardButtonPanel.Controls.Count > 0)
                        {
                            KeyboardButtonPanel.Controls[0].TabStop = true;
                        }
                    }
                    else
                        CurrentKeyboardButton.TabStop = true;
                }
            }
        }
        #endregion

        #region Windows Controls Generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">DISPOSING</param>
        protected override void Dispose(bool disposing)
        {
            // The designer container is released only when disposing is true. base.Dispose then
            // disposes the child controls, including both panels and their buttons.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);

        }

        #region Windows.Forms.Controls
        /// <summary>
        /// Keyboard button panel
        /// </summary>
        private Panel KeyboardButtonPanel;
        /// <summary>
        /// Keyboard activator button panel
        /// </summary>
        private Panel KeyboardActivatorButtonPanel;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton50;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton49;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton48;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton47;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton46;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton45;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton44;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton43;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton42;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton41;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton40;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton39;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton38;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton37;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton36;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton35;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton34;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton33;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton32;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton31;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton30;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton29;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton28;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton27;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton26;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton25;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton24;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton23;
        /// <summary>
        /// Symbol keyboard button
        /// </summary> 
        private SymbolKeyboardButton radioButton22;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton21;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton20;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton19;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton18;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton17;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton16;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton15;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton14;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton13;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton12;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton11;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton10;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton9;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton8;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton7;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton6;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton5;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton4;
        /// <summary>
        /// Symbol keyboard button
        /// </summary>
        private SymbolKeyboardButton radioButton3;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        #endregion

        #region Windows.Forms Control generated code
        /// <summary>
        /// Initialize.
        /// </summary>
        private void InitializeComponent()
        {
            this.KeyboardButtonPanel = new System.Windows.Forms.Panel();
            this.radioButton3 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton4 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton5 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton6 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton7 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton8 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton9 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton10 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton11 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton12 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton13 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton14 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton15 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton16 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton17 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton18 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton19 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton20 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton21 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton22 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton23 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton24 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton25 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton26 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton27 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton28 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton29 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton30 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton31 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton32 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton33 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton34 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton35 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton36 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton37 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton38 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton39 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton40 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton41 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton42 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton43 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton44 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton45 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton46 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton47 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton48 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton49 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.radioButton50 = new Zentevik.Pronto.Controls.SymbolKeyboardButton();
            this.KeyboardActivatorButtonPanel = new System.Windows.Forms.Panel();
            this.KeyboardButtonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // KeyboardButtonPanel
            // 
            this.KeyboardButtonPanel.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.KeyboardButtonPanel.Controls.Add(this.radioButton3);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton4);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton5);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton6);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton7);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton8);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton9);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton10);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton11);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton12);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton13);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton14);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton15);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton16);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton17);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton18);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton19);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton20);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton21);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton22);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton23);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton24);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton25);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton26);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton27);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton28);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton29);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton30);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton31);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton32);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton33);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton34);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton35);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton36);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton37);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton38);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton39);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton40);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton41);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton42);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton43);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton44);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton45);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton46);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton47);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton48);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton49);
            this.KeyboardButtonPanel.Controls.Add(this.radioButton50);
            this.KeyboardButtonPanel.Location = new System.Drawing.Point(6, 32);
            this.KeyboardButtonPanel.Name = "KeyboardButtonPanel";
            this.KeyboardButtonPanel.Size = new System.Drawing.Size(347, 120);
            this.KeyboardButtonPanel.TabIndex = 1;
            // 
            // radioButton3
            // 
            this.radioButton3.AutoCheck = false;
            this.radioButton3.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton3.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton3.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton3.Location = new System.Drawing.Point(5, 4);
            this.radioButton3.Name = "radioButton3";
            this.radioButton3.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton3.NormalColor = System.Drawing.Color.Gray;
            this.radioButton3.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton3.Size = new System.Drawing.Size(26, 26);
            this.radioButton3.TabIndex = 1;
            this.radioButton3.TabStop = true;
            this.radioButton3.TooltipText = "";
            this.radioButton3.UseCompatibleTextRendering = true;
            this.radioButton3.UseVisualStyleBackColor = true;
            this.radioButton3.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton3.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton3.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton4
            // 
            this.radioButton4.AutoCheck = false;
            this.radioButton4.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton4.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton4.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton4.Location = new System.Drawing.Point(32, 4);
            this.radioButton4.Name = "radioButton4";
            this.radioButton4.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton4.NormalColor = System.Drawing.Color.Gray;
            this.radioButton4.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton4.Size = new System.Drawing.Size(26, 26);
            this.radioButton4.TabIndex = 2;
            this.radioButton4.TooltipText = "";
            this.radioButton4.UseCompatibleTextRendering = true;
            this.radioButton4.UseVisualStyleBackColor = true;
            this.radioButton4.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton4.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton4.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton4.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton5
            // 
            this.radioButton5.AutoCheck = false;
            this.radioButton5.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton5.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton5.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton5.Location = new System.Drawing.Point(59, 4);
            this.radioButton5.Name = "radioButton5";
            this.radioButton5.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton5.NormalColor = System.Drawing.Color.Gray;
            this.radioButton5.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton5.Size = new System.Drawing.Size(26, 26);
            this.radioButton5.TabIndex = 3;
            this.radioButton5.TooltipText = "";
            this.radioButton5.UseCompatibleTextRendering = true;
            this.radioButton5.UseVisualStyleBackColor = true;
            this.radioButton5.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton5.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton5.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton5.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton6
            // 
            this.radioButton6.AutoCheck = false;
            this.radioButton6.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton6.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton6.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton6.Location = new System.Drawing.Point(86, 4);
            this.radioButton6.Name = "radioButton6";
            this.radioButton6.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton6.NormalColor = System.Drawing.Color.Gray;
            this.radioButton6.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton6.Size = new System.Drawing.Size(26, 26);
            this.radioButton6.TabIndex = 4;
            this.radioButton6.TooltipText = "";
            this.radioButton6.UseCompatibleTextRendering = true;
            this.radioButton6.UseVisualStyleBackColor = true;
            this.radioButton6.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton6.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton6.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton6.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton7
            // 
            this.radioButton7.AutoCheck = false;
            this.radioButton7.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton7.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton7.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton7.Location = new System.Drawing.Point(113, 4);
            this.radioButton7.Name = "radioButton7";
            this.radioButton7.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton7.NormalColor = System.Drawing.Color.Gray;
            this.radioButton7.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton7.Size = new System.Drawing.Size(26, 26);
            this.radioButton7.TabIndex = 5;
            this.radioButton7.TooltipText = "";
            this.radioButton7.UseCompatibleTextRendering = true;
            this.radioButton7.UseVisualStyleBackColor = true;
            this.radioButton7.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton7.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton7.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton7.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton8
            // 
            this.radioButton8.AutoCheck = false;
            this.radioButton8.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton8.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton8.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton8.Location = new System.Drawing.Point(140, 4);
            this.radioButton8.Name = "radioButton8";
            this.radioButton8.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton8.NormalColor = System.Drawing.Color.Gray;
            this.radioButton8.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton8.Size = new System.Drawing.Size(26, 26);
            this.radioButton8.TabIndex = 6;
            this.radioButton8.TooltipText = "";
            this.radioButton8.UseCompatibleTextRendering = true;
            this.radioButton8.UseVisualStyleBackColor = true;
            this.radioButton8.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton8.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton8.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton8.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton9
            // 
            this.radioButton9.AutoCheck = false;
            this.radioButton9.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton9.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton9.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton9.Location = new System.Drawing.Point(167, 4);
            this.radioButton9.Name = "radioButton9";
            this.radioButton9.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton9.NormalColor = System.Drawing.Color.Gray;
            this.radioButton9.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton9.Size = new System.Drawing.Size(26, 26);
            this.radioButton9.TabIndex = 7;
            this.radioButton9.TooltipText = "";
            this.radioButton9.UseCompatibleTextRendering = true;
            this.radioButton9.UseVisualStyleBackColor = true;
            this.radioButton9.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton9.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton9.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton9.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton10
            // 
            this.radioButton10.AutoCheck = false;
            this.radioButton10.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton10.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton10.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton10.Location = new System.Drawing.Point(194, 4);
            this.radioButton10.Name = "radioButton10";
            this.radioButton10.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton10.NormalColor = System.Drawing.Color.Gray;
            this.radioButton10.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton10.Size = new System.Drawing.Size(26, 26);
            this.radioButton10.TabIndex = 8;
            this.radioButton10.TooltipText = "";
            this.radioButton10.UseCompatibleTextRendering = true;
            this.radioButton10.UseVisualStyleBackColor = true;
            this.radioButton10.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton10.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton10.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton10.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton11
            // 
            this.radioButton11.AutoCheck = false;
            this.radioButton11.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton11.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton11.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton11.Location = new System.Drawing.Point(221, 4);
            this.radioButton11.Name = "radioButton11";
            this.radioButton11.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton11.NormalColor = System.Drawing.Color.Gray;
            this.radioButton11.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton11.Size = new System.Drawing.Size(26, 26);
            this.radioButton11.TabIndex = 9;
            this.radioButton11.TooltipText = "";
            this.radioButton11.UseCompatibleTextRendering = true;
            this.radioButton11.UseVisualStyleBackColor = true;
            this.radioButton11.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton11.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton11.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton11.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton12
            // 
            this.radioButton12.AutoCheck = false;
            this.radioButton12.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton12.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton12.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton12.Location = new System.Drawing.Point(248, 4);
            this.radioButton12.Name = "radioButton12";
            this.radioButton12.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton12.NormalColor = System.Drawing.Color.Gray;
            this.radioButton12.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton12.Size = new System.Drawing.Size(26, 26);
            this.radioButton12.TabIndex = 10;
            this.radioButton12.TooltipText = "";
            this.radioButton12.UseCompatibleTextRendering = true;
            this.radioButton12.UseVisualStyleBackColor = true;
            this.radioButton12.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton12.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton12.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton12.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton13
            // 
            this.radioButton13.AutoCheck = false;
            this.radioButton13.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton13.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton13.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton13.Location = new System.Drawing.Point(275, 4);
            this.radioButton13.Name = "radioButton13";
            this.radioButton13.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton13.NormalColor = System.Drawing.Color.Gray;
            this.radioButton13.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton13.Size = new System.Drawing.Size(26, 26);
            this.radioButton13.TabIndex = 11;
            this.radioButton13.TooltipText = "";
            this.radioButton13.UseCompatibleTextRendering = true;
            this.radioButton13.UseVisualStyleBackColor = true;
            this.radioButton13.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton13.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton13.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton13.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton14
            // 
            this.radioButton14.AutoCheck = false;
            this.radioButton14.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton14.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton14.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton14.Location = new System.Drawing.Point(302, 4);
            this.radioButton14.Name = "radioButton14";
            this.radioButton14.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton14.NormalColor = System.Drawing.Color.Gray;
            this.radioButton14.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton14.Size = new System.Drawing.Size(26, 26);
            this.radioButton14.TabIndex = 12;
            this.radioButton14.TooltipText = "";
            this.radioButton14.UseCompatibleTextRendering = true;
            this.radioButton14.UseMnemonic = false;
            this.radioButton14.UseVisualStyleBackColor = true;
            this.radioButton14.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton14.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton14.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton14.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton15
            // 
            this.radioButton15.AutoCheck = false;
            this.radioButton15.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton15.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton15.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton15.Location = new System.Drawing.Point(18, 32);
            this.radioButton15.Name = "radioButton15";
            this.radioButton15.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton15.NormalColor = System.Drawing.Color.Gray;
            this.radioButton15.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton15.Size = new System.Drawing.Size(26, 26);
            this.radioButton15.TabIndex = 13;
            this.radioButton15.TooltipText = "";
            this.radioButton15.UseCompatibleTextRendering = true;
            this.radioButton15.UseVisualStyleBackColor = true;
            this.radioButton15.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton15.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton15.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton15.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton16
            // 
            this.radioButton16.AutoCheck = false;
            this.radioButton16.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton16.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton16.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton16.Location = new System.Drawing.Point(45, 32);
            this.radioButton16.Name = "radioButton16";
            this.radioButton16.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton16.NormalColor = System.Drawing.Color.Gray;
            this.radioButton16.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton16.Size = new System.Drawing.Size(26, 26);
            this.radioButton16.TabIndex = 14;
            this.radioButton16.TooltipText = "";
            this.radioButton16.UseCompatibleTextRendering = true;
            this.radioButton16.UseVisualStyleBackColor = true;
            this.radioButton16.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton16.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton16.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton16.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton17
            // 
            this.radioButton17.AutoCheck = false;
            this.radioButton17.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton17.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton17.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton17.Location = new System.Drawing.Point(72, 32);
            this.radioButton17.Name = "radioButton17";
            this.radioButton17.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton17.NormalColor = System.Drawing.Color.Gray;
            this.radioButton17.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton17.Size = new System.Drawing.Size(26, 26);
            this.radioButton17.TabIndex = 15;
            this.radioButton17.TooltipText = "";
            this.radioButton17.UseCompatibleTextRendering = true;
            this.radioButton17.UseVisualStyleBackColor = true;
            this.radioButton17.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton17.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton17.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton17.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton18
            // 
            this.radioButton18.AutoCheck = false;
            this.radioButton18.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton18.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton18.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton18.Location = new System.Drawing.Point(99, 32);
            this.radioButton18.Name = "radioButton18";
            this.radioButton18.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton18.NormalColor = System.Drawing.Color.Gray;
            this.radioButton18.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton18.Size = new System.Drawing.Size(26, 26);
            this.radioButton18.TabIndex = 16;
            this.radioButton18.TooltipText = "";
            this.radioButton18.UseCompatibleTextRendering = true;
            this.radioButton18.UseVisualStyleBackColor = true;
            this.radioButton18.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton18.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton18.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton18.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton19
            // 
            this.radioButton19.AutoCheck = false;
            this.radioButton19.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton19.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton19.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton19.Location = new System.Drawing.Point(126, 32);
            this.radioButton19.Name = "radioButton19";
            this.radioButton19.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton19.NormalColor = System.Drawing.Color.Gray;
            this.radioButton19.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton19.Size = new System.Drawing.Size(26, 26);
            this.radioButton19.TabIndex = 17;
            this.radioButton19.TooltipText = "";
            this.radioButton19.UseCompatibleTextRendering = true;
            this.radioButton19.UseVisualStyleBackColor = true;
            this.radioButton19.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton19.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton19.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton19.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton20
            // 
            this.radioButton20.AutoCheck = false;
            this.radioButton20.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton20.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton20.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton20.Location = new System.Drawing.Point(153, 32);
            this.radioButton20.Name = "radioButton20";
            this.radioButton20.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton20.NormalColor = System.Drawing.Color.Gray;
            this.radioButton20.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton20.Size = new System.Drawing.Size(26, 26);
            this.radioButton20.TabIndex = 18;
            this.radioButton20.TooltipText = "";
            this.radioButton20.UseCompatibleTextRendering = true;
            this.radioButton20.UseVisualStyleBackColor = true;
            this.radioButton20.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton20.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton20.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton20.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton21
            // 
            this.radioButton21.AutoCheck = false;
            this.radioButton21.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton21.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton21.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton21.Location = new System.Drawing.Point(180, 32);
            this.radioButton21.Name = "radioButton21";
            this.radioButton21.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton21.NormalColor = System.Drawing.Color.Gray;
            this.radioButton21.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton21.Size = new System.Drawing.Size(26, 26);
            this.radioButton21.TabIndex = 19;
            this.radioButton21.TooltipText = "";
            this.radioButton21.UseCompatibleTextRendering = true;
            this.radioButton21.UseVisualStyleBackColor = true;
            this.radioButton21.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton21.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton21.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton21.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton22
            // 
            this.radioButton22.AutoCheck = false;
            this.radioButton22.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton22.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton22.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton22.Location = new System.Drawing.Point(207, 32);
            this.radioButton22.Name = "radioButton22";
            this.radioButton22.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton22.NormalColor = System.Drawing.Color.Gray;
            this.radioButton22.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton22.Size = new System.Drawing.Size(26, 26);
            this.radioButton22.TabIndex = 20;
            this.radioButton22.TooltipText = "";
            this.radioButton22.UseCompatibleTextRendering = true;
            this.radioButton22.UseVisualStyleBackColor = true;
            this.radioButton22.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton22.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton22.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton22.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton23
            // 
            this.radioButton23.AutoCheck = false;
            this.radioButton23.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton23.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton23.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton23.Location = new System.Drawing.Point(234, 32);
            this.radioButton23.Name = "radioButton23";
            this.radioButton23.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton23.NormalColor = System.Drawing.Color.Gray;
            this.radioButton23.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton23.Size = new System.Drawing.Size(26, 26);
            this.radioButton23.TabIndex = 21;
            this.radioButton23.TooltipText = "";
            this.radioButton23.UseCompatibleTextRendering = true;
            this.radioButton23.UseVisualStyleBackColor = true;
            this.radioButton23.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton23.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton23.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton23.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton24
            // 
            this.radioButton24.AutoCheck = false;
            this.radioButton24.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton24.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton24.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton24.Location = new System.Drawing.Point(261, 32);
            this.radioButton24.Name = "radioButton24";
            this.radioButton24.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton24.NormalColor = System.Drawing.Color.Gray;
            this.radioButton24.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton24.Size = new System.Drawing.Size(26, 26);
            this.radioButton24.TabIndex = 22;
            this.radioButton24.TooltipText = "";
            this.radioButton24.UseCompatibleTextRendering = true;
            this.radioButton24.UseVisualStyleBackColor = true;
            this.radioButton24.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton24.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton24.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton24.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton25
            // 
            this.radioButton25.AutoCheck = false;
            this.radioButton25.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton25.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton25.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton25.Location = new System.Drawing.Point(288, 32);
            this.radioButton25.Name = "radioButton25";
            this.radioButton25.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton25.NormalColor = System.Drawing.Color.Gray;
            this.radioButton25.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton25.Size = new System.Drawing.Size(26, 26);
            this.radioButton25.TabIndex = 23;
            this.radioButton25.TooltipText = "";
            this.radioButton25.UseCompatibleTextRendering = true;
            this.radioButton25.UseVisualStyleBackColor = true;
            this.radioButton25.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton25.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton25.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton25.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton26
            // 
            this.radioButton26.AutoCheck = false;
            this.radioButton26.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton26.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton26.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton26.Location = new System.Drawing.Point(315, 32);
            this.radioButton26.Name = "radioButton26";
            this.radioButton26.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton26.NormalColor = System.Drawing.Color.Gray;
            this.radioButton26.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton26.Size = new System.Drawing.Size(26, 26);
            this.radioButton26.TabIndex = 24;
            this.radioButton26.TooltipText = "";
            this.radioButton26.UseCompatibleTextRendering = true;
            this.radioButton26.UseVisualStyleBackColor = true;
            this.radioButton26.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton26.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton26.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton26.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton27
            // 
            this.radioButton27.AutoCheck = false;
            this.radioButton27.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton27.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton27.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton27.Location = new System.Drawing.Point(5, 60);
            this.radioButton27.Name = "radioButton27";
            this.radioButton27.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton27.NormalColor = System.Drawing.Color.Gray;
            this.radioButton27.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton27.Size = new System.Drawing.Size(26, 26);
            this.radioButton27.TabIndex = 25;
            this.radioButton27.TooltipText = "";
            this.radioButton27.UseCompatibleTextRendering = true;
            this.radioButton27.UseVisualStyleBackColor = true;
            this.radioButton27.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton27.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton27.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton27.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton28
            // 
            this.radioButton28.AutoCheck = false;
            this.radioButton28.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton28.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton28.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton28.Location = new System.Drawing.Point(32, 60);
            this.radioButton28.Name = "radioButton28";
            this.radioButton28.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton28.NormalColor = System.Drawing.Color.Gray;
            this.radioButton28.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton28.Size = new System.Drawing.Size(26, 26);
            this.radioButton28.TabIndex = 26;
            this.radioButton28.TooltipText = "";
            this.radioButton28.UseCompatibleTextRendering = true;
            this.radioButton28.UseVisualStyleBackColor = true;
            this.radioButton28.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton28.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton28.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton28.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton29
            // 
            this.radioButton29.AutoCheck = false;
            this.radioButton29.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton29.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton29.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton29.Location = new System.Drawing.Point(59, 60);
            this.radioButton29.Name = "radioButton29";
            this.radioButton29.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton29.NormalColor = System.Drawing.Color.Gray;
            this.radioButton29.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton29.Size = new System.Drawing.Size(26, 26);
            this.radioButton29.TabIndex = 27;
            this.radioButton29.TooltipText = "";
            this.radioButton29.UseCompatibleTextRendering = true;
            this.radioButton29.UseVisualStyleBackColor = true;
            this.radioButton29.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton29.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton29.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton29.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton30
            // 
            this.radioButton30.AutoCheck = false;
            this.radioButton30.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton30.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton30.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton30.Location = new System.Drawing.Point(86, 60);
            this.radioButton30.Name = "radioButton30";
            this.radioButton30.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton30.NormalColor = System.Drawing.Color.Gray;
            this.radioButton30.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton30.Size = new System.Drawing.Size(26, 26);
            this.radioButton30.TabIndex = 28;
            this.radioButton30.TooltipText = "";
            this.radioButton30.UseCompatibleTextRendering = true;
            this.radioButton30.UseVisualStyleBackColor = true;
            this.radioButton30.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton30.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton30.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton30.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton31
            // 
            this.radioButton31.AutoCheck = false;
            this.radioButton31.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton31.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton31.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton31.Location = new System.Drawing.Point(113, 60);
            this.radioButton31.Name = "radioButton31";
            this.radioButton31.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton31.NormalColor = System.Drawing.Color.Gray;
            this.radioButton31.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton31.Size = new System.Drawing.Size(26, 26);
            this.radioButton31.TabIndex = 29;
            this.radioButton31.TooltipText = "";
            this.radioButton31.UseCompatibleTextRendering = true;
            this.radioButton31.UseVisualStyleBackColor = true;
            this.radioButton31.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton31.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton31.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton31.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton32
            // 
            this.radioButton32.AutoCheck = false;
            this.radioButton32.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton32.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton32.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton32.Location = new System.Drawing.Point(140, 60);
            this.radioButton32.Name = "radioButton32";
            this.radioButton32.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton32.NormalColor = System.Drawing.Color.Gray;
            this.radioButton32.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton32.Size = new System.Drawing.Size(26, 26);
            this.radioButton32.TabIndex = 30;
            this.radioButton32.TooltipText = "";
            this.radioButton32.UseCompatibleTextRendering = true;
            this.radioButton32.UseVisualStyleBackColor = true;
            this.radioButton32.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton32.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton32.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton32.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton33
            // 
            this.radioButton33.AutoCheck = false;
            this.radioButton33.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton33.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton33.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton33.Location = new System.Drawing.Point(167, 60);
            this.radioButton33.Name = "radioButton33";
            this.radioButton33.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton33.NormalColor = System.Drawing.Color.Gray;
            this.radioButton33.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton33.Size = new System.Drawing.Size(26, 26);
            this.radioButton33.TabIndex = 31;
            this.radioButton33.TooltipText = "";
            this.radioButton33.UseCompatibleTextRendering = true;
            this.radioButton33.UseVisualStyleBackColor = true;
            this.radioButton33.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton33.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton33.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton33.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton34
            // 
            this.radioButton34.AutoCheck = false;
            this.radioButton34.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton34.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton34.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton34.Location = new System.Drawing.Point(194, 60);
            this.radioButton34.Name = "radioButton34";
            this.radioButton34.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton34.NormalColor = System.Drawing.Color.Gray;
            this.radioButton34.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton34.Size = new System.Drawing.Size(26, 26);
            this.radioButton34.TabIndex = 32;
            this.radioButton34.TooltipText = "";
            this.radioButton34.UseCompatibleTextRendering = true;
            this.radioButton34.UseVisualStyleBackColor = true;
            this.radioButton34.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton34.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton34.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton34.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton35
            // 
            this.radioButton35.AutoCheck = false;
            this.radioButton35.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton35.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton35.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton35.Location = new System.Drawing.Point(221, 60);
            this.radioButton35.Name = "radioButton35";
            this.radioButton35.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton35.NormalColor = System.Drawing.Color.Gray;
            this.radioButton35.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton35.Size = new System.Drawing.Size(26, 26);
            this.radioButton35.TabIndex = 33;
            this.radioButton35.TooltipText = "";
            this.radioButton35.UseCompatibleTextRendering = true;
            this.radioButton35.UseVisualStyleBackColor = true;
            this.radioButton35.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton35.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton35.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton35.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton36
            // 
            this.radioButton36.AutoCheck = false;
            this.radioButton36.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton36.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton36.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton36.Location = new System.Drawing.Point(248, 60);
            this.radioButton36.Name = "radioButton36";
            this.radioButton36.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton36.NormalColor = System.Drawing.Color.Gray;
            this.radioButton36.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton36.Size = new System.Drawing.Size(26, 26);
            this.radioButton36.TabIndex = 34;
            this.radioButton36.TooltipText = "";
            this.radioButton36.UseCompatibleTextRendering = true;
            this.radioButton36.UseVisualStyleBackColor = true;
            this.radioButton36.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton36.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton36.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton36.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton37
            // 
            this.radioButton37.AutoCheck = false;
            this.radioButton37.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton37.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton37.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton37.Location = new System.Drawing.Point(275, 60);
            this.radioButton37.Name = "radioButton37";
            this.radioButton37.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton37.NormalColor = System.Drawing.Color.Gray;
            this.radioButton37.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton37.Size = new System.Drawing.Size(26, 26);
            this.radioButton37.TabIndex = 35;
            this.radioButton37.TooltipText = "";
            this.radioButton37.UseCompatibleTextRendering = true;
            this.radioButton37.UseVisualStyleBackColor = true;
            this.radioButton37.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton37.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton37.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton37.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton38
            // 
            this.radioButton38.AutoCheck = false;
            this.radioButton38.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton38.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton38.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton38.Location = new System.Drawing.Point(302, 60);
            this.radioButton38.Name = "radioButton38";
            this.radioButton38.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton38.NormalColor = System.Drawing.Color.Gray;
            this.radioButton38.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton38.Size = new System.Drawing.Size(26, 26);
            this.radioButton38.TabIndex = 36;
            this.radioButton38.TooltipText = "";
            this.radioButton38.UseCompatibleTextRendering = true;
            this.radioButton38.UseVisualStyleBackColor = true;
            this.radioButton38.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton38.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton38.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton38.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton39
            // 
            this.radioButton39.AutoCheck = false;
            this.radioButton39.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton39.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton39.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton39.Location = new System.Drawing.Point(18, 88);
            this.radioButton39.Name = "radioButton39";
            this.radioButton39.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton39.NormalColor = System.Drawing.Color.Gray;
            this.radioButton39.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton39.Size = new System.Drawing.Size(26, 26);
            this.radioButton39.TabIndex = 37;
            this.radioButton39.TooltipText = "";
            this.radioButton39.UseCompatibleTextRendering = true;
            this.radioButton39.UseVisualStyleBackColor = true;
            this.radioButton39.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton39.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton39.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton39.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton40
            // 
            this.radioButton40.AutoCheck = false;
            this.radioButton40.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton40.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton40.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton40.Location = new System.Drawing.Point(45, 88);
            this.radioButton40.Name = "radioButton40";
            this.radioButton40.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton40.NormalColor = System.Drawing.Color.Gray;
            this.radioButton40.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton40.Size = new System.Drawing.Size(26, 26);
            this.radioButton40.TabIndex = 38;
            this.radioButton40.TooltipText = "";
            this.radioButton40.UseCompatibleTextRendering = true;
            this.radioButton40.UseVisualStyleBackColor = true;
            this.radioButton40.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton40.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton40.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton40.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton41
            // 
            this.radioButton41.AutoCheck = false;
            this.radioButton41.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton41.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton41.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton41.Location = new System.Drawing.Point(72, 88);
            this.radioButton41.Name = "radioButton41";
            this.radioButton41.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton41.NormalColor = System.Drawing.Color.Gray;
            this.radioButton41.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton41.Size = new System.Drawing.Size(26, 26);
            this.radioButton41.TabIndex = 39;
            this.radioButton41.TooltipText = "";
            this.radioButton41.UseCompatibleTextRendering = true;
            this.radioButton41.UseVisualStyleBackColor = true;
            this.radioButton41.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton41.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton41.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton41.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton42
            // 
            this.radioButton42.AutoCheck = false;
            this.radioButton42.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton42.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton42.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton42.Location = new System.Drawing.Point(99, 88);
            this.radioButton42.Name = "radioButton42";
            this.radioButton42.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton42.NormalColor = System.Drawing.Color.Gray;
            this.radioButton42.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton42.Size = new System.Drawing.Size(26, 26);
            this.radioButton42.TabIndex = 40;
            this.radioButton42.TooltipText = "";
            this.radioButton42.UseCompatibleTextRendering = true;
            this.radioButton42.UseVisualStyleBackColor = true;
            this.radioButton42.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton42.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton42.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton42.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton43
            // 
            this.radioButton43.AutoCheck = false;
            this.radioButton43.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton43.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton43.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton43.Location = new System.Drawing.Point(126, 88);
            this.radioButton43.Name = "radioButton43";
            this.radioButton43.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton43.NormalColor = System.Drawing.Color.Gray;
            this.radioButton43.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton43.Size = new System.Drawing.Size(26, 26);
            this.radioButton43.TabIndex = 41;
            this.radioButton43.TooltipText = "";
            this.radioButton43.UseCompatibleTextRendering = true;
            this.radioButton43.UseVisualStyleBackColor = true;
            this.radioButton43.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton43.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton43.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton43.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton44
            // 
            this.radioButton44.AutoCheck = false;
            this.radioButton44.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton44.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton44.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton44.Location = new System.Drawing.Point(153, 88);
            this.radioButton44.Name = "radioButton44";
            this.radioButton44.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton44.NormalColor = System.Drawing.Color.Gray;
            this.radioButton44.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton44.Size = new System.Drawing.Size(26, 26);
            this.radioButton44.TabIndex = 42;
            this.radioButton44.TooltipText = "";
            this.radioButton44.UseCompatibleTextRendering = true;
            this.radioButton44.UseVisualStyleBackColor = true;
            this.radioButton44.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton44.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton44.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton44.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton45
            // 
            this.radioButton45.AutoCheck = false;
            this.radioButton45.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton45.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton45.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton45.Location = new System.Drawing.Point(180, 88);
            this.radioButton45.Name = "radioButton45";
            this.radioButton45.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton45.NormalColor = System.Drawing.Color.Gray;
            this.radioButton45.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton45.Size = new System.Drawing.Size(26, 26);
            this.radioButton45.TabIndex = 43;
            this.radioButton45.TooltipText = "";
            this.radioButton45.UseCompatibleTextRendering = true;
            this.radioButton45.UseVisualStyleBackColor = true;
            this.radioButton45.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton45.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton45.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton45.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton46
            // 
            this.radioButton46.AutoCheck = false;
            this.radioButton46.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton46.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton46.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton46.Location = new System.Drawing.Point(207, 88);
            this.radioButton46.Name = "radioButton46";
            this.radioButton46.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton46.NormalColor = System.Drawing.Color.Gray;
            this.radioButton46.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton46.Size = new System.Drawing.Size(26, 26);
            this.radioButton46.TabIndex = 44;
            this.radioButton46.TooltipText = "";
            this.radioButton46.UseCompatibleTextRendering = true;
            this.radioButton46.UseVisualStyleBackColor = true;
            this.radioButton46.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton46.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton46.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton46.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton47
            // 
            this.radioButton47.AutoCheck = false;
            this.radioButton47.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton47.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton47.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton47.Location = new System.Drawing.Point(234, 88);
            this.radioButton47.Name = "radioButton47";
            this.radioButton47.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton47.NormalColor = System.Drawing.Color.Gray;
            this.radioButton47.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton47.Size = new System.Drawing.Size(26, 26);
            this.radioButton47.TabIndex = 45;
            this.radioButton47.TooltipText = "";
            this.radioButton47.UseCompatibleTextRendering = true;
            this.radioButton47.UseVisualStyleBackColor = true;
            this.radioButton47.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton47.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton47.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton47.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton48
            // 
            this.radioButton48.AutoCheck = false;
            this.radioButton48.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton48.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton48.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton48.Location = new System.Drawing.Point(261, 88);
            this.radioButton48.Name = "radioButton48";
            this.radioButton48.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton48.NormalColor = System.Drawing.Color.Gray;
            this.radioButton48.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton48.Size = new System.Drawing.Size(26, 26);
            this.radioButton48.TabIndex = 46;
            this.radioButton48.TooltipText = "";
            this.radioButton48.UseCompatibleTextRendering = true;
            this.radioButton48.UseVisualStyleBackColor = true;
            this.radioButton48.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton48.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton48.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton48.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton49
            // 
            this.radioButton49.AutoCheck = false;
            this.radioButton49.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton49.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton49.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton49.Location = new System.Drawing.Point(288, 88);
            this.radioButton49.Name = "radioButton49";
            this.radioButton49.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton49.NormalColor = System.Drawing.Color.Gray;
            this.radioButton49.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton49.Size = new System.Drawing.Size(26, 26);
            this.radioButton49.TabIndex = 47;
            this.radioButton49.TooltipText = "";
            this.radioButton49.UseCompatibleTextRendering = true;
            this.radioButton49.UseVisualStyleBackColor = true;
            this.radioButton49.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton49.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton49.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton49.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // radioButton50
            // 
            this.radioButton50.AutoCheck = false;
            this.radioButton50.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton50.CheckStateColor = System.Drawing.Color.Gold;
            this.radioButton50.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.radioButton50.Location = new System.Drawing.Point(315, 88);
            this.radioButton50.Name = "radioButton50";
            this.radioButton50.NormalBorderColor = System.Drawing.Color.Gray;
            this.radioButton50.NormalColor = System.Drawing.Color.Gray;
            this.radioButton50.SelectedBorderColor = System.Drawing.Color.Orange;
            this.radioButton50.Size = new System.Drawing.Size(26, 26);
            this.radioButton50.TabIndex = 48;
            this.radioButton50.TooltipText = "";
            this.radioButton50.UseCompatibleTextRendering = true;
            this.radioButton50.UseVisualStyleBackColor = true;
            this.radioButton50.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SymbolButton_MouseClicked);
            this.radioButton50.MouseEnter += new System.EventHandler(this.SymbolButton_MouseEntered);
            this.radioButton50.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SymbolButton_KeyPressed);
            this.radioButton50.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolButton_KeyDown);
            // 
            // KeyboardActivatorButtonPanel
            // 
            this.KeyboardActivatorButtonPanel.BackColor = System.Drawing.Color.Transparent;
            this.KeyboardActivatorButtonPanel.Location = new System.Drawing.Point(154, 0);
            this.KeyboardActivatorButtonPanel.Name = "KeyboardActivatorButtonPanel";
            this.KeyboardActivatorButtonPanel.Size = new System.Drawing.Size(199, 28);
            this.KeyboardActivatorButtonPanel.TabIndex = 0;
            // 
            // SymbolKeyboard
            // 
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.KeyboardButtonPanel);
            this.Controls.Add(this.KeyboardActivatorButtonPanel);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("ProntoMaestro", 9.75F);
            this.Name = "SymbolKeyboard";
            this.Size = new System.Drawing.Size(358, 157);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.SymbolKeyboard_Paint);
            this.KeyboardButtonPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
#endregion
    }
}
