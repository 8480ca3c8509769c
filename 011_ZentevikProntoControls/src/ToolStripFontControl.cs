/*
 * Fills a tool strip combo box with the installed font family names that offer regular, bold and
 * italic styles, and draws each entry in its own face. The list is built by Populate when EndInit
 * runs, so a designer's BeginInit/EndInit pair must wrap property setup, and DefaultFont should be
 * set before EndInit. Typing, arrow keys, closing the drop-down and leaving the control all
 * resolve the text to a listed font, falling back to DefaultFont. The control's own
 * SelectedIndexChanged event is raised only when the shared bHandleEvent flag is set, so scrolling
 * through the list does not notify subscribers.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace Zentevik.Pronto.Controls
{
    public class ToolStripFontControl : ToolStripComboBox, ISupportInitialize
    {
        private IContainer components;

        /// <summary>
        /// Subscribers to this control's SelectedIndexChanged; invoked only from
        /// OnSelectedIndexChanged, never directly by the hosted ComboBox.
        /// </summary>
        private EventHandler selectedIndexChangedHandler;
        
        /// <summary>
        /// base.Dispose sits in the finally block so the base cleanup still runs if releasing the
        /// fonts or string format throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }

                if (disposing)
                {
                    nonReadableStringFont.Dispose();                   
                    standardStringFormat.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private void InitializeComponent()
        {
            this.Leave += new System.EventHandler(ToolStripFontControl_Leave);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(ToolStripFontControl_KeyUp); 
        }
        /// <summary>
        /// Declares a separate event with the base event's name; the base event is consumed in the
        /// constructor and forwarded here only when bHandleEvent allows it.
        /// </summary>
        public event System.EventHandler SelectedIndexChanged { 
            add { selectedIndexChangedHandler += value; } 
            remove { selectedIndexChangedHandler -= value; } 
        }
        
        /// <summary>
        /// Shared by every DrawItem call: no wrapping, text at the left and centred vertically in
        /// the item bounds.
        /// </summary>
        private System.Drawing.StringFormat standardStringFormat;        
        private Font defaultComboFont;
        /// <summary>
        /// Used in DrawItem for the names in nonreadableStrings and for any name whose Font cannot
        /// be created.
        /// </summary>
        private Font nonReadableStringFont = System.Drawing.SystemFonts.DefaultFont;
        /// <summary>
        /// Point size used in Populate only to build a trial Font for each qualifying family; it
        /// does not affect drawing.
        /// </summary>
        private float  fontSize = 9.75f;

        /// <summary>
        /// Gate for raising SelectedIndexChanged. It is set just before an intended notification
        /// and cleared after one is raised, or when Up/Down moves the selection.
        /// </summary>
        private bool bHandleEvent;
        /// <summary>
        /// Letters and digits typed since the last commit, in upper case because they come from key
        /// codes; cleared after Left/Right/Enter and on Leave.
        /// </summary>
        private string strUserInput = "";
        /// <summary>
        /// Family names that DrawItem renders in the fallback font rather than in their own face;
        /// the match is exact and case-sensitive.
        /// </summary>
        private string[] nonreadableStrings = {   "Parchment",
                                                  "MS Reference Specialty",
                                                  "Bookshelf Symbol 7",
                                                  "CommercialPi BT",
                                                  "GreekC",
                                                  "GreekS",
                                                  "Marlett",
                                                  "MS Outlook",
                                                  "Symusic",
                                                  "Symeteo",
                                                  "Symbol",
                                                  "Symath",
                                                  "Symap",
                                                  "Syastro",
                                                  "Webdings",
                                                  "Wingdings",
                                                  "Wingdings 2",
                                                  "Wingdings 3" };
        public ToolStripFontControl()
            : base()
        {
            InitializeComponent();

            // Owner drawing is what lets ComboBox_DrawItem show each name in its own font;
            // DropDown style keeps the text editable for typed lookup.
            ComboBox.DrawMode = DrawMode.OwnerDrawVariable;
            ComboBox.DropDownStyle = ComboBoxStyle.DropDown;

            ComboBox.DrawItem += new DrawItemEventHandler(ComboBox_DrawItem);               // to draw each item in its font name
            ComboBox.DropDownClosed += new EventHandler(ComboBox_DropDownClosed);           // to handle the SelectedIndexChanged event
            base.SelectedIndexChanged += new EventHandler(ToolStripFontControl_SelectedIndexChanged);

            standardStringFormat = new StringFormat();
            standardStringFormat.FormatFlags = StringFormatFlags.NoWrap;
            standardStringFormat.Alignment = StringAlignment.Near;
            standardStringFormat.LineAlignment = StringAlignment.Center;

        }

        /// <summary>
        /// Exposes the value fixed in the constructor without a setter, so the designer shows it
        /// but cannot change it.
        /// </summary>
        [ReadOnly(true)]
        [Category("Appearance")]
        public DrawMode DrawMode { get { return ComboBox.DrawMode; } }

        [ReadOnly(true)]
        [Category("Appearance")]
        public ComboBoxStyle DropDownStyle { get { return ComboBox.DropDownStyle; } }

        [DefaultValue("Window")]
        public override System.Drawing.Color BackColor
        {
            get
            {
                return ComboBox.BackColor;
            }
            set
            {
                ComboBox.BackColor = value;
            }
        }

        [DefaultValue("WindowText")]
        public override System.Drawing.Color ForeColor
        {
            get
            {
                return ComboBox.ForeColor;
            }
            set
            {
                ComboBox.ForeColor = value;
            }
        }

        [Browsable(false)]
        [ReadOnly(true)]
        [Localizable(true)]
        public AutoCompleteSource AutoCompleteSource
        {
            get
            {
                return ComboBox.AutoCompleteSource;
            }
            set
            {
                ComboBox.AutoCompleteSource = value;
            }
        }

        [Browsable(false)]
        public AutoCompleteMode AutoCompleteMode
        {
            get
            {
                return ComboBox.AutoCompleteMode;
            }
            set
            {
                ComboBox.AutoCompleteMode = value;
            }
        }
        

        [Browsable(false)]
        [ReadOnly(true)]
        [Localizable(false)]
        public AutoCompleteStringCollection AutoCompleteCustomSource
        {
            get
            {
                return ComboBox.AutoCompleteCustomSource;
            }
            set
            {
                ComboBox.AutoCompleteCustomSource = value;
            }
        }

        [Browsable(false)]
        [Localizable(true)]
        public override string Text
        {
            get
            {
                return ComboBox.Text;
            }
            set
            {
                ComboBox.Text = value;
            }
        }

        [Browsable(false)]
        public override Font Font
        {
            get
            {
                return ComboBox.Font;
            }
            set
            {
                ComboBox.Font = value;
            }
        }

        /// <summary>
        /// The getter falls back to the hosted ComboBox's Font while no default has been set; the
        /// setter ignores null, so once set the field stays non-null.
        /// </summary>
        [Browsable(true)]
        [Description("Sets and Gets the Default Font for the Font List")]
        [Category("Appearance")]
        public Font DefaultFont
        {
            get
            {
                if (defaultComboFont != null)
                {
                    return defaultComboFont;
                }
                else
                {
                    return ComboBox.Font;
                }
            }
            set
            {
                if ((value != null) && (value != defaultComboFont))
                {
                    defaultComboFont = value;
                }
            }
        }


        /// <summary>
        /// Returns an empty string when the list is empty or nothing is selected.
        /// </summary>
        [Browsable(false)]
        public string SelectedFontName
        {
            get
            {
                string strRet = "";

                if (ComboBox.Items.Count > 0)
                {
                    if (ComboBox.SelectedIndex > -1)
                    {
                        strRet = ComboBox.SelectedItem.ToString();
                    }
                }
                return strRet;
            }
            // FindStringExact matches the whole name, ignoring case; an unknown name or null
            // leaves the current selection unchanged.
            set
            {
                int iFoundAt = -1;

                if (value != null)
                {
                    iFoundAt = ComboBox.FindStringExact(value.ToString());
                    if (iFoundAt > -1)
                    {
                        ComboBox.SelectedIndex = iFoundAt;
                    }
                }
            }
        }

        private void ComboBox_DropDownClosed(object sender, EventArgs e)
        {
            // FindString is a case-insensitive prefix search, so "ari" still counts as a match;
            // only text that starts no item falls back to the default font.
            if (ComboBox.FindString(ComboBox.Text) == -1)
            {
                // If DefaultFont's name is not listed either, FindString returns -1 and the
                // selection is cleared, which sends the next check to the else branch.
                ComboBox.SelectedIndex = ComboBox.FindString(DefaultFont.Name.ToString());
            }

            if ((ComboBox.Items.Count > 0) && (ComboBox.SelectedIndex > -1))
            {
                // Setting the flag and calling OnSelectedIndexChanged directly notifies
                // subscribers on every close with a selection, even when the index did not change.
                bHandleEvent = true;
                this.OnSelectedIndexChanged();
            }
            else
            {
                bHandleEvent = false;
            }
        }

        private void ComboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            // A negative index arrives when an empty list or no item is being drawn; there is no
            // text to draw.
            if (e.Index < 0)
            {
                return;
            }

            Font fntDraw = null;
            string strDraw = ComboBox.Items[e.Index].ToString();

            bool bDispose = false;

            if (IsNonReadableFont(strDraw))
            {
                fntDraw = nonReadableStringFont;
            }
            else
            {
                try
                {
                    // The face size is the item height less four pixels so the text fits the row;
                    // an ItemHeight of 15 gives an 11-pixel font.
                    int iFontSize = ComboBox.ItemHeight - 4;
                    fntDraw = new Font(strDraw, iFontSize, GraphicsUnit.Pixel);
                    // Only a font created here is disposed after drawing; the shared fallback font
                    // must stay alive for later items.
                    bDispose = true;
                }
                catch
                {
                    // if the font can't be generated, don't worry about it...
                }
            }

            // if the font was null because of an error, just draw it in a default font...
            if (fntDraw == null)
            {
                fntDraw = nonReadableStringFont;
            }

            SolidBrush b = new SolidBrush(e.ForeColor);

            e.DrawBackground();
            e.Graphics.DrawString(strDraw, fntDraw, b, e.Bounds, standardStringFormat);

            if (bDispose)
            {
                fntDraw.Dispose();
                fntDraw = null;
            }
            

            // Drawn last so the focus outline sits on top of the background and text.
            e.DrawFocusRectangle();
        }

        private void ToolStripFontControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.OnSelectedIndexChanged();
        }

        /// <summary>
        /// Raises the event once and then clears the flag, so the base event that follows a
        /// programmatic index change does not notify twice.
        /// </summary>
        protected virtual void OnSelectedIndexChanged()
        {
            if (this.selectedIndexChangedHandler != null && bHandleEvent == true)
            {
                this.selectedIndexChangedHandler(this, EventArgs.Empty);
                bHandleEvent = false;
            }
        }

        private void ToolStripFontControl_KeyUp(object sender, KeyEventArgs e)
        {
            int i = 0;

            // These keys can shorten or reshape the text, so the buffer is resynced from the
            // trimmed box text instead of appended to.
            if (e.KeyCode == Keys.Back || e.KeyCode == Keys.Delete ||  e.KeyCode == Keys.Space)
            {
                strUserInput = ComboBox.Text.Trim();
            }

            // Key codes 65 to 90 are the letter keys A to Z and 48 to 57 the digit keys;
            // Convert.ToChar yields the upper-case character, so typing "co" appends "CO".
            if (((int)e.KeyCode >= 65 && (int)e.KeyCode <= 90) || (e.KeyValue >= 48 && e.KeyValue <= 57))
            {
                strUserInput = strUserInput + Convert.ToChar(e.KeyCode);
            }

            if (ComboBox.Items.Count > 0)
            {
                // Left, Right and Enter commit the typed text: the buffer is preferred over the
                // box text, and a blank or unmatched value becomes the default font's name.
                if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Right || e.KeyCode == Keys.Enter)
                {
                    string strTest = "";
                    
                    if (strUserInput != "")
                    {
                        strTest = strUserInput;
                    }
                    else
                    {
                        strTest = ComboBox.Text;
                    }
                    
                    if ((strTest.Length == 0) || (ComboBox.FindString(strTest) == -1))
                    {
                        strTest = DefaultFont.Name.ToString();
                    }

                    // With a buffer of "CO", FindString selects the first item starting with "co"
                    // in any case, so "Consolas" is chosen before "Courier New" when sorted that
                    // way.
                    i = ComboBox.FindString(strTest);
                    if (i > -1)
                    {
                        ComboBox.SelectedIndex = i;
                    }
                    else
                    {
                        ComboBox.SelectedIndex = ComboBox.FindString(this.DefaultFont.Name.ToString());
                    }

                    bHandleEvent = true;
                    this.OnSelectedIndexChanged();

                    this.RefreshAutoCompleteCollectionSource();
                    strUserInput = "";
                }

                // Moving through the list with the arrow keys changes the index; clearing the flag
                // stops those moves from notifying subscribers until a commit key is pressed or
                // the drop-down closes.
                if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
                {
                    if (ComboBox.SelectedIndex > -1)
                    {
                        bHandleEvent = false;
                    }
                }
            }
        }

        private void ToolStripFontControl_Leave(object sender, EventArgs e)
        {
            // Prefix match on the box text, case-insensitive, as in the other handlers.
            int iRet = ComboBox.FindString(ComboBox.Text);

            if ((iRet == -1) || (ComboBox.Text.Trim().Equals("")))
            {
                // The default font is restored only when the typed buffer is also empty or matches
                // nothing; otherwise the selection is left as it is.
                if ((ComboBox.FindString(strUserInput) == -1) || (strUserInput == ""))
                {
                    ComboBox.SelectedIndex = ComboBox.FindString(DefaultFont.Name.ToString());
                }
            }
            else if (iRet > -1)
            {
                ComboBox.SelectedIndex = iRet;
            }

            strUserInput = "";
            this.RefreshAutoCompleteCollectionSource();
        }


        private bool IsNonReadableFont(string FontName)
        {
            foreach (string s in nonreadableStrings)
            {
                if (FontName == s)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Runs from EndInit. An empty list is filled from the installed families; a pre-filled
        /// list is instead pruned to families that are installed and have all three styles.
        /// </summary>
        private void Populate()
        {
            AutoCompleteStringCollection acsc = new AutoCompleteStringCollection();

            ComboBox.BeginUpdate();

            Font f = null;
            FontFamily[] ff = FontFamily.Families;
            int i, z;
            bool bFound;

            if (ComboBox.Items.Count <= 0)
            {
                // first take care of font names in the List in the system...add the ones that dont appear in the list...
                for (i = 0; i < ff.Length; i++)
                {
                    // Families lacking regular, bold or italic leave f null, so they are skipped
                    // below.
                    if ((ff[i].IsStyleAvailable(FontStyle.Regular)) && (ff[i].IsStyleAvailable(FontStyle.Bold)) && (ff[i].IsStyleAvailable(FontStyle.Italic)))
                    {
                        f = new Font(ff[i].Name, fontSize);
                    }

                    if (f != null)
                    {
                        // Contains prevents the same family name from being added twice.
                        if (!ComboBox.Items.Contains(f.Name))
                        {
                            ComboBox.Items.Add(f.Name);
                        }
                        f.Dispose();
                        f = null;
                    }
                }
            }
            else
            {
                // start backwards, items in the list that dont appear in systemfonts get removed here...
                for (z = ComboBox.Items.Count - 1; z >= 0; z--)
                {
                    bFound = false;
                    for (i = 0; i < ff.Length; i++)
                    {
                        if (!bFound)
                        {
                            // compare the font name in the combobox with all the systemfonts...
                            if (ComboBox.Items[z].ToString().CompareTo(ff[i].Name) == 0)
                            {
                                // Found but missing a style is removed here; bFound is still set
                                // so the item is not removed a second time below.
                                if (!((ff[i].IsStyleAvailable(FontStyle.Regular)) && (ff[i].IsStyleAvailable(FontStyle.Bold)) && (ff[i].IsStyleAvailable(FontStyle.Italic))))
                                {
                                    ComboBox.Items.RemoveAt(z);
                                }
                                bFound = true;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    if (!bFound)
                    {
                        ComboBox.Items.RemoveAt(z);
                    }
                }
            }
            
            ComboBox.EndUpdate();

            // Autocomplete entries mirror the final item list, after either branch has run.
            for (i = 0; i < ComboBox.Items.Count; i++)
            {
                acsc.Add(ComboBox.Items[i].ToString());
            }

            ComboBox.AutoCompleteCustomSource = acsc;
            ComboBox.AutoCompleteSource = AutoCompleteSource.CustomSource;
            ComboBox.AutoCompleteMode = AutoCompleteMode.Append;

            // Selects DefaultFont by exact name if listed, otherwise the first item.
            int iItemSelected = 0;
            if (this.DefaultFont != null)
            {
                iItemSelected = ComboBox.FindStringExact(this.DefaultFont.Name.ToString());
                if (iItemSelected < 0)
                {
                    iItemSelected = 0;
                }
            }
            ComboBox.SelectedIndex = iItemSelected;
        }

        /// <summary>
        /// Rebuilds the autocomplete list from the current items; an empty list leaves the existing
        /// source untouched.
        /// </summary>
        private void RefreshAutoCompleteCollectionSource()
        {
            if (this.Items.Count > 0)
            {
                AutoCompleteStringCollection acsc = new AutoCompleteStringCollection();

                for (int i = 0; i < ComboBox.Items.Count; i++)
                {
                    acsc.Add(ComboBox.Items[i].ToString());
                }

                ComboBox.AutoCompleteCustomSource.Clear();
                ComboBox.AutoCompleteCustomSource = acsc;
            }
        }

        public void BeginInit()
        {
        }

        /// <summary>
        /// Populating here, not in the constructor, lets properties such as DefaultFont set during
        /// initialization decide the first selection.
        /// </summary>
        public void EndInit()
        {
            Populate();           
        }


    }
}
