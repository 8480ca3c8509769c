/*
 * Asks the user for a name under which an item is saved, either into a gallery category or into a
 * script-module category, depending on which constructor built the dialog. The constructor records
 * the item type, category and suggested name, and the Load handler puts that name in the text box.
 * On Save, characters not allowed in file names are stripped from the typed name, and the result
 * is checked against GalleryManager or ProntoScriptManager. A taken or empty name keeps the dialog
 * open, with a balloon tooltip for some item types; otherwise the dialog closes with
 * DialogResult.OK. The caller then reads FilePath, which the lookup filled through its out
 * parameter.
 */
using System;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
namespace Zentevik.Pronto.Editor
{
    public class SaveToGalleryDialog : System.Windows.Forms.Form
    {
        #region Data Members

        GalleryItemType galleryItemType;
        /// <summary>
        /// ScriptItemType.None here marks a gallery save; saveButton_Click branches on this field
        /// alone, not on galleryItemType.
        /// </summary>
        ScriptItemType scriptItemType;
        string categoryName;
        string itemName;
        /// <summary>
        /// Written only through the out parameter of ItemExists in saveButton_Click; it stays empty
        /// if Save is never pressed, for example after Cancel.
        /// </summary>
        string filePath;
        
        
        /// <summary>
        /// One balloon tooltip is reused for every warning. Its title is set in the constructor and
        /// reset before each Show, and it is disposed when the dialog closes through Save or
        /// Cancel.
        /// </summary>
        ToolTip tooltip = new ToolTip();
        
        System.ComponentModel.IContainer components;
        System.Windows.Forms.TextBox fileNameTextBox;
        System.Windows.Forms.Button saveButton;
        System.Windows.Forms.Button cancelButton;
        System.Windows.Forms.Label descriptionLabel;

        #endregion

        #region Constructor
        /// <summary>
        /// The two constructors differ only in resource strings and in which type field they set;
        /// the other type field is set to None.
        /// </summary>
        public SaveToGalleryDialog(GalleryItemType itemType, string categoryName, string itemName)
        {
            InitializeComponent();

            this.Text = Program.RM.GetString("SavetoGallery");
            descriptionLabel.Text = Program.RM.GetString("SaveToGalleryDescription");


            this.tooltip.IsBalloon = true;

            this.galleryItemType = itemType;
            this.categoryName = categoryName;
            this.itemName = itemName;
            this.scriptItemType = ScriptItemType.None;

            filePath = "";
            // Picks the title for the warning balloon; a null itemName also takes the first
            // branch, since null differs from the empty string.
            if (itemName != "")
            {
                this.tooltip.ToolTipTitle = Program.RM.GetString("SaveToGalleryDialogToolTip");
            }
            else
            {
                this.tooltip.ToolTipTitle = Program.RM.GetString("SaveToGalleryDialogNoNameToolTip");
            }
        }

        public SaveToGalleryDialog(ScriptItemType itemType, string categoryName, string itemName)
        {
            InitializeComponent();

            this.Text = Program.RM.GetString("SavetoProntoScriptModules");
            descriptionLabel.Text = Program.RM.GetString("SaveToScriptModulesDescription");

            this.tooltip.IsBalloon = true;

            this.scriptItemType = itemType;
            this.categoryName = categoryName;
            this.itemName = itemName;
            this.galleryItemType = GalleryItemType.None;

            filePath = "";
            if (itemName != "")
            {
                this.tooltip.ToolTipTitle = Program.RM.GetString("SaveToScriptModulesDialogToolTip");
            }
            else
            {
                this.tooltip.ToolTipTitle = Program.RM.GetString("SaveToScriptModulesDialogNoNameToolTip");
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Meant to be read after ShowDialog returns OK; it holds the path that the last ItemExists
        /// call reported for the accepted name.
        /// </summary>
        public string FilePath
        {
            get { return filePath; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Removes every character that Path.GetInvalidFileNameChars lists, with one Replace per
        /// character. On Windows "a/b:c" becomes "abc", and a name made only of such characters
        /// becomes empty, which saveButton_Click treats like no name.
        /// </summary>
        string RemoveInvalidFilenameCharacters(string name)
        {
            System.Char[] invalidPathChars = System.IO.Path.GetInvalidFileNameChars();
            foreach (System.Char invalidChar in invalidPathChars)
            {
                name = name.Replace(invalidChar.ToString(), "");
            }
            return name;
        }

        #endregion

        #region Event handlers


        private void SaveToGalleryDialog_Load(object sender, System.EventArgs e)
        {
            // Runs when the form first loads, after the constructor. Select(0, 0) leaves the caret
            // at the start with nothing selected, so typing does not replace the suggested name.
            fileNameTextBox.Text = itemName;
            fileNameTextBox.Select(0, 0);
        }

        private void saveButton_Click(object sender, System.EventArgs e)
        {
            // Hides a balloon left from an earlier failed attempt before validating again.
            this.tooltip.Hide(this);

            // Validation uses the cleaned name, not the raw text; the text box keeps what the user
            // typed.
            string entry = RemoveInvalidFilenameCharacters(fileNameTextBox.Text);

            if (scriptItemType == ScriptItemType.None)
            {
                // ItemExists runs first, even for an empty entry, and writes filePath; the empty
                // check comes after it in the condition.
                if (GalleryManager.ItemExists(galleryItemType, categoryName, entry, out filePath) || entry == "")
                {
                    fileNameTextBox.Focus();
                    // Only Pages and Activities get a balloon; for other gallery types a taken or
                    // empty name just refocuses the text box and the dialog stays open.
                    if (galleryItemType == GalleryItemType.Pages)
                    {
                        if (entry != "")
                        {
                            this.tooltip.ToolTipTitle = Program.RM.GetString("SaveToGalleryDialogToolTip");
                            // Show is called with a duration of 1 ms and then again with 2000 ms
                            // at the text box's location; the second call leaves the balloon up
                            // for two seconds.
                            this.tooltip.Show(Program.RM.GetString("SaveToGalleryDialogPageExists"), fileNameTextBox, fileNameTextBox.Location.X, fileNameTextBox.Location.Y, 1);
                            this.tooltip.Show(Program.RM.GetString("SaveToGalleryDialogPageExists"), fileNameTextBox, fileNameTextBox.Location.X, fileNameTextBox.Location.Y, 2000);
                        }
                        else
                        {
                            this.tooltip.ToolTipTitle = Program.RM.GetString("SaveToGalleryDialogNoNameToolTip");
                            this.tooltip.Show(Program.RM.GetString("SaveToGalleryDialogActivityWithoutName"), fileNameTextBox, fileNameTextBox.Location.X, fileNameTextBox.Location.Y, 1);
                            this.tooltip.Show(Program.RM.GetString("SaveToGalleryDialogActivityWithoutName"), fileNameTextBox, fileNameTextBox.Location.X, fileNameTextBox.Location.Y, 2000);
                        }
                    }
                    else if (galleryItemType == GalleryItemType.Activities)
                    {
                        if (entry != "")
                        {
                            this.tooltip.ToolTipTitle = Program.RM.GetString("SaveToGalleryDialogToolTip");
                            this.tooltip.Show(Program.RM.GetString("SaveToGalleryDialogActivityExists"), fileNameTextBox, fileNameTextBox.Location.X, fileNameTextBox.Location.Y, 1);
                            this.tooltip.Show(Program.RM.GetString("SaveToGalleryDialogActivityExists"), fileNameTextBox, fileNameTextBox.Location.X, fileNameTextBox.Location.Y, 2000);
                        }
                        else
                        {
                            this.tooltip.ToolTipTitle = Program.RM.GetString("SaveToGalleryDialogNoNameToolTip");
                            this.tooltip.Show(Program.RM.GetString("SaveToGalleryDialogActivityWithoutName"), fileNameTextBox, fileNameTextBox.Location.X, fileNameTextBox.Location.Y, 1);
                            this.tooltip.Show(Program.RM.GetString("SaveToGalleryDialogActivityWithoutName"), fileNameTextBox, fileNameTextBox.Location.X, fileNameTextBox.Location.Y, 2000);
                        }
                    }
                }
                else
                {
                    // On success the tooltip is disposed before the form closes, and the OK result
                    // tells the caller to read FilePath.
                    this.tooltip.Dispose();
                    DialogResult = DialogResult.OK;
                    Close();
                }
            }
            else
            {
                // The script-module path follows the same pattern with ProntoScriptManager; here
                // only the Categories type gets a balloon.
                if (ProntoScriptManager.ItemExists(scriptItemType, categoryName, entry, out filePath) || entry == "")
                {
                    fileNameTextBox.Focus();
                    if (scriptItemType == ScriptItemType.Categories)
                    {
                        if (entry != "")
                        {
                            this.tooltip.ToolTipTitle = Program.RM.GetString("SaveToGalleryDialogToolTip");
                            this.tooltip.Show(Program.RM.GetString("SaveToGalleryDialogActivityExists"), fileNameTextBox, fileNameTextBox.Location.X, fileNameTextBox.Location.Y, 1);
                            this.tooltip.Show(Program.RM.GetString("SaveToGalleryDialogActivityExists"), fileNameTextBox, fileNameTextBox.Location.X, fileNameTextBox.Location.Y, 2000);
                        }
                        else
                        {
                            this.tooltip.ToolTipTitle = Program.RM.GetString("SaveToGalleryDialogNoNameToolTip");
                            this.tooltip.Show(Program.RM.GetString("SaveToGalleryDialogActivityWithoutName"), fileNameTextBox, fileNameTextBox.Location.X, fileNameTextBox.Location.Y, 1);
                            this.tooltip.Show(Program.RM.GetString("SaveToGalleryDialogActivityWithoutName"), fileNameTextBox, fileNameTextBox.Location.X, fileNameTextBox.Location.Y, 2000);
                        }
                    }
                }
                else
                {
                    this.tooltip.Dispose();
                    DialogResult = DialogResult.OK;
                    Close();
                }
            }
        }

        private void cancelButton_Click(object sender, System.EventArgs e)
        {
            // cancelButton also has DialogResult.Cancel set in the designer code, so the caller
            // sees Cancel; the tooltip is disposed after Close.
            Close();
            this.tooltip.Dispose();
        }

        private void fileNameTextBox_TextChanged(object sender, System.EventArgs e)
        {
            // Any edit hides the current warning so it does not stay over changed text.
            this.tooltip.Hide(this);
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components holds the designer-created components; the tooltip field is created
            // outside it and is disposed by the button handlers instead.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Designer Code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SaveToGalleryDialog));
            this.fileNameTextBox = new System.Windows.Forms.TextBox();
            this.saveButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.descriptionLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // fileNameTextBox
            // 
            this.fileNameTextBox.Location = new System.Drawing.Point(12, 12);
            this.fileNameTextBox.Name = "fileNameTextBox";
            this.fileNameTextBox.Size = new System.Drawing.Size(366, 20);
            this.fileNameTextBox.TabIndex = 0;
            this.fileNameTextBox.TextChanged += new System.EventHandler(this.fileNameTextBox_TextChanged);
            // 
            // saveButton
            // 
            this.saveButton.Location = new System.Drawing.Point(219, 100);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(75, 23);
            this.saveButton.TabIndex = 1;
            this.saveButton.Text = "Save";
            this.saveButton.UseVisualStyleBackColor = true;
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(304, 100);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // descriptionLabel
            // 
            this.descriptionLabel.Location = new System.Drawing.Point(10, 39);
            this.descriptionLabel.Name = "descriptionLabel";
            this.descriptionLabel.Size = new System.Drawing.Size(368, 55);
            this.descriptionLabel.TabIndex = 3;
            this.descriptionLabel.Text = resources.GetString("descriptionLabel.Text");
            // 
            // SaveToGalleryDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(390, 130);
            this.Controls.Add(this.descriptionLabel);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.fileNameTextBox);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SaveToGalleryDialog";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Save to Gallery";
            this.Load += new System.EventHandler(this.SaveToGalleryDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        #endregion
    }
}
