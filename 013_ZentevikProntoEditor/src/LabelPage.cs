/*
 * Edits the label of one item or of a multiple selection through undoable commands. RefreshPage
 * subscribes to what is shown and ShowLabel fills the controls; each control handler builds a
 * single-item command when item is set, otherwise a multi-select command over items, and hands it
 * to the active project's CommandManager. The submit flag is false while ShowLabel writes the
 * controls, so those writes do not become commands. Attribute changes raised by anyone other than
 * this page redraw the controls, which is how undo and redo show up here.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

using Zentevik.Pronto.Controls;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Label tab of buttons, panels, firm keys and system items: text, font, size, bold, italic,
    /// alignment, colour and symbol use of the label. A single item is changed with the
    /// ItemLabel* commands, a multiple selection with the MultiSelectItemLabel* commands, so every
    /// change can be undone.
    /// </summary>
    public class LabelPage : TabPage
    {
        /// <summary>
        /// Reset clears item and items together and each RefreshPage sets only one of them, so
        /// while something is shown one of the two is set; ShownLabel and every handler check item
        /// first.
        /// </summary>
        private Item item;
        private Collection<Item> items;
        /// <summary>
        /// False only while ShowLabel writes the controls, so the change handlers fired by those
        /// writes return early.
        /// </summary>
        private bool submit = true;

        private TextBoxControl labelTextBox = new TextBoxControl();
        private ComboBox fontComboBox = new ComboBox();
        private NumericUpDown fontSizeUpDown = new NumericUpDown();
        private CheckBox boldCheckBox = new CheckBox();
        private CheckBox italicCheckBox = new CheckBox();
        private ComboBox alignmentComboBox = new ComboBox();
        private Button colorButton = new Button();
        private CheckBox useSymbolCheckBox = new CheckBox();

        public LabelPage()
        {
            // Rows are 28 pixels apart from y 8; the check boxes continue the same spacing at 148
            // and 174.
            AddRow("Text", labelTextBox, 8);
            AddRow("Font", fontComboBox, 36);
            AddRow("Size", fontSizeUpDown, 64);
            AddRow("Alignment", alignmentComboBox, 92);
            AddRow("Colour", colorButton, 120);
            boldCheckBox.Text = "Bold";
            boldCheckBox.Location = new Point(90, 148);
            boldCheckBox.AutoSize = true;
            italicCheckBox.Text = "Italic";
            italicCheckBox.Location = new Point(160, 148);
            italicCheckBox.AutoSize = true;
            useSymbolCheckBox.Text = "Use symbol";
            useSymbolCheckBox.Location = new Point(90, 174);
            useSymbolCheckBox.AutoSize = true;
            Controls.AddRange(new Control[] { boldCheckBox, italicCheckBox, useSymbolCheckBox });

            fontComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            // The default font goes in first, and the Contains check keeps a family with the same
            // name from being listed a second time.
            fontComboBox.Items.Add(Label.DefaultFont);
            foreach (FontFamily family in FontFamily.Families)
            {
                if (!fontComboBox.Items.Contains(family.Name))
                    fontComboBox.Items.Add(family.Name);
            }
            // ShowLabel clamps to this range; a label of size 300 shows as 255, and a later font
            // change on a single item would then submit 255 along with the name.
            fontSizeUpDown.Minimum = 1;
            fontSizeUpDown.Maximum = 255;
            alignmentComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            // The items are the enum values themselves, so ShowLabel can select by
            // label.TextAlignment and the handler can cast SelectedItem straight back.
            foreach (TextAlignment alignment in Enum.GetValues(typeof(TextAlignment)))
                alignmentComboBox.Items.Add(alignment);
            colorButton.Size = new Size(60, 22);

            // Text is submitted on Return, on leaving the box and before an undo or redo from the
            // box, not on each keystroke, so one edit becomes one command.
            labelTextBox.KeyDown += new KeyEventHandler(LabelTextBox_KeyDown);
            labelTextBox.Leave += new EventHandler(LabelTextBox_Leave);
            labelTextBox.HandleUndoRedo += new EventHandler<UndoRedoEventArgs>(LabelTextBox_HandleUndoRedo);
            // Name and size share one handler, which compares both against the shown label.
            fontComboBox.SelectedIndexChanged += new EventHandler(Font_Changed);
            fontSizeUpDown.ValueChanged += new EventHandler(Font_Changed);
            boldCheckBox.CheckedChanged += new EventHandler(BoldCheckBox_CheckedChanged);
            italicCheckBox.CheckedChanged += new EventHandler(ItalicCheckBox_CheckedChanged);
            alignmentComboBox.SelectedIndexChanged += new EventHandler(AlignmentComboBox_SelectedIndexChanged);
            colorButton.Click += new EventHandler(ColorButton_Click);
            useSymbolCheckBox.CheckedChanged += new EventHandler(UseSymbolCheckBox_CheckedChanged);
        }

        /// <summary>
        /// The caption sits 3 pixels lower than its control to line up with it; buttons keep their
        /// own size, so the colour button stays 60 wide while other controls get 200.
        /// </summary>
        private void AddRow(string caption, Control control, int y)
        {
            System.Windows.Forms.Label label = new System.Windows.Forms.Label();
            label.Text = caption;
            label.Location = new Point(8, y + 3);
            label.Size = new Size(80, 17);
            control.Location = new Point(90, y);
            if (!(control is Button))
                control.Width = 200;
            Controls.Add(label);
            Controls.Add(control);
        }

        /// <summary>
        /// Read on each use, so commands go to whichever project is active at that moment.
        /// </summary>
        private CommandManager CommandManager
        {
            get { return SolutionManager.Instance.ActiveProject.CommandManager; }
        }

        /// <summary>Shows the label of one item.</summary>
        public void RefreshPage(Item element)
        {
            // Skips the reload only when the same single item is shown again; after a selection,
            // items is set and the page is rebuilt even for that item.
            if (element == item && items == null)
                return;
            // Unsubscribes from what was shown before, so earlier items stop sending their changes
            // here.
            Reset();
            item = element;
            item.ItemAttributeChanged += new EventHandler<ItemAttributeChangeEventArgs>(Item_ItemAttributeChanged);
            ShowLabel(item.Label);
        }

        /// <summary>Shows the label of the first item of a multiple selection; changes go to all.</summary>
        public void RefreshPage(Collection<Item> selection)
        {
            // Reset runs before the empty check, so after a null or empty selection ShownLabel is
            // null and every handler returns.
            Reset();
            if (selection == null || selection.Count == 0)
                return;
            // The selection is copied, so later changes to the caller's collection alter neither
            // what the commands act on nor what Reset unsubscribes.
            items = new Collection<Item>();
            foreach (Item selected in selection)
            {
                items.Add(selected);
                selected.ItemAttributeChanged += new EventHandler<ItemAttributeChangeEventArgs>(Item_ItemAttributeChanged);
            }
            ShowLabel(items[0].Label);
        }

        public void Reset()
        {
            if (item != null)
                item.ItemAttributeChanged -= new EventHandler<ItemAttributeChangeEventArgs>(Item_ItemAttributeChanged);
            if (items != null)
            {
                foreach (Item selected in items)
                    selected.ItemAttributeChanged -= new EventHandler<ItemAttributeChangeEventArgs>(Item_ItemAttributeChanged);
            }
            item = null;
            items = null;
        }

        public void CommitUnsavedWork()
        {
            // Only the text box holds pending input; the other controls submit as soon as they
            // change.
            if (labelTextBox.Focused)
                SubmitText();
        }

        public void SelectFullLabelText()
        {
            labelTextBox.Focus();
            labelTextBox.SelectAll();
        }

        private void ShowLabel(Label label)
        {
            submit = false;
            labelTextBox.Text = label.Text;
            // A font that is not installed is added so the label's own name can still be selected.
            if (!fontComboBox.Items.Contains(label.FontName))
                fontComboBox.Items.Add(label.FontName);
            fontComboBox.SelectedItem = label.FontName;
            // NumericUpDown throws when Value is outside Minimum to Maximum, so the label size is
            // clamped first.
            fontSizeUpDown.Value = Math.Max(fontSizeUpDown.Minimum, Math.Min(fontSizeUpDown.Maximum, label.FontSize));
            boldCheckBox.Checked = label.Bold;
            italicCheckBox.Checked = label.Italic;
            alignmentComboBox.SelectedItem = label.TextAlignment;
            colorButton.BackColor = label.TextColor;
            useSymbolCheckBox.Checked = label.UsesSymbol;
            submit = true;
        }

        private Label ShownLabel
        {
            get { return item != null ? item.Label : (items != null ? items[0].Label : null); }
        }

        private Page SelectionPage
        {
            // Used only for multi-select commands; the cast gives null when the first item's
            // parent is not a Page.
            get { return items[0].Parent as Page; }
        }

        /// <summary>Submits a command; a refused one is disposed and the label shown again.</summary>
        private void Submit(Command command)
        {
            // On refusal the command is disposed and the controls are redrawn from the unchanged
            // label, which drops what the user typed or ticked.
            if (!CommandManager.SubmitCommand(this, command))
            {
                command.Dispose();
                ShowLabel(ShownLabel);
            }
        }

        private void SubmitText()
        {
            Label label = ShownLabel;
            // Unchanged text sends nothing, so Return followed by Leave makes only one command.
            if (!submit || label == null || label.Text == labelTextBox.Text)
                return;
            // The current symbol is passed back unchanged, so only the text differs.
            if (item != null)
                Submit(new ItemLabelTextCommand(item, labelTextBox.Text, label.Symbol));
            else
                Submit(new MultiSelectItemLabelTextCommand(items, labelTextBox.Text, label.Symbol, SelectionPage));
        }

        private void LabelTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
                SubmitText();
        }

        private void LabelTextBox_Leave(object sender, EventArgs e)
        {
            SubmitText();
        }

        private void LabelTextBox_HandleUndoRedo(object sender, UndoRedoEventArgs e)
        {
            SubmitText();
            // The typed text is committed first, so an undo right after typing undoes that text as
            // its own command.
            if (e.curOperation.Equals("Undo") && CommandManager.CanUndo)
                CommandManager.Undo();
            else if (e.curOperation.Equals("Redo") && CommandManager.CanRedo)
                CommandManager.Redo();
        }

        private void Font_Changed(object sender, EventArgs e)
        {
            Label label = ShownLabel;
            if (!submit || label == null || fontComboBox.SelectedItem == null)
                return;
            string fontName = fontComboBox.SelectedItem.ToString();
            uint fontSize = (uint)fontSizeUpDown.Value;
            // Returns when nothing differs, for example when the font already shown is picked
            // again.
            if (fontName == label.FontName && fontSize == label.FontSize)
                return;
            if (item != null)
                Submit(new ItemLabelFontCommand(item, fontName, fontSize));
            else if (fontName != label.FontName)
                Submit(new MultiSelectItemLabelFontNameCommand(items, fontName, SelectionPage));
            else
                Submit(new MultiSelectItemLabelFontSizeCommand(items, fontSize, SelectionPage));
        }

        private void BoldCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (!submit || ShownLabel == null)
                return;
            // The check box state is the new value; ShowLabel's own writes are filtered out by
            // submit.
            if (item != null)
                Submit(new ItemLabelBoldCommand(item, boldCheckBox.Checked));
            else
                Submit(new MultiSelectItemLabelBoldCommand(items, boldCheckBox.Checked, SelectionPage));
        }

        private void ItalicCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (!submit || ShownLabel == null)
                return;
            if (item != null)
                Submit(new ItemLabelItalicCommand(item, italicCheckBox.Checked));
            else
                Submit(new MultiSelectItemLabelItalicCommand(items, italicCheckBox.Checked, SelectionPage));
        }

        private void AlignmentComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!submit || ShownLabel == null || alignmentComboBox.SelectedItem == null)
                return;
            // The cast holds because the list holds only TextAlignment values.
            TextAlignment alignment = (TextAlignment)alignmentComboBox.SelectedItem;
            if (item != null)
                Submit(new ItemLabelAlignmentCommand(item, alignment));
            else
                Submit(new MultiSelectItemLabelAlignmentCommand(items, alignment, SelectionPage));
        }

        private void ColorButton_Click(object sender, EventArgs e)
        {
            if (ShownLabel == null)
                return;
            // The dialog is disposed on leaving the block; cancelling returns without a command.
            using (ColorDialog dialog = new ColorDialog())
            {
                // The dialog starts from the first or only label's colour.
                dialog.Color = ShownLabel.TextColor;
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                if (item != null)
                    Submit(new ItemLabelColorCommand(item, dialog.Color));
                else
                    Submit(new MultiSelectItemLabelColorCommand(items, dialog.Color, SelectionPage));
            }
        }

        private void UseSymbolCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (!submit || ShownLabel == null)
                return;
            if (item != null)
            {
                // The check box state is the new value; ShowLabel's writes are filtered out by
                // submit.
                Submit(new ItemLabelUseSymbolCommand(item, useSymbolCheckBox.Checked));
            }
            else
            {
                // The multiple selection has no command of its own for this; each item gets one.
                foreach (Item selected in items)
                    Submit(new ItemLabelUseSymbolCommand(selected, useSymbolCheckBox.Checked));
            }
        }

        /// <summary>Shows label changes made elsewhere, for example by undo.</summary>
        private void Item_ItemAttributeChanged(object sender, ItemAttributeChangeEventArgs e)
        {
            // Events this page raised are skipped because the controls already show that value;
            // undo and redo pass the command itself as initiator, so they pass this check and the
            // controls are refreshed.
            if (e.Initiator != this && e.LabelChanged && ShownLabel != null)
                ShowLabel(ShownLabel);
        }
    }
}
