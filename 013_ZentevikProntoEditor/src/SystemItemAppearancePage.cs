/*
 * Shows a SystemItem's position, size and images on a property-pane tab and turns edits into
 * commands submitted through the active project's CommandManager. RefreshPage binds the page to an
 * item and subscribes to its change events, which copy changes made elsewhere back into the
 * controls, and Reset detaches from it. Numeric boxes submit on Leave or Enter. The preview
 * control submits image commands through ImageControl_ImageChanged, and a rejected command is
 * disposed, with the controls set back to the model's values. The submit flag marks stretches
 * where the preview is changed from code, and during them ImageChanged submits nothing.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Controls;

namespace Zentevik.Pronto.Editor
{

	/// <summary>
	/// Defines a tab of a property pane. It allows the display of
    /// certain properties of an SystemItem on the page.
	/// </summary>
	public class SystemItemAppearancePage : System.Windows.Forms.TabPage
	{
        /// <summary>
        /// Re-read from the active project on every RefreshControls, so it follows the project that
        /// was active when the item was shown.
        /// </summary>
        CommandManager commandManager;
        /// <summary>
        /// The item shown and subscribed to; null after Reset, and most handlers then return
        /// without acting.
        /// </summary>
        SystemItem current;

        #region Auto Generated Methods, Delegates and Eventhandlers
        /// <summary>
        /// Set on the first CheckAndInitializeControls call so lookup and handler wiring happen
        /// once.
        /// </summary>
        bool initializeControls;
        System.Windows.Forms.NumericUpDown numericX;
        System.Windows.Forms.NumericUpDown numericY;
        System.Windows.Forms.NumericUpDown numericW;
        System.Windows.Forms.NumericUpDown numericH;
        /// <summary>
        /// Holds a 1-based image number; 0 when the item has no images, which the image code reads
        /// as index -1.
        /// </summary>
        System.Windows.Forms.NumericUpDown numericIndex;
        Zentevik.Pronto.Controls.ImagePreviewControl imageControl;
        System.Windows.Forms.ToolStripButton changeImageButton;
        System.Windows.Forms.ToolStripButton saveImageButton;
        System.Windows.Forms.Button resetDimension;
        
        #endregion

        public void RefreshPage(SystemItem item)
        {
            // Controls are initialized before the same-item check, so even a first call with a
            // null item wires them.
            CheckAndInitializeControls();
            // Showing the same item again keeps subscriptions and displayed values unchanged.
            if (current == item)
                return;
            
            UnsubscribeElementEvents();
            current = item;
            SubscribeElementEvents();
            
            RefreshControls();
            resetDimension.Show();
            // Resetting the size needs an image to take it from, so the button is enabled only
            // when the preview holds one.
            resetDimension.Enabled = (imageControl.Image != null);
        }
        
        public void Reset()
        {
            UnsubscribeElementEvents();
            current = null;
        }

        /// <summary>
        /// Only the focused box needs committing, since the others were submitted on Leave; at most
        /// one can hold focus, so the first match returns.
        /// </summary>
        public void CommitUnsavedWork()
        {
            if (current == null)
                return;

            if (numericX.Focused)
            {
                XpositionChanged();
                return;
            }

            if (numericY.Focused)
            {
                YPositionChanged();
                return;
            }

            if (numericW.Focused)
            {
                WDimensionChanged();
                return;
            }

            if (numericH.Focused)
            {
                HDimensionChanged();
                return;
            }
        }

        /// <summary>
        /// Must run while current still refers to the old item; RefreshPage calls it before
        /// reassigning.
        /// </summary>
        private void UnsubscribeElementEvents()
        {
            if (current != null)
            {
                current.ItemAttributeChanged -= SystemItem_ItemAttributeChanged;
                current.SystemItemAttributeChanged -= SystemItem_SystemItemAttributeChanged;
            }
        }

        private void SubscribeElementEvents()
        {
            if (current != null)
            {
                current.ItemAttributeChanged += SystemItem_ItemAttributeChanged;
                current.SystemItemAttributeChanged += SystemItem_SystemItemAttributeChanged;
            }
        }

        private void SystemItem_ItemAttributeChanged(object sender, ItemAttributeChangeEventArgs e)
        {
            // Skips changes this page submitted and events from any item other than the one shown.
            if (e.Initiator == this || current != sender as SystemItem)
                return;
            
            // DisplayItemDimension also rewrites X and Y, because the position limits depend on
            // width and height.
            if (e.DimensionChanged)
                DisplayItemDimension();

            if (e.PositionChanged)
                DisplayItemPosition();
        }

        private void SystemItem_SystemItemAttributeChanged(object sender, SystemItemAttributeChangeEventArgs e)
        {
            // Only image changes matter here; the image at the selected number is reloaded.
            if (e.Initiator == this || current != sender as SystemItem)
                return;

            if (e.ImagesChanged)
            {
                // Cleared so that loading the preview from the model does not come back through
                // ImageControl_ImageChanged as a new command.
                submit = false;
                ImageElement image = current.GetImage((int)numericIndex.Value - 1);
                if (image == null)
                {
                    imageControl.ImageSource = null;
                    saveImageButton.Enabled = false;
                }
                else
                {
                    imageControl.ImageSource = image.ImageData;
                    saveImageButton.Enabled = true;
                }
                submit = true;
            }
        }

        #region Auto Generated Methods, Delegates and Eventhandlers
        private void CheckAndInitializeControls()
        {
            if (!initializeControls)
            {
                initializeControls = true;

                // Position and size boxes and the reset button live inside the
                // SystemItemDimensionPanel container, so they are looked up through it.
                this.numericX = this.Controls["SystemItemDimensionPanel"].Controls["SystemItemNumericX"] as System.Windows.Forms.NumericUpDown;
                this.numericY = this.Controls["SystemItemDimensionPanel"].Controls["SystemItemNumericY"] as System.Windows.Forms.NumericUpDown;
                this.numericW = this.Controls["SystemItemDimensionPanel"].Controls["SystemItemNumericW"] as System.Windows.Forms.NumericUpDown;
                this.numericH = this.Controls["SystemItemDimensionPanel"].Controls["SystemItemNumericH"] as System.Windows.Forms.NumericUpDown;
                this.resetDimension = this.Controls["SystemItemDimensionPanel"].Controls["SystemItemResetImageSizeButton"] as System.Windows.Forms.Button;
                this.numericIndex = this.Controls["numericImageIndex"] as System.Windows.Forms.NumericUpDown;
                this.imageControl = this.Controls["SystemItemImageControl"] as Zentevik.Pronto.Controls.ImagePreviewControl;
                this.changeImageButton = (this.Controls["SystemItemToolStrip"] as ToolStrip).Items["ChangeSystemItemImageButton"] as ToolStripButton;
                this.saveImageButton = (this.Controls["SystemItemToolStrip"] as ToolStrip).Items["SaveSystemItemImageButton"] as ToolStripButton;

                // Each box submits both on Leave and on Enter.
                this.numericX.Leave += new System.EventHandler(this.NumericX_Leave);
			    this.numericX.KeyDown += new System.Windows.Forms.KeyEventHandler(this.NumericX_KeyDown);
                this.numericY.Leave += new System.EventHandler(this.NumericY_Leave);
			    this.numericY.KeyDown += new System.Windows.Forms.KeyEventHandler(this.NumericY_KeyDown);
                this.numericW.Leave += new System.EventHandler(this.NumericW_Leave);
			    this.numericW.KeyDown += new System.Windows.Forms.KeyEventHandler(this.NumericW_KeyDown);
                this.numericH.Leave += new System.EventHandler(this.NumericH_Leave);
			    this.numericH.KeyDown += new System.Windows.Forms.KeyEventHandler(this.NumericH_KeyDown);

                // Entering a box selects its whole text, so typing replaces the value.
                this.numericX.Enter += new System.EventHandler(this.SetTextSelected);
                this.numericY.Enter += new System.EventHandler(this.SetTextSelected);
                this.numericW.Enter += new System.EventHandler(this.SetTextSelected);
                this.numericH.Enter += new System.EventHandler(this.SetTextSelected);

                // Changing the image number only swaps the preview; it submits nothing.
                this.numericIndex.ValueChanged += new System.EventHandler(this.NumericIndex_ValueChanged);

                this.imageControl.DragOver += new System.Windows.Forms.DragEventHandler(this.ImageControl_DragOver);
                this.imageControl.DragEnter += new System.Windows.Forms.DragEventHandler(this.ImageControl_DragEnter);
                this.imageControl.DragDrop += new System.Windows.Forms.DragEventHandler(this.ImageControl_DragDrop);
                this.imageControl.ImageChanged += new System.EventHandler<ImagePreviewControlEventArgs>(ImageControl_ImageChanged);

                this.changeImageButton.Click += new System.EventHandler(this.ChangeImage_Click);
                this.saveImageButton.Click += new System.EventHandler(this.SaveImage_Click);
                this.resetDimension.Click += new System.EventHandler(this.ResetDimension_Click);
            }
        }

        /// <summary>
        /// The limits depend on the item's size, so they are refreshed before the position is
        /// shown.
        /// </summary>
        private void DisplayItemPosition()
        {           
            SetNumericControlLimits(current);
            numericX.Text = current.Position.X.ToString();
            numericY.Text = current.Position.Y.ToString();
        }

        private void DisplayItemDimension()
        {
            SetNumericControlLimits(current);
            numericW.Text = current.Dimension.Width.ToString();
            numericH.Text = current.Dimension.Height.ToString();
            numericX.Text = current.Position.X.ToString();
            numericY.Text = current.Position.Y.ToString();
        }
 
        private void DisplaySystemItemImage()
        {
            submit = false;
            // Setting the number range and the preview below is done with submit cleared;
            // NumericIndex_ValueChanged, raised when Value changes, itself sets submit back to
            // true when it ends.
            Collection<ImageElement> images = current.GetImages();
            ImageElement image = null;

            // With no images the number is pinned to 0; otherwise the range is 1 to Count and the
            // first image is shown, e.g. 3 images give 1..3 with 1 selected.
            if (images.Count <= 0)
            {
                this.numericIndex.Minimum = 0;
                this.numericIndex.Maximum = 0;
                this.numericIndex.Value = 0;
            }
            else
            {
                this.numericIndex.Minimum = 1;
                this.numericIndex.Maximum = images.Count;
                this.numericIndex.Value = 1;
                image = images[0];
            }

            this.imageControl.Enabled = true;
            // The preview is filled with the item's background color behind the image.
            this.imageControl.FillColor = this.current.BackgroundColor;
            if (image == null)
            {
                this.imageControl.ImageSource = null;
                saveImageButton.Enabled = false;
            }
            else
            {
                this.imageControl.ImageSource = image.ImageData;
                saveImageButton.Enabled = true;
            }
            submit = true;
        }
 
        /// <summary>
        /// Position is shown before dimension; DisplayItemDimension then writes X and Y again after
        /// the limits are refreshed.
        /// </summary>
        private void RefreshControls()
        {
            commandManager = SolutionManager.Instance.ActiveProject.CommandManager;
            DisplayItemPosition();
            DisplayItemDimension();
            DisplaySystemItemImage();
        }
        
        private void XpositionChanged()
        {
            if (current == null)
                return;
            // An empty box is treated as no edit.
            if (this.numericX.Text == "")
                return;
            System.Drawing.Point tempPosition;

            tempPosition = current.Position;
            // No command is issued when the box already matches the model.
            if (tempPosition.X == numericX.Value)
                return;

            // Only X changes; Y is taken from the model. On rejection the box shows the model's X
            // again.
            ItemPositionCommand itemPosition = new ItemPositionCommand(current,
                new System.Drawing.Point((int)numericX.Value, current.Position.Y));
            if (!commandManager.SubmitCommand(this, itemPosition))
            {
                itemPosition.Dispose();
                itemPosition = null;
                numericX.Text = current.Position.X.ToString();;
            }
        }

        /// <summary>
        /// Same steps as XpositionChanged for Y, keeping the model's X.
        /// </summary>
        private void YPositionChanged()
        {
            if (current == null)
                return;
            if (this.numericY.Text == "")
                return;
            System.Drawing.Point tempPosition;

            tempPosition = current.Position;
            if (tempPosition.Y == numericY.Value)
                return;

            ItemPositionCommand itemPosition = new ItemPositionCommand(current,
                new System.Drawing.Point(current.Position.X, (int)numericY.Value));
            if (!commandManager.SubmitCommand(this, itemPosition))
            {
                itemPosition.Dispose();
                itemPosition = null;
                numericY.Text = current.Position.Y.ToString();
            }
        }

        /// <summary>
        /// Sends one axis per command: a changed width wins, otherwise the height box is used.
        /// Example: with the item at 100x50 and the boxes showing W 120 and H 60, the command asks
        /// for 120x50.
        /// </summary>
        private void SubmitItemDimensionCommand(Item item)
        {
            System.Drawing.Size newdimension = new System.Drawing.Size();
            if (numericW.Value != item.Dimension.Width)
            {
                newdimension.Width = (int)numericW.Value;
                newdimension.Height = item.Dimension.Height;
            }
            else
            {
                newdimension.Height = (int)numericH.Value;
                newdimension.Width = item.Dimension.Width;
            }
            ItemDimensionCommand itemDimensionCommand = new ItemDimensionCommand(item, newdimension);
            // On rejection both size boxes are reset from the model.
            if (!commandManager.SubmitCommand(this, itemDimensionCommand))
            {
                itemDimensionCommand.Dispose();
                itemDimensionCommand = null;
                numericW.Text = item.Dimension.Width.ToString();
                numericH.Text = item.Dimension.Height.ToString();
            }
        }

        private void WDimensionChanged()
        {
            if (this.current == null || this.numericW.Text == "")
                return;
            // The X range follows the typed width before submitting, even if the command is later
            // rejected; W 40 gives a minimum X of -39.
            numericX.Minimum = 1 - numericW.Value;
            numericX.Maximum = PropertiesPaneController.AllowedPosition.X;
            if (current.Dimension.Width == numericW.Value)
                return;
            this.SubmitItemDimensionCommand(this.current);
        }

        private void HDimensionChanged()
        {
            if (current == null)
                return;
            if (this.numericH.Text == "")
                return;
            // Same as in WDimensionChanged: the Y range follows the typed height before any
            // submission.
            numericY.Minimum = 1 - numericH.Value;
            numericY.Maximum = PropertiesPaneController.AllowedPosition.Y;
            if (current.Dimension.Height == numericH.Value)
                return;
            this.SubmitItemDimensionCommand(this.current);
        }

        /// <summary>
        /// The minimum keeps the position plus size at 1 or more: width 100 gives a minimum X of
        /// -99, so at least one pixel column stays at or right of 0. The maxima come from
        /// PropertiesPaneController.AllowedPosition.
        /// </summary>
        private void SetNumericControlLimits(Item item)
        {
            numericX.Minimum = 1 - item.Dimension.Width;
            numericX.Maximum = PropertiesPaneController.AllowedPosition.X;
            numericY.Minimum = 1 - item.Dimension.Height;
            numericY.Maximum = PropertiesPaneController.AllowedPosition.Y;
        }

        private void SetTextSelected(object sender, System.EventArgs e)
        {
            NumericUpDown updown = sender as NumericUpDown;
            // Selects from the start through the full text length.
            updown.Select(0, updown.Text.Length);
        }
                
        private void NumericX_Leave(object sender, System.EventArgs e)
        {
            XpositionChanged();
        }

        void NumericX_KeyDown(Object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyData == System.Windows.Forms.Keys.Enter)
                XpositionChanged();
        }

        private void NumericY_Leave(object sender, System.EventArgs e)
        {
            YPositionChanged();
        }

        void NumericY_KeyDown(Object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyData == System.Windows.Forms.Keys.Enter)
                YPositionChanged();
        }

        private void NumericW_Leave(object sender, System.EventArgs e)
        {
            WDimensionChanged();
        }

        void NumericW_KeyDown(Object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyData == System.Windows.Forms.Keys.Enter)
                WDimensionChanged();
        }

        private void NumericH_Leave(object sender, System.EventArgs e)
        {
            HDimensionChanged();
        }

        void NumericH_KeyDown(Object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyData == System.Windows.Forms.Keys.Enter)
                HDimensionChanged();
        }

        /// <summary>
        /// False while the preview is changed from code; ImageControl_ImageChanged returns while it
        /// is false.
        /// </summary>
        bool submit = true;
        private void NumericIndex_ValueChanged(object sender, System.EventArgs e)
        {
            if (current == null)
                return;

            submit = false;
            // Converts the 1-based number to the 0-based index GetImage takes.
            ImageElement image = current.GetImage((int)numericIndex.Value - 1);
            if (image == null)
            {
                imageControl.ImageSource = null;
                saveImageButton.Enabled = false;
            }
            else
            {
                imageControl.ImageSource = image.ImageData;
                saveImageButton.Enabled = true;
            }
            submit = true;
        }

        /// <summary>
        /// Sets the item's size to the pixel size of its default image. If the item already has
        /// that size, nothing is submitted.
        /// </summary>
        private void ResetDimension_Click(object sender, System.EventArgs e)
        {
            // Reset the Dimension && position
            ImageElement image = current.GetImage(current.DefaultImageIndex);

            if (image != null)
            {
                Size s = new Size();
                s.Width = image.ImageData.Width;
                s.Height = image.ImageData.Height;
                if (current.Dimension == s)
                    return;

                System.Drawing.Point pointDefault;

                // When the item stays at least partly inside x >= 0 and y >= 0 at the new size,
                // only the size changes.
                if (current.Position.X + s.Width >= 0 && current.Position.Y + s.Height >= 0)
                {
                    ItemDimensionCommand itemDimensionCmd = new ItemDimensionCommand(current, s);
                    if (commandManager.SubmitCommand(this, itemDimensionCmd))
                    {
                        numericW.Text = current.Dimension.Width.ToString();
                        numericH.Text = current.Dimension.Height.ToString();
                    }
                    else
                    {
                        itemDimensionCmd.Dispose();
                        itemDimensionCmd = null;
                    }
                }
                else
                {
                    // Otherwise the item is moved so 10 pixels show on each axis that would be
                    // fully off: position (-150, 10) with a 100x80 image gives X = -(100 - 10) =
                    // -90, while Y stays 10.
                    pointDefault = new System.Drawing.Point(current.Position.X, current.Position.Y);
                    if (current.Position.X + s.Width < 0)
                    {
                        pointDefault.X = (s.Width - 10) * -1;
                    }
                    if (current.Position.Y + s.Height < 0)
                    {
                        pointDefault.Y = (s.Height - 10) * -1;
                    }
                    ItemDimensionPositionCommand itemDimensionPositionCmd =
                        new ItemDimensionPositionCommand(current, new Size(s.Width, s.Height), pointDefault);
                    // Size and position change in one command; the boxes are updated only after it
                    // is accepted.
                    if (commandManager.SubmitCommand(this, itemDimensionPositionCmd))
                    {
                        numericW.Text = s.Width.ToString();
                        numericH.Text = s.Height.ToString();
                        numericX.Text = pointDefault.X.ToString();
                        numericY.Text = pointDefault.Y.ToString();
                    }
                    else
                    {
                        itemDimensionPositionCmd.Dispose();
                        itemDimensionPositionCmd = null;
                    }
                }
            }
        }

        private void ImageControl_ImageChanged(object sender, ImagePreviewControlEventArgs e)
        {
            // Preview changes made from code while submit is false are ignored.
            if (!submit)
                return;

            int index = (int)numericIndex.Value - 1;
            // Index -1 means the item has no images (number 0), so there is no slot to replace.
            if (index < 0)
                return;

            Zentevik.Pronto.Common.ImageSource eventImageSource = e.Image;
            ImageElement currentImage = current.GetImage(index);
            // Setting the same image that is already stored issues no command.
            if (currentImage != null && currentImage.ImageData.IsSameAs(eventImageSource))
                return;

            // An invalid source is not stored; the preview goes back to the stored image, or to
            // empty if there is none.
            if (eventImageSource != null && !eventImageSource.Valid)
            {
                if (currentImage != null)
                {
                    imageControl.ImageSource = currentImage.ImageData;
                }
                else
                {
                    imageControl.ImageSource = null;
                }
                return;
            }

            // create an new image or null
            ImageElement image = null;
            // A null source yields a null image, so the command clears that slot.
            if (eventImageSource != null)
            {
                image = current.DataManager.CreateImageElement(eventImageSource);
            }
            // and submit the command
            SystemItemImageCommand imageCommand = new SystemItemImageCommand(current, image, index);
            // A rejected command puts the stored image back into the preview.
            if (!commandManager.SubmitCommand(this, imageCommand))
            {
                imageCommand.Dispose();
                imageCommand = null;
                imageControl.ImageSource = (currentImage != null) ? currentImage.ImageData : null;
            }

            // Both buttons follow whether the preview now holds an image, whether or not the
            // command was accepted.
            saveImageButton.Enabled = (imageControl.Image != null); // enable saving if there is an image
            resetDimension.Enabled = (imageControl.Image != null); // enable resetting if there is an image
        }

        /// <summary>
        /// Loads the chosen file into the preview and submits no command itself.
        /// </summary>
        private void ChangeImage_Click(object sender, System.EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            string folderPath = null;

            AppConfiguration.GetValue("AddImageFolder Path", out folderPath);
            dialog.InitialDirectory = folderPath;
            dialog.Filter = "Image Files(*.PNG;*.BMP;*.JPG)|*.PNG;*.BMP;*.JPG";
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                if (imageControl != null)
                {
                    Zentevik.Pronto.Common.ImageSource imageSource = new Zentevik.Pronto.Common.ImageSource();
                    imageSource.FromFile(dialog.FileName);
                    imageControl.ImagePath = dialog.FileName;
                    imageControl.ImageSource = imageSource;
                }
                // The chosen file's full path is stored under this key and is read back as
                // InitialDirectory the next time.
                AppConfiguration.SetValue("AddImageFolder Path", dialog.FileName);
            }
        }

        private void SaveImage_Click(object sender, System.EventArgs e)
        {
            if (imageControl != null && imageControl.ImageSource != null)
            {
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.Filter = "Image Files(*.PNG;*.BMP;*.JPG)|*.PNG;*.BMP;*.JPG";
                // The save dialog defaults to the extension reported by the preview's image
                // source.
                dialog.DefaultExt = imageControl.ImageSource.FileExtension;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    imageControl.ImageSource.Save(dialog.FileName);
                }
            }
        }

        private void ImageControl_DragDrop(object sender, DragEventArgs e)
        {
            DragObject dragObject = e.Data.GetData(typeof(DragObject)) as DragObject;
            if (dragObject == null)
                return;

            // Called before the switch reads DragOperation.
            dragObject.SetKeyState();

            switch (dragObject.DragOperation)
            {
                case DragOperation.ElementsExplorerInsert:
                // This should never be the case here
                break;
                
                case DragOperation.ElementsExplorerImageReplace:
                // This should never be the case here
                break;
                
                // Panel and button drags replace the preview with the dragged item's NormalImage;
                // every other operation leaves the preview as it is.
                case DragOperation.GalleryPanelInsert:
                case DragOperation.GalleryPanelImageReplace:
                    // replace the image with the normal image of the panel
                    imageControl.ImageSource = (dragObject.DragElement as Zentevik.Pronto.Editor.GalleryPanel).NormalImage;
                    break;
            
                case DragOperation.GalleryButtonInsert:
                case DragOperation.GalleryButtonImageReplace:
                    // replace the image with the normal image of the button
                    imageControl.ImageSource = (dragObject.DragElement as Zentevik.Pronto.Editor.GalleryButton).NormalImage;
                    break;
                
                case DragOperation.GalleryChannelIconInsert:
                case DragOperation.GalleryChannelIconImageReplace:
                    break;

                default:
                    break;
            }
        }

        private void ImageControl_DragEnter(object sender, DragEventArgs e)
        {
            // Nothing is accepted on entry; DragOver decides the effect while the pointer moves.
            e.Effect = DragDropEffects.None;
        }

        private void ImageControl_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                System.Collections.Specialized.StringCollection sc = (e.Data as System.Windows.Forms.DataObject).GetFileDropList();
                // Only the first dropped file is checked. The extension is whatever follows its
                // last period: photo.PNG gives PNG, and a name with no period is taken whole,
                // since LastIndexOf returns -1.
                int indexOfPeriod = sc[0].LastIndexOf('.');
                string extension = sc[0].Substring(indexOfPeriod + 1);
                if (Zentevik.Pronto.Common.ImageSource.IsFormatSupported(extension))
                {
                    e.Effect = e.AllowedEffect;
                    return;
                }

                e.Effect = DragDropEffects.None;
                return;
            }

            DragObject dragObject = e.Data.GetData(typeof(DragObject)) as DragObject;
            if (dragObject == null)
                return;

            dragObject.SetKeyState();

            switch (dragObject.DragOperation)
            {
                // Gallery panel and button drags are accepted with the images cursor; channel icon
                // drags and other operations leave the effect unchanged.
                case DragOperation.GalleryPanelInsert:
                case DragOperation.GalleryPanelImageReplace:
                case DragOperation.GalleryButtonInsert:
                case DragOperation.GalleryButtonImageReplace:
                    dragObject.DragCursor = MainForm.ImagesCursor;
                    e.Effect = e.AllowedEffect;
                    break;
                case DragOperation.GalleryChannelIconInsert:
                case DragOperation.GalleryChannelIconImageReplace:
                    break;

                default:
                    break;
            }
        }
        #endregion
    }

}
