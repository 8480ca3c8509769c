namespace Zentevik.Pronto.Editor {
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Drawing;
    using System.IO;
    using System.Resources;
    using System.Text;
    using System.Windows.Forms;

    using Zentevik.Pronto.Common;
    using Zentevik.Pronto.Controls;
    using Zentevik.Pronto.Editor.Properties;

    /// <summary>
    /// Design page for view and change of Appearance information of selected button 
    /// (one or more) in editor.
    /// </summary>
    public class AppearancePage: TabPage {
        /// <summary>
        /// Holds the selected buttons in a multi-selection, and only when the selection's first
        /// item is a button. Its first element's parent Page is used for every multi-button command
        /// and for the page-level events, so all entries are expected to share that page.
        /// </summary>
        private readonly Collection<ButtonItem> buttonCollection = new Collection<ButtonItem>();
        /// <summary>
        /// Every item of the current multi-selection, in the order it was received. Multi-item
        /// position and size edits read and write through it, and incoming multi-item events are
        /// matched against it.
        /// </summary>
        private readonly Collection<Item> itemCollection = new Collection<Item>();
        /// <summary>
        /// Fetched again from the active project on each RefreshControls call. Every edit is
        /// submitted through it, and a false return from SubmitCommand means the command was
        /// refused and has to be disposed here.
        /// </summary>
        private CommandManager commandManager;
        /// <summary>
        /// The single selected firm key. It is null for button selections and multi-selections, so
        /// at most one of firmkey and button is set at a time.
        /// </summary>
        private FirmKey firmkey;
        /// <summary>
        /// The single selected button. It is cleared whenever a firm key or a multi-selection is
        /// shown.
        /// </summary>
        private ButtonItem button;
        /// <summary>
        /// Created in code rather than found by name, so its being null is the test for whether the
        /// named controls have been bound yet.
        /// </summary>
        private ToolStripColorPickerControl fillColorButton;
        private ImagePreviewControl releasedImagePreviewControl;
        private ImagePreviewControl pressedImagePreviewControl;
        private NumericUpDown numericX;
        private NumericUpDown numericY;
        private NumericUpDown numericW;
        private NumericUpDown numericH;
        private ToolStripButton removeImageButton;
        private ToolStripButton addImageButton;
        private ToolStripButton saveImageButton;
        private ToolStrip toolStrip;
        private Button resetOriginalSize;
        /// <summary>
        /// Chooses between the button branches and the firm-key branches everywhere. A
        /// multi-selection whose first item is not a button leaves this at the value from the
        /// previous selection.
        /// </summary>
        private ElementType type;
        /// <summary>
        /// True while a collection is shown. Edit handlers then build multi-item commands from
        /// buttonCollection and itemCollection instead of using button or firmkey.
        /// </summary>
        private bool multiple;
        /// <summary>
        /// Set when an arrow key or mouse button goes down on a number box, and cleared after the
        /// matching release commits the value. While it is set, ValueChanged on the width and
        /// height boxes previews the size through the view manager.
        /// </summary>
        private bool tempOperationInitiated;
        /// <summary>
        /// Guard against feedback: the page sets it false while it writes model values into
        /// controls, so the control events those writes raise are not turned back into commands.
        /// Each Display method lowers and raises it around its own writes.
        /// </summary>
        private bool submit = true;
        /// <summary>
        /// Read by the CheckedChanged handlers in multi mode. When false, the color picker is given
        /// Color.Empty instead of the preview's fill color.
        /// </summary>
        private bool releasedBackgroundColorSame = true;
        private bool pressedBackgroundColorSame = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="AppearancePage"/> class.
        /// </summary>
        public AppearancePage() {
        }

        #region Public Operations
        /// <summary>
        /// This method gets called to refresh the page for a new selection of button.
        /// </summary>
        /// <param name="item">Selected Pronto Button</param>
        public void RefreshPage(ButtonItem item) {
            // Binding comes first, because every later step and the early return below rely on the
            // control fields having been looked up.
            CheckAndInitializeControls();

            // Choosing the same button again is a reference match and keeps the existing
            // subscriptions and control values.
            if (button == item) {
                return;
            }

            // Unsubscribing has to happen while button, firmkey and the collections still hold the
            // old selection, or the handlers would stay attached to elements that are no longer
            // shown.
            UnsubscribeElementEvents();
            // Set back to true because Reset leaves it false, which would otherwise block every
            // edit.
            submit = true;
            multiple = false;
            this.buttonCollection.Clear();
            this.itemCollection.Clear();
            // Clearing firmkey matters because the firm-key branches test it for null.
            this.firmkey = null;
            this.button = item;
            this.type = ElementType.ButtonItem;

            // Subscribes only after the fields point at the new button, since
            // SubscribeElementEvents reads them.
            SubscribeElementEvents();

            // Adjust controls limits based on selected button size
            SetNumericControlLimits(item);

            // Ensure that appearance controls are enabled
            for (int i = 0; i < this.Controls.Count; i++) {
                // Every child control is re-enabled, because an earlier empty selection or
                // punch-through firm key left the whole page disabled through PunchThroughEnabled.
                this.Controls[i].Enabled = true;
            }
            // Tool strip items are not in this.Controls, so they are enabled in a separate loop.
            for (int i = 0; i < this.toolStrip.Items.Count; i++) {
                this.toolStrip.Items[i].Enabled = true;
            }

            // Fills previews, color and number boxes from the button with submit held false.
            RefreshControls();
            
            // Remove and save share one rule: the checked preview currently shows an image.
            this.removeImageButton.Enabled = IsRemoveButtonEnabled();
            this.saveImageButton.Enabled = IsRemoveButtonEnabled();
            // The reset-size button is shown only for single selections. Its enabled state follows
            // whether either preview holds an image.
            this.resetOriginalSize.Show();
            resetOriginalSize.Enabled = this.IsResetButtonEnabled();
        }

        /// <summary>
        /// This method gets called to refresh the page for a new selection of firmkey.
        /// </summary>
        /// <param name="item">Selected FirmKey</param>
        public void RefreshPage(FirmKey item) {
            
            // Binds the controls first, as the button overload does.
            CheckAndInitializeControls();

            // A null key disables the whole page before the same-item check. If a previous key is
            // still held, its size and position are shown in the disabled boxes until the code
            // below clears them.
            if (item == null) {
                PunchThroughEnabled(true);
            }

            // Choosing the same key again, including null after null, keeps everything as it is.
            if (firmkey == item) {
                return;
            }

            // Detaches from the old key, its hard key and its parent activity before the field is
            // replaced.
            UnsubscribeElementEvents();
            submit = true;
            multiple = false;
            this.buttonCollection.Clear();
            this.itemCollection.Clear();
            this.button = null;
            this.firmkey = item;

            // With no key, the number boxes are blanked and the method stops. Type and
            // subscriptions are left untouched, and the page stays disabled from the step above.
            if (firmkey == null) {
                // Reset the values for width, height and coordinates.
                ResetAllControlValues();
                return;
            }
            
            // Switches RefreshControls and every edit handler to their firm-key branches.
            this.type = ElementType.FirmKey;
                
            SubscribeElementEvents();
            // For a firm key this goes through PunchThroughEnabled. That enables the page and
            // shows the images when the key's PunchThrough flag is off, and disables the page when
            // it is on.
            RefreshControls();
            // Uses the same checked-preview-has-image rule as the button overload.
            this.removeImageButton.Enabled = IsRemoveButtonEnabled();
            this.saveImageButton.Enabled = IsRemoveButtonEnabled();
            this.resetOriginalSize.Show();
            this.resetOriginalSize.Enabled = IsResetButtonEnabled();
        }

        /// <summary>
        /// This method gets called to refresh the page for multiple selection of button.
        /// in ascending order of their position
        /// </summary>
        /// <param name="items">Collection containing 2 or more buttons, they should be arranged 
        /// in ascending order of their position.</param>
        public void RefreshPage(Collection<Item> items) {
            // Binds the controls first. An empty collection then returns with the previous
            // selection, its subscriptions and its control values unchanged.
            CheckAndInitializeControls();
            if (items.Count <= 0) {
                return;
            }

            // Detaches from the previous selection before the collections are cleared and
            // refilled.
            UnsubscribeElementEvents();
            submit = true;
            // Switches every edit handler to the collection branches.
            multiple = true;
            this.buttonCollection.Clear();
            this.itemCollection.Clear();
            // Copies the items so later changes to the caller's collection do not affect the page.
            foreach (Item item in items) {
                this.itemCollection.Add(item);
            }
            this.button = null;
            this.firmkey = null;
            
            // Selection contains buttons
            if (items[0].ItemType == ItemType.Button) {
                // Only the first item's kind is tested. When it is a button, every item is cast
                // with as and added, and type becomes ButtonItem. Otherwise buttonCollection stays
                // empty and type keeps its earlier value.
                foreach (Item item in items) {
                    this.buttonCollection.Add(item as ButtonItem);
                }
                this.type = ElementType.ButtonItem;
            }

            // Page-level events are hooked only when buttonCollection holds more than one button.
            // A multi-selection of firm keys therefore gets no change notifications from here.
            SubscribeElementEvents();
            // Which display branch runs depends on type. When type is FirmKey, RefreshControls
            // reaches PunchThroughEnabled(true) with firmkey null and multiple true, so sizes and
            // positions are shown in a disabled page. When type is ButtonItem, the image displays
            // and the size and position displays run on the collections.
            RefreshControls();

            this.removeImageButton.Enabled = IsRemoveButtonEnabled();
            this.saveImageButton.Enabled = IsRemoveButtonEnabled();
            // Hidden rather than disabled, since resetOriginalSize_Click ignores multi-selections
            // anyway.
            this.resetOriginalSize.Hide();
        }

        /// <summary>
        /// This method gets called to refresh the page for a new selection of FirmKeys
        /// in ascending order of their position
        /// </summary>
        /// <param name="keys">Collection containing 2 or more Firkeys, they should be arranged 
        /// in ascending order of their position.</param>
        public void RefreshPage(Collection<FirmKey> keys) {
            // Collection<FirmKey> cannot be passed as Collection<Item>, so the keys are copied
            // into a new collection. This local shadows the field of the same name.
            Collection<Item> itemCollection = new Collection<Item>();
            foreach (FirmKey item in keys) {
                itemCollection.Add(item);
            }
            // The first element is a key, not a button, so buttonCollection stays empty and type
            // keeps its previous value (see the multi overload).
            RefreshPage(itemCollection);
        }

        /// <summary>
        /// This method gets called to reset the page, set item collections to null and 
        /// firmkey, button references to null.
        /// </summary>
        public void Reset() {
            // Detaches while the references are still set, then clears them.
            UnsubscribeElementEvents();
            this.multiple = false;
            this.firmkey = null;
            this.button = null;
            // Leaves the page inert. Every edit handler that checks submit returns until the next
            // RefreshPage sets it true again.
            this.submit = false;
            this.buttonCollection.Clear();
        }

        /// <summary>
        /// Commits any transactions left not yet committed.
        /// </summary>
        public void CommitUnsavedWork() {
            // Multi-selections are not committed from here. Their number-box edits are applied
            // only by Leave, Enter or the release of an arrow key or mouse button.
            if (multiple) {
                return;
            }

            // A value is pending only in the focused box, because each box otherwise commits on
            // Leave, on Enter and on the release of an arrow key or mouse button. Only one control
            // can hold focus, so the first match returns.
            if (this.numericX.Focused) {
                this.XpositionChanged();
                return;
            }
            if (this.numericY.Focused) {
                this.YPositionChanged();
                return;
            }
            if (this.numericW.Focused) {
                this.WDimensionChanged();
                return;
            }
            if (this.numericH.Focused) {
                this.HDimensionChanged();
            }
        }

        /// <summary>
        /// Check If Paste for the specified content type is allowed.
        /// </summary>
        /// <param name="contentType">Content Type.</param>
        /// <returns><c>true</c> if paste allowed; otherwise, <c>false</c>.</returns>
        public bool IsPasteAllowed(ClipboardContentType contentType) {
            // Allowed only for button content holding exactly one copied element. For example, two
            // copied buttons give false, and so does any other content type.
            if (contentType == ClipboardContentType.Button) {
                // The clipboard is read through the project's data manager on every check.
                Collection<Element> copiedButtons = SolutionManager.Instance.ActiveProject.DataManager.CopyFromClipboard();
                if (copiedButtons.Count == 1) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Performs the PASTE operation.
        /// </summary>
        public void PerformPaste() {
            // IsPasteAllowed reads the clipboard once more here, so a paste reads it twice.
            if (IsPasteAllowed(MainForm.Clipboard.ContentType)) {
                Collection<Element> copiedButtons = SolutionManager.Instance.ActiveProject.DataManager.CopyFromClipboard();

                // Copy appearance information.
                ButtonItem copiedButton = copiedButtons[0] as ButtonItem;
                // The one copied element must be a ButtonItem, or nothing is pasted.
                if (copiedButton == null) {
                    return;
                }

                Command command = null;
                // A single selected button gets the single-button copy command. Otherwise the
                // multi command is built from buttonCollection and its first element's parent
                // Page, so that collection must not be empty here.
                if (button != null) {
                    command = new ButtonAppearanceCopyCommand(button, copiedButton);
                } else {
                    command = new MultiButtonAppearanceCopyCommand(
                                                                    this.buttonCollection,
                                                                    this.buttonCollection[0].Parent as Page,
                                                                    copiedButton
                                                                   );
                }

                // Unlike every other submission in this class, the first argument here is null
                // rather than this page. The command is disposed only when SubmitCommand refuses
                // it.
                if (!commandManager.SubmitCommand(null, command)) {
                    command.Dispose();
                    command = null;
                }
            }
        }
        #endregion

        #region Private Operations

        /// <summary>
        /// Subscribes the element events.
        /// </summary>
        private void SubscribeElementEvents() {
            // Hooks both attribute events of a single button. ItemAttributeChanged covers size and
            // position, and ButtonAttributeChanged covers images and colors.
            if (button != null) {
                button.ItemAttributeChanged += ItemAttributeChanged;
                button.ButtonAttributeChanged += ButtonAttributeChanged;
            }

            // A firm key's parent is expected to be an Activity. The hard key with the same KeyId
            // is also watched, so that a punch-through change there re-enables or disables the
            // page.
            if (firmkey != null) {
                firmkey.ItemAttributeChanged += ItemAttributeChanged;
                firmkey.FirmKeyAttributeChanged += FirmKeyAttributeChanged;
                Activity parentActivity = firmkey.Parent as Activity;
                HardKey hardKey = parentActivity.GetHardKeyFromID(firmkey.KeyId);
                // This handler is removed in UnsubscribeElementEvents by the same lookup, so the
                // key's KeyId and parent must not change while it is selected.
                hardKey.HardKeyAttributeChanged += HardKeyAttributeChanged;

                // subscribe to Item change event of parent of the firmkeys
                parentActivity.MultipleItemAttributeChanged += MultipleItemAttributeChanged;
            }

            // With more than one selected button, the events of the first button's parent Page are
            // watched. Both multi handlers then filter the events by IsCollectionSameAs.
            if (this.buttonCollection.Count > 1) {
                (this.buttonCollection[0].Parent as Page).MultipleItemAttributeChanged += MultipleItemAttributeChanged;
                (this.buttonCollection[0].Parent as Page).MultipleButtonAttributeChanged += MultipleButtonAttributeChanged;
            }
        }

        /// <summary>
        /// Unsubscribes the element events.
        /// </summary>
        private void UnsubscribeElementEvents() {
            // Mirrors SubscribeElementEvents handler by handler. It must run while the fields
            // still hold the elements that were subscribed.
            if (button != null) {
                button.ButtonAttributeChanged -= ButtonAttributeChanged;
                button.ItemAttributeChanged -= ItemAttributeChanged;
            }

            // Repeats the hard-key lookup from subscription time to find the same HardKey instance
            // to detach from.
            if (firmkey != null) {
                firmkey.ItemAttributeChanged -= ItemAttributeChanged;
                firmkey.FirmKeyAttributeChanged -= FirmKeyAttributeChanged;
                Activity parentActivity = firmkey.Parent as Activity;
                HardKey hardKey = parentActivity.GetHardKeyFromID(firmkey.KeyId);
                hardKey.HardKeyAttributeChanged -= HardKeyAttributeChanged;

                // unsubscribe from Item change event of parent of the firmkeys
                parentActivity.MultipleItemAttributeChanged -= MultipleItemAttributeChanged;
            }

            // Same count rule as subscription, with an extra check that the first button still has
            // a Page parent before its events are touched.
            if (buttonCollection.Count > 1 && buttonCollection[0].Parent as Page != null) {
                (this.buttonCollection[0].Parent as Page).MultipleItemAttributeChanged -= MultipleItemAttributeChanged;
                (this.buttonCollection[0].Parent as Page).MultipleButtonAttributeChanged -= MultipleButtonAttributeChanged;
            }
        }

        /// <summary>
        /// Handles the MultipleButtonAttributeChanged event. When any of the multiple buttons 
        /// is changed by external action then this event is generated.
        /// </summary>
        /// <param name="sender">The sender can be one of the 2 multiple selected buttons.</param>
        /// <param name="e">The color, image etc. MultipleButtonAttributeChangeEventArgs containing data related to this event.</param>
        private void MultipleButtonAttributeChanged(object sender, MultipleButtonAttributeChangeEventArgs e) {
            // Changes this page submitted itself are skipped, since the page already updated its
            // controls when it submitted the command.
            if (e.Initiator == this) {
                return;
            }
            
            // An event for a different set of buttons is ignored. The match ignores order, so the
            // same buttons in another order still count.
            if (IsCollectionSameAs(e.buttons) == false) {
                return;
            }

            // Change the color, image, pressed image etc.
            if (e.ImageChanged || e.BackColorChanged) {
                // The released preview is re-derived from all buttons, so mixed colors or images
                // show as empty.
                DisplayButtonReleasedImage(e.buttons);
            }

            if (e.PressedImageChanged || e.PressedBackColorChanged) {
                DisplayButtonPressedImage(e.buttons);
            }

            // Remove and save are re-evaluated, because the checked preview may have gained or
            // lost its image.
            this.removeImageButton.Enabled = IsRemoveButtonEnabled();
            this.saveImageButton.Enabled = IsRemoveButtonEnabled();
        }
        
        /// <summary>
        /// Handles the MultipleItemAttributeChanged event. When any of the multiple items
        /// is resized then this event is generated.
        /// </summary>
        /// <param name="sender">The sender can be one of the 2 multiple selected buttons.</param>
        /// <param name="e">The dimension, position etc. MultipleItemAttributeChangeEventArgs containing data related to this event.</param>
        private void MultipleItemAttributeChanged(object sender, MultipleItemAttributeChangeEventArgs e) {
            // Moves and resizes submitted by this page are skipped to avoid redisplaying values it
            // has just written.
            if (e.Initiator == this) {
                return;
            }

            // Only events for exactly the current item set are applied, compared by count and
            // membership.
            if (IsCollectionSameAs(e.items) == false) {
                return;
            }

            // A shared X or Y is shown as a number, and a differing one as a blank box.
            if (e.PositionChanged) {
                DisplayItemPosition(e.items);
            }

            // Width and height are combined the same way. The X and Y limits are also recomputed
            // from the smallest item.
            if (e.DimensionChanged) {
                DisplayItemDimension(e.items);
            }
        }

        /// <summary>
        /// Handles the ButtonAttributeChanged event.
        /// </summary>
        /// <param name="sender">The <see cref="Element"/> instance containing the event data.</param>
        /// <param name="e">The <see cref="ButtonAttributeChangeEventArgs"/> instance containing the event data.</param>
        private void ButtonAttributeChanged(object sender, ButtonAttributeChangeEventArgs e) {
            // Ignores image and color changes this page submitted itself.
            if (e.Initiator == this) {
                return;
            }
            // A released image or color change redraws the released preview and checks it. Its
            // CheckedChanged handler then moves the picker's color and the remove/save state to
            // that preview.
            if (e.ImageChanged || e.BackColorChanged) {
                DisplayButtonReleasedImage(button);
                releasedImagePreviewControl.Checked = true;
            }
            // When both kinds changed in one event, this runs second, so the pressed preview ends
            // up checked.
            if (e.PressedImageChanged || e.PressedBackColorChanged) {
                DisplayButtonPressedImage(button);
                pressedImagePreviewControl.Checked = true;
            }

            // Reset stays enabled as long as either preview holds an image.
            this.removeImageButton.Enabled = IsRemoveButtonEnabled();
            this.saveImageButton.Enabled = IsRemoveButtonEnabled();
            resetOriginalSize.Enabled = this.IsResetButtonEnabled();
        }

        /// <summary>
        /// Handles the ItemAttributeChanged event.
        /// </summary>
        /// <param name="sender">The <see cref="Element"/> instance containing the event data.</param>
        /// <param name="e">The <see cref="ItemAttributeChangeEventArgs"/> instance containing the event data.</param>
        private void ItemAttributeChanged(object sender, ItemAttributeChangeEventArgs e) {
            // Skips size and position changes this page made.
            if (e.Initiator == this) {
                return;
            }
            // DisplayItemDimension also rewrites X and Y, so a pure position change is the only
            // case that needs the second call.
            if (e.DimensionChanged) {
                DisplayItemDimension(sender as Item);
            }
            if (e.PositionChanged) {
                // sender is cast to Item. When it is not one, DisplayItemPosition blanks X and Y.
                DisplayItemPosition(sender as Item);
            }
        }

        /// <summary>
        /// Handles the FirmKeyAttributeChanged event.
        /// </summary>
        /// <param name="sender">The <see cref="Element"/> instance containing the event data.</param>
        /// <param name="e">The <see cref="FirmKeyAttributeChangeEventArgs"/> instance containing the event data.</param>
        private void FirmKeyAttributeChanged(object sender, FirmKeyAttributeChangeEventArgs e) {
            // Skips changes this page submitted for the firm key.
            if (e.Initiator == this) {
                return;
            }
            // Same as for buttons: redraw the released preview and check it, so the picker and
            // tool buttons follow it.
            if (e.ImageChanged || e.BackColorChanged) {
                DisplayFirmkeyReleasedImage(firmkey);
                releasedImagePreviewControl.Checked = true;
            }
            // When both flags are set, the pressed preview is the one left checked.
            if (e.PressedImageChanged || e.PressedBackColorChanged) {
                DisplayFirmkeyPressedImage(firmkey);
                pressedImagePreviewControl.Checked = true;
            }

            this.removeImageButton.Enabled = IsRemoveButtonEnabled();
            this.saveImageButton.Enabled = IsRemoveButtonEnabled();
            resetOriginalSize.Enabled = this.IsResetButtonEnabled();
        }

        /// <summary>
        /// Handles the HardKeyAttributeChanged event.
        /// </summary>
        /// <param name="sender">The <see cref="Element"/> instance containing the event data.</param>
        /// <param name="e">The <see cref="HardKeyAttributeChangeEventArgs"/> instance containing the event data.</param>
        private void HardKeyAttributeChanged(object sender, HardKeyAttributeChangeEventArgs e) {
            // Only punch-through changes on the key's hard key matter here.
            if (e.Initiator == this) {
                return;
            }
            if (e.PunchThroughChanged) {
                // RefreshControls reruns PunchThroughEnabled through its firm-key branch, which
                // enables or disables the whole page to match the new flag.
                RefreshControls(); 
            }
        }

        /// <summary>
        /// Checks whether the controls have been initialized.
        /// </summary>
        private void CheckAndInitializeControls() {
            // Search if the tool button has been already added by searching for fillColorButton
            if (fillColorButton == null) {
                // Controls are looked up by name among the designer-created children. The four
                // number boxes and the reset button sit inside the panel named panelDimension.
                releasedImagePreviewControl = this.Controls["ReleasedImagePreviewControl"] as ImagePreviewControl;
                pressedImagePreviewControl = this.Controls["PressedImagePreviewControl"] as ImagePreviewControl;
                numericX = this.Controls["panelDimension"].Controls["NumericX"] as NumericUpDown;
                numericY = this.Controls["panelDimension"].Controls["NumericY"] as NumericUpDown;
                numericW = this.Controls["panelDimension"].Controls["NumericW"] as NumericUpDown;
                numericH = this.Controls["panelDimension"].Controls["NumericH"] as NumericUpDown;
                // The tool strip is kept so its items can be enabled and disabled as a group.
                toolStrip = this.Controls["AppearanceToolStrip"] as ToolStrip;
                removeImageButton = toolStrip.Items["RemoveImageButton"] as ToolStripButton;
                addImageButton = toolStrip.Items["AddImageButton"] as ToolStripButton;
                saveImageButton = toolStrip.Items["SaveImageButton"] as ToolStripButton;
                resetOriginalSize = this.Controls["panelDimension"].Controls["ResetOriginalSize"] as Button;
                // Hooked once here, because this block runs only while fillColorButton is null.
                resetOriginalSize.Click += resetOriginalSize_Click;

                // The fill color picker is built in code and appended to the tool strip, so it is
                // added exactly once per page.
                fillColorButton = new ToolStripColorPickerControl();
                // The tooltip text comes from the program's resource manager.
                fillColorButton.ToolTipText = Program.RM.GetString("FillColorToolTip");
                fillColorButton.CurrentColor = Color.White;
                fillColorButton.DefaultColor = Color.White;
                fillColorButton.Image = Properties.Resources.fillColor;
                fillColorButton.ImageTransparentColor = Color.Transparent;
                fillColorButton.Name = "FillColorButton";
                fillColorButton.NoFillAvailable = false;
                fillColorButton.SelectedColor = Color.White;
                // Clicking the main button and choosing a drop-down color both lead to the same
                // color commit path.
                fillColorButton.ButtonClick += FillColorButton_ButtonClick;
                fillColorButton.DropDownItemClicked += fillColorButton_DropDownItemClicked;
                ((ToolStrip)this.Controls["AppearanceToolStrip"]).Items.Add(fillColorButton);

                // Subscribe to events
                // Consolidate all events here.

                #region subscribe to events
                releasedImagePreviewControl.DragOver += ReleasedImagePreviewControl_DragOver;
                // DragEnter always refuses, and DragOver decides what the drop is allowed to do.
                releasedImagePreviewControl.DragEnter += ReleasedImagePreviewControl_DragEnter;
                releasedImagePreviewControl.DragDrop += ReleasedImagePreviewControl_DragDrop;
                pressedImagePreviewControl.DragOver += PressedImagePreviewControl_DragOver;
                pressedImagePreviewControl.DragEnter += PressedImagePreviewControl_DragEnter;
                pressedImagePreviewControl.DragDrop += PressedImagePreviewControl_DragDrop;
                // Preview image changes, whether from add, remove or a panel drop, reach the model
                // through these handlers and the submit guard.
                releasedImagePreviewControl.ImageChanged += ReleasedImagePreviewControl_ImageChanged;
                pressedImagePreviewControl.ImageChanged += PressedImagePreviewControl_ImageChanged;

                // Each box commits on Leave, on Enter, and when an arrow key or mouse button goes
                // up after going down.
                numericX.Leave += NumericX_Leave;
                numericX.KeyDown += NumericX_KeyDown;
                numericX.KeyUp += NumericX_KeyUp;
                numericX.MouseDown += NumericX_MouseDown;
                numericX.MouseUp += NumericX_MouseUp;
                // Only the width and height ValueChanged handlers do anything. They preview the
                // value while a step is in progress.
                numericX.ValueChanged += numericX_ValueChanged;
                numericY.Leave += NumericY_Leave;
                numericY.KeyDown += NumericY_KeyDown;
                numericY.KeyUp += NumericY_KeyUp;
                numericY.MouseDown += NumericY_MouseDown;
                numericY.MouseUp += NumericY_MouseUp;
                numericY.ValueChanged += numericY_ValueChanged;
                numericW.Leave += NumericW_Leave;
                numericW.KeyDown += NumericW_KeyDown;
                numericW.KeyUp += NumericW_KeyUp;
                numericW.MouseDown += NumericW_MouseDown;
                numericW.MouseUp += NumericW_MouseUp;
                numericW.ValueChanged += numericW_ValueChanged;
                numericH.Leave += NumericH_Leave;
                numericH.KeyDown += NumericH_KeyDown;
                numericH.KeyUp += NumericH_KeyUp;
                numericH.MouseDown += NumericH_MouseDown;
                numericH.MouseUp += NumericH_MouseUp;
                numericH.ValueChanged += numericH_ValueChanged;
                // Selecting all text on focus lets typing replace the value instead of appending
                // to it.
                numericX.Enter += SetTextSelected;
                numericY.Enter += SetTextSelected;
                numericW.Enter += SetTextSelected;
                numericH.Enter += SetTextSelected;
                addImageButton.Click += AddImageButton_Click;
                saveImageButton.Click += SaveImageButton_Click;
                removeImageButton.Click += RemoveImageButton_Click;
                // Checking a preview moves the picker to that preview's fill color and refreshes
                // remove and save.
                releasedImagePreviewControl.CheckedChanged += ReleasedImagePreviewControl_CheckedChanged;
                pressedImagePreviewControl.CheckedChanged += PressedImagePreviewControl_CheckedChanged;

                #endregion subscribe to events
            }
        }

        /// <summary>
        /// Resets all controls to empty values.
        /// </summary>
        private void ResetAllControlValues() {
            // Blank text is the page's marker for no value or mixed values. Every Changed method
            // returns when its box is blank. The writes happen with submit false.
            submit = false;
            numericX.Text = "";
            numericY.Text = "";
            numericW.Text = "";
            numericH.Text = "";
            submit = true;
        }

        /// <summary>
        /// Punches through enabled. If <paramref name="enabled"/> is <c>true</c> then disables all the controls on the page.
        /// </summary>
        /// <param name="enabled">if set to <c>true</c> [enabled].</param>
        private void PunchThroughEnabled(bool enabled) {
            // Single selection: with no key, or when enabled is true, the page is disabled.
            // Otherwise it is enabled and the key's images, size and position are shown.
            // Multi-selection: the flag alone decides enabled or disabled, and sizes and positions
            // are shown either way.
            if (multiple == false) {  
                if (firmkey == null || enabled) {
                    if (firmkey != null) {
                        // A disabled page still shows the key's size and position, so a
                        // punch-through key keeps its numbers visible.
                        DisplayItemDimension(firmkey);
                    } else {
                        ResetAllControlValues();
                    }

                    // Every child control is disabled, including the panels and previews. Tool
                    // strip items need their own loop.
                    for (int i = 0; i < this.Controls.Count; i++) {
                        this.Controls[i].Enabled = false;
                    }

                    for (int i = 0; i < this.toolStrip.Items.Count; i++) {
                        this.toolStrip.Items[i].Enabled = false;
                    }
                    // Remove and save need no re-evaluation, because the whole strip was just
                    // disabled.
                    return;
                } else {
                    // Undoes the disabling done for punch-through or an empty selection.
                    for (int i = 0; i < this.Controls.Count; i++) {
                        this.Controls[i].Enabled = true;
                    }

                    for (int i = 0; i < this.toolStrip.Items.Count; i++) {
                        this.toolStrip.Items[i].Enabled = true;
                    }

                    // Pressed is shown before released. Each display method writes
                    // fillColorButton.CurrentColor, so the picker ends with the released color.
                    DisplayFirmkeyPressedImage(firmkey);
                    DisplayFirmkeyReleasedImage(firmkey);
                    DisplayItemDimension(firmkey);
                }
            } else {
                if (enabled) {
                    for (int i = 0; i < this.Controls.Count; i++) {
                        this.Controls[i].Enabled = false;
                    }

                    for (int i = 0; i < this.toolStrip.Items.Count; i++) {
                        this.toolStrip.Items[i].Enabled = false;
                    }

                    // Disabled multi-selection: the combined numbers stay visible in the disabled
                    // boxes.
                    DisplayItemDimension(itemCollection);
                    DisplayItemPosition(itemCollection);
                    // Returns before the remove/save check, since the strip was just disabled.
                    return;
                } else {
                    for (int i = 0; i < this.Controls.Count; i++) {
                        this.Controls[i].Enabled = true;
                    }

                    for (int i = 0; i < this.toolStrip.Items.Count; i++) {
                        this.toolStrip.Items[i].Enabled = true;
                    }

                    // Enabled multi-selection: sizes and positions are refreshed after the
                    // controls are turned back on.
                    DisplayItemDimension(itemCollection);
                    DisplayItemPosition(itemCollection);
                }
            }

            // Reached only on the enabling paths, where the strip items have just been turned on
            // and need their image-dependent state.
            this.removeImageButton.Enabled = IsRemoveButtonEnabled();
            this.saveImageButton.Enabled = IsRemoveButtonEnabled();
        }

        /// <summary>
        /// Updates controls with the Appearance information.
        /// </summary>
        private void RefreshControls() {
            // Re-read on every refresh, so commands follow whichever project is active at the
            // time.
            commandManager = SolutionManager.Instance.ActiveProject.CommandManager;
            // Each Display method below restores submit to true on its own exit, so the flag is
            // only false during each group of writes. The last line of this method raises it
            // again.
            this.submit = false;

            switch (this.type) {
                case ElementType.ButtonItem:
                    if (!multiple) {
                        // Pressed is displayed before released, so the picker's current color ends
                        // on the released fill.
                        DisplayButtonPressedImage(button);
                        DisplayButtonReleasedImage(button);

                        DisplayItemDimension(button);
                    } else {
                        // With buttonCollection empty (a multi-selection that does not start with
                        // a button), both image calls return at once and only numbers are shown.
                        DisplayButtonPressedImage(this.buttonCollection);
                        DisplayButtonReleasedImage(this.buttonCollection);

                        DisplayItemDimension(itemCollection);
                        DisplayItemPosition(itemCollection);
                    }
                    break;

                case ElementType.FirmKey:
                    // A null key, or one marked PunchThrough, disables the page through
                    // PunchThroughEnabled(true). Any other key enables it.
                    if (firmkey == null || firmkey.PunchThrough) {
                        this.PunchThroughEnabled(true);
                    } else {
                        this.PunchThroughEnabled(false);
                    }
                    break;
            }
            this.submit = true;
        }

        /// <summary>
        /// Gets the active image preview control.
        /// </summary>
        /// <returns></returns>
        private ImagePreviewControl GetActiveImagePreviewControl() {
            // When both are checked, released takes precedence. When neither is checked, null is
            // returned.
            if (releasedImagePreviewControl.Checked) {
                return releasedImagePreviewControl;
            }
            if (pressedImagePreviewControl.Checked) {
                return pressedImagePreviewControl;
            }
            return null;
        }

        /// <summary>
        /// Determines whether there's an image in the active ImageReview control.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if an image is visible in the active image preview control.; otherwise, <c>false</c>.
        /// </returns>
        private bool IsRemoveButtonEnabled() {
            // Reads the Image property of whichever preview GetActiveImagePreviewControl returns.
            if (GetActiveImagePreviewControl().Image == null) {
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Determine if any of the ImagePreviewControl has any image.
        /// </summary>
        /// <returns>
        ///     <c>true</c> if an image is visible in the any image preview control.; otherwise, <c>false</c>.
        /// </returns>
        private bool IsResetButtonEnabled() {
            // For example, a key with only a pressed image still gives true. Only two empty
            // previews give false.
            if (releasedImagePreviewControl.Image == null && pressedImagePreviewControl.Image == null) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Determines whether collection of buttons is same as the local button colletion
        /// </summary>
        /// <param name="buttons"></param>
        /// <returns>
        /// 	<c>true</c> if is collection same as the specified buttons; otherwise, <c>false</c>.
        /// </returns>
        private bool IsCollectionSameAs(Collection<ButtonItem> buttons) {
            // Compares by count, then by whether each local button appears in the other list, so
            // order does not matter. With duplicates, {A, A} and {A, B} match, since every local
            // entry is found.
            if (this.buttonCollection.Count != buttons.Count) {
                return false;
            }
            foreach (ButtonItem item in this.buttonCollection) {
                if (buttons.Contains(item) == false) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Determines whether collection of Items is same as the local button colletion
        /// </summary>
        /// <param name="items">Collection of items.</param>
        /// <returns>
        /// 	<c>true</c> if is collection same as the specified buttons; otherwise, <c>false</c>.
        /// </returns>
        private bool IsCollectionSameAs(Collection<Item> items) {
            // Same count-and-membership test over items. Multi-item events use it to recognise the
            // current selection.
            if (this.itemCollection.Count != items.Count) {
                return false;
            }
            foreach (Item item in this.itemCollection) {
                if (items.Contains(item) == false) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Updates display of the released image ImagePreviewControl on the page with information from the 
        /// <see cref="FirmKey"/> object provided.
        /// </summary>
        /// <param name="item">Selected FirmKey</param>
        private void DisplayFirmkeyReleasedImage(FirmKey item) {
            // Writes the key's released fill and image into the preview with submit false, so the
            // resulting preview events are not submitted back.
            submit = false;
            releasedImagePreviewControl.FillColor = item.BackgroundColor;
            if (item.Image == null) {
                releasedImagePreviewControl.ImageSource = null;
            } else {
                releasedImagePreviewControl.ImageSource = item.Image.ImageData;
            }
            // The picker is set to the released color regardless of which preview is checked.
            fillColorButton.CurrentColor = item.BackgroundColor;
            submit = true;
        }

        /// <summary>
        /// Updates display of the released image ImagePreviewControl on the page with information from the 
        /// <see cref="FirmKey"/> collection provided.
        /// </summary>
        /// <param name="keys">Selected FirmKeys</param>
        private void DisplayFirmkeyReleasedImage(Collection<FirmKey> keys) {
            // An empty collection changes nothing.
            if (keys.Count <= 0) {
                return;
            }

            // Once a flag turns false it stays false, and later keys are no longer compared for
            // that property.
            bool backgroundColorSame = true;
            bool imageSourceSame = true;

            ImageSource imagesource = null;
            // The first key supplies the starting values, and later keys are compared against
            // them.
            Color backgroundColor = keys[0].BackgroundColor;

            if (keys[0].Image != null) {
                imagesource = keys[0].Image.ImageData;
            }
            // For example, released colors Red, Red, Blue make backgroundColor Color.Empty on the
            // third key. A key without an image, after a first key that has one, clears
            // imagesource to null.
            for (int i = 1; i < keys.Count; i++) {
                if (backgroundColorSame && !backgroundColor.Equals(keys[i].BackgroundColor)) {
                    backgroundColorSame = false;
                    backgroundColor = Color.Empty;
                }

                if (imageSourceSame) {
                    if (keys[i].Image != null) {
                        if (!keys[i].Image.ImageData.IsSameAs(imagesource)) {
                            imageSourceSame = false;
                            imagesource = null;
                        }
                    } else {
                        if (imagesource != null) {
                            imageSourceSame = false;
                            imagesource = null;
                        }
                    }
                }
            }
            // A mixed result shows as Color.Empty fill, no image, and an empty picker color.
            submit = false;
            releasedImagePreviewControl.FillColor = backgroundColor;
            releasedImagePreviewControl.ImageSource = imagesource;
            fillColorButton.CurrentColor = backgroundColor;
            submit = true;
        }

        /// <summary>
        /// Updates display of the released image ImagePreviewControl on the page with information from the 
        /// <see cref="ButtonItem"/> object provided.
        /// </summary>
        /// <param name="item">Selected ButtonItem</param>
        private void DisplayButtonReleasedImage(ButtonItem item) {
            // Single-button version: shows its released color and image, and points the picker at
            // that color.
            submit = false;
            releasedImagePreviewControl.FillColor = item.BackgroundColor;
            if (item.Image == null) {
                releasedImagePreviewControl.ImageSource = null;
            } else {
                releasedImagePreviewControl.ImageSource = item.Image.ImageData;
            }
            fillColorButton.CurrentColor = item.BackgroundColor;
            submit = true;
        }

        /// <summary>
        /// Updates display of the released image ImagePreviewControl on the page with information from the 
        /// <see cref="ButtonItem"/> collection provided.
        /// </summary>
        /// <param name="buttons">Selected ButtonItems</param>
        private void DisplayButtonReleasedImage(Collection<ButtonItem> buttons) {

            // Nothing is shown for an empty collection. RefreshControls reaches this with an empty
            // buttonCollection when a multi-selection does not start with a button.
            if (buttons.Count <= 0) {
                return;
            }

            bool backgroundColorSame = true;
            bool imageSourceSame = true;

            ImageSource imagesource = null;
            // The combined color starts as the first button's color and becomes Color.Empty at the
            // first mismatch.
            Color backgroundColor = buttons[0].BackgroundColor;

            if (buttons[0].Image != null) {
                imagesource = buttons[0].Image.ImageData;
            }
            // For example, three buttons sharing one image keep it, while any button without an
            // image after the first turns the combined image to null.
            for (int i = 1; i < buttons.Count; i++) {
                if (backgroundColorSame && !backgroundColor.Equals(buttons[i].BackgroundColor)) {
                    backgroundColorSame = false;
                    backgroundColor = Color.Empty;
                }

                if (imageSourceSame) {
                    if (buttons[i].Image != null) {
                        if (!buttons[i].Image.ImageData.IsSameAs(imagesource)) {
                            imageSourceSame = false;
                            imagesource = null;
                        }
                    } else {
                        if (imagesource != null) {
                            imageSourceSame = false;
                            imagesource = null;
                        }
                    }
                }
            }
            // Writes the combined released values and sets the picker to the same color.
            submit = false;
            releasedImagePreviewControl.FillColor = backgroundColor;
            releasedImagePreviewControl.ImageSource = imagesource;
            fillColorButton.CurrentColor = backgroundColor;
            submit = true;
        }

        /// <summary>
        /// Updates display of the pressed image ImagePreviewControl on the page with information from the 
        /// <see cref="FirmKey"/> object provided.
        /// </summary>
        /// <param name="item">Selected FirmKey</param>
        private void DisplayFirmkeyPressedImage(FirmKey item) {
            // Shows the key's pressed fill and image. The picker is moved to the pressed color,
            // overriding the released color written by the other method.
            submit = false;
            pressedImagePreviewControl.FillColor = item.BackgroundColorPressed;
            if (item.PressedImage == null) {
                pressedImagePreviewControl.ImageSource = null;
            } else {
                pressedImagePreviewControl.ImageSource = item.PressedImage.ImageData;
            }
            fillColorButton.CurrentColor = item.BackgroundColorPressed;
            submit = true;
        }

        /// <summary>
        /// Updates display of the pressed image ImagePreviewControl on the page with information from the 
        /// <see cref="ButtonItem"/> object provided.
        /// </summary>
        /// <param name="item">Selected ButtonItem</param>
        private void DisplayButtonPressedImage(ButtonItem item) {
            // Writes the button's pressed color and image. Called before the released counterpart
            // in RefreshControls, so the picker ends on the released color there.
            submit = false;
            pressedImagePreviewControl.FillColor = item.BackgroundColorPressed;

            if (item.PressedImage == null) {
                pressedImagePreviewControl.ImageSource = null;
            } else {
                pressedImagePreviewControl.ImageSource = item.PressedImage.ImageData;
            }
            fillColorButton.CurrentColor = item.BackgroundColorPressed;
            submit = true;
        }

        /// <summary>
        /// Updates display of the pressed image ImagePreviewControl on the page with information from the 
        /// <see cref="ButtonItem"/> collection provided.
        /// </summary>
        /// <param name="buttons">Collection containing two buttons.</param>
        private void DisplayButtonPressedImage(Collection<ButtonItem> buttons) {
            // An empty collection changes nothing.
            if (buttons.Count <= 0) {
                return;
            }
            bool backgroundColorSame = true;
            bool imageSourceSame = true;

            ImageSource imagesource = null;
            // Starts from the first button's pressed color. For example, pressed colors Blue, Blue
            // give Blue, and Blue, Green give Color.Empty.
            Color bgColor = buttons[0].BackgroundColorPressed;

            if (buttons[0].PressedImage != null) {
                imagesource = buttons[0].PressedImage.ImageData;
            }
            
            for (int i = 1; i < buttons.Count; i++) {
                if (backgroundColorSame && bgColor.Equals(buttons[i].BackgroundColorPressed) == false) {
                    backgroundColorSame = false;
                    bgColor = Color.Empty;
                }

                // Image comparison stops once a mismatch has been found. A button without a
                // pressed image after one that has it also counts as a mismatch.
                if (imageSourceSame) {
                    if (buttons[i].PressedImage != null) {
                        if (!buttons[i].PressedImage.ImageData.IsSameAs(imagesource)) {
                            imageSourceSame = false;
                            imagesource = null;
                        }
                    } else {
                        if (imagesource != null) {
                            imageSourceSame = false;
                            imagesource = null;
                        }
                    }
                }
            }
            // Mixed pressed colors leave the picker at Color.Empty.
            submit = false;
            pressedImagePreviewControl.FillColor = bgColor;
            pressedImagePreviewControl.ImageSource = imagesource;
            fillColorButton.CurrentColor = bgColor;
            submit = true;
        }

        /// <summary>
        /// Updates display of the item position on the page with information from the 
        /// <see cref="Item"/> object provided.
        /// </summary>
        /// <param name="item">Selected Item</param>
        private void DisplayItemPosition(Item item) {
            submit = false;
            // A null item (a sender that is not an Item) blanks X and Y and returns with submit
            // restored.
            if (item == null) {
                this.numericX.Text = "";
                this.numericY.Text = "";
                submit = true;
                return;
            }
            // ShowNumber keeps Value inside the box limits while Text shows the exact number.
            ShowNumber(this.numericX, item.Position.X);
            ShowNumber(this.numericY, item.Position.Y);
            submit = true;
        }

        /// <summary>
        /// Updates display of the item position on the page with information from the 
        /// <see cref="Item"/> object provided.
        /// </summary>
        /// <param name="items">Selected 2 or more items</param>
        private void DisplayItemPosition(Collection<Item> items) {
            // An empty collection leaves the boxes as they are.
            if (items.Count <= 0) {
                return;
            }

            // The limits come from the smallest width and height in the set, before the numbers
            // are written.
            this.SetNumericControlLimits(items);

            bool xposSame = true;
            bool yposSame = true;
            int xpos = items[0].Position.X;
            int ypos = items[0].Position.Y;

            // For example, X values 10, 10, 25 leave X blank, and Y values 40, 40, 40 show 40.
            for (int i = 1; i < items.Count; i++) {
                if (xposSame) {
                    if (xpos != items[i].Position.X) {
                        xposSame = false;
                    }
                }
                if (yposSame) {
                    if (ypos != items[i].Position.Y) {
                        yposSame = false;
                    }
                }
            }

            submit = false;
            // A blank box is the mixed-value marker. XpositionChanged and YPositionChanged ignore
            // blank boxes.
            if (xposSame) {
                ShowNumber(numericX, xpos);
            } else {
                numericX.Text = "";
            }
            if (yposSame) {
                ShowNumber(numericY, ypos);
            } else {
                numericY.Text = "";
            }
            this.submit = true;
        }

        /// <summary>
        /// Updates display of the item dimension on the page with information from the 
        /// <see cref="Item"/> object provided.
        /// </summary>
        /// <param name="item">Selected Item</param>
        private void DisplayItemDimension(Item item) {
            submit = false;
            // A null item blanks all four boxes, not just width and height.
            if (item == null) {
                this.numericW.Text = "";
                this.numericH.Text = "";
                this.numericX.Text = "";
                this.numericY.Text = "";
                submit = true;
                return;
            }

            // Limits are set before X and Y are written, so ShowNumber clamps against this item's
            // size.
            SetNumericControlLimits(item);

            // Position is written here as well, so one call refreshes all four boxes for a single
            // item.
            ShowNumber(this.numericW, item.Dimension.Width);
            ShowNumber(this.numericH, item.Dimension.Height);
            ShowNumber(this.numericX, item.Position.X);
            ShowNumber(this.numericY, item.Position.Y);
            submit = true;
        }

        /// <summary>
        /// Updates display of the item dimension on the page with information from the 
        /// <see cref="Item"/> object provided.
        /// </summary>
        /// <param name="items">Selected items</param>
        private void DisplayItemDimension(Collection<Item> items) {
            // An empty collection leaves the boxes untouched.
            if (items.Count <= 0) {
                return;
            }

            // The X and Y lower limits are recomputed from the smallest item before width and
            // height are compared.
            this.SetNumericControlLimits(items);

            bool wSame = true;
            bool hSame = true;
            int width = items[0].Dimension.Width;
            int height = items[0].Dimension.Height;

            // For example, widths 60, 60 show 60, while heights 20, 30 leave the height box blank.
            for (int i = 1; i < items.Count; i++) {
                if (wSame) {
                    if (width != items[i].Dimension.Width) {
                        wSame = false;
                    }
                }
                if (hSame) {
                    if (height != items[i].Dimension.Height) {
                        hSame = false;
                    }
                }
            }

            // Written with submit false, so Leave or Enter does not treat these values as user
            // edits.
            submit = false;
            if (wSame) {
                ShowNumber(this.numericW, width);
            } else {
                this.numericW.Text = "";
            }
            if (hSame) {
                ShowNumber(this.numericH, height);
            } else {
                this.numericH.Text = "";
            }
            this.submit = true;
        }

        /// <summary>
        /// Shows the model's number in a box. Under Mono the box's Value does not always follow
        /// its Text, so the Value is set as well (within the box's limits).
        /// </summary>
        private static void ShowNumber(NumericUpDown box, int number) {
            // For example, with Minimum -49 and Maximum 240, the number 300 stores Value 240,
            // while Text still reads 300.
            box.Value = Math.Max(box.Minimum, Math.Min(box.Maximum, number));
            box.Text = number.ToString();
        }

        /// <summary>
        /// Backgrounds the color changed.
        /// </summary>
        private void BackgroundColorChanged() {
            // Blocked while the page itself is writing colors.
            if (submit == false) {
                return;
            }
            // Only the pressed preview takes the pressed branch. Anything else, including no
            // checked preview, takes the released branch.
            ImagePreviewControl activeImageControl = GetActiveImagePreviewControl();
            if (activeImageControl == pressedImagePreviewControl) {
                // Single-selection branch: type chooses between the button command and the
                // firm-key command.
                if (this.type == ElementType.ButtonItem) {
                    // No command is built when the chosen color equals the model's current pressed
                    // color.
                    if (button.BackgroundColorPressed == this.fillColorButton.SelectedColor) {
                        return;
                    }
                    ButtonPressedBackgroundColorCommand command = new ButtonPressedBackgroundColorCommand(button, this.fillColorButton.SelectedColor);
                    // On success, the preview's fill becomes the new color and the picker's
                    // current color is read back from the model.
                    if (commandManager.SubmitCommand(this, command)) {
                        activeImageControl.FillColor = this.fillColorButton.SelectedColor;
                        this.fillColorButton.CurrentColor = button.BackgroundColorPressed;
                    } else {
                        // A refused command is disposed, and the preview and picker keep their
                        // previous state.
                        command.Dispose();
                        command = null;
                    }
                } else {
                    // The firm-key path mirrors the button path against the key's pressed color.
                    if (firmkey.BackgroundColorPressed == this.fillColorButton.SelectedColor) {
                        return;
                    }
                    FirmKeyPressedBackgroundColorCommand command = new FirmKeyPressedBackgroundColorCommand(firmkey, this.fillColorButton.SelectedColor);
                    // Passing this as initiator lets the attribute handlers above skip the echo of
                    // this change.
                    if (commandManager.SubmitCommand(this, command)) {
                        activeImageControl.FillColor = this.fillColorButton.SelectedColor;
                        this.fillColorButton.CurrentColor = firmkey.BackgroundColorPressed;
                    } else {
                        command.Dispose();
                        command = null;
                    }
                }
            } else {
                if (this.type == ElementType.ButtonItem) {
                    // Released branch: compares with the model's released color before building a
                    // command.
                    if (button.BackgroundColor == this.fillColorButton.SelectedColor) {
                        return;
                    }
                    ButtonBackgroundColorCommand command = new ButtonBackgroundColorCommand(button, this.fillColorButton.SelectedColor);
                    // On success, the released preview's fill and the picker follow the new color.
                    if (commandManager.SubmitCommand(this, command)) {
                        activeImageControl.FillColor = this.fillColorButton.SelectedColor;
                        this.fillColorButton.CurrentColor = button.BackgroundColor;
                    } else {
                        command.Dispose();
                        command = null;
                    }
                } else {
                    // Firm-key released color: skipped when it already matches the choice.
                    if (firmkey.BackgroundColor == this.fillColorButton.SelectedColor) {
                        return;
                    }
                    FirmKeyBackgroundColorCommand command = new FirmKeyBackgroundColorCommand(firmkey, this.fillColorButton.SelectedColor);
                    // Refusal leaves the preview showing the old fill, since nothing was written
                    // before the submit.
                    if (commandManager.SubmitCommand(this, command)) {
                        activeImageControl.FillColor = this.fillColorButton.SelectedColor;
                        this.fillColorButton.CurrentColor = firmkey.BackgroundColor;
                    } else {
                        command.Dispose();
                        command = null;
                    }
                }
            }
        }

        /// <summary>
        /// Mul backgrounds color changed.
        /// </summary>
        private void MulBackgroundColorChanged() {
            // Blocked while submit is false, like the single-item version.
            if (submit == false) {
                return;
            }
            bool colorSame = true;
            // The picker's selected color is applied to every selected button.
            Color bgcolor = this.fillColorButton.SelectedColor;
            ImagePreviewControl activeImageControl = GetActiveImagePreviewControl();
            if (activeImageControl == pressedImagePreviewControl) {
                // Only button selections are handled. A multi-selection of firm keys is left
                // unchanged.
                if (this.type == ElementType.ButtonItem) {
                    if (this.buttonCollection.Count <= 0) {
                        return;
                    }
                    int i = 0;
                    // Skips only when every button already has the chosen pressed color. For
                    // example, choosing Red for buttons Red and Blue submits a command, and for
                    // Red and Red it does nothing.
                    for (i = 0; i < this.buttonCollection.Count; i++) {
                        if (colorSame && !bgcolor.Equals(this.buttonCollection[i].BackgroundColorPressed)) {
                            colorSame = false;
                        }
                    }
                    if (colorSame) {
                        return;
                    }
                    // The trailing flags are true, false here and false, true in the released
                    // branch below, the same pattern the multi-button image commands use.
                    MultiButtonAttributeCommand command = new MultiButtonAttributeCommand(
                                                                                            this.buttonCollection,
                                                                                            this.buttonCollection[0].Parent as Page,
                                                                                            bgcolor,
                    true, false);

                    // On success, the preview and picker show the color that was applied.
                    if (commandManager.SubmitCommand(this, command)) {
                        activeImageControl.FillColor = bgcolor;
                        fillColorButton.CurrentColor = bgcolor;
                    } else {
                        command.Dispose();
                        command = null;
                    }
                }
            } else {
                // Released branch, again only for button selections.
                if (this.type == ElementType.ButtonItem) {
                    if (this.buttonCollection.Count <= 0) {
                        return;
                    }
                    int i = 0;
                    // A single button with a different released color is enough to submit the
                    // change to all of them.
                    for (i = 0; i < this.buttonCollection.Count; i++) {
                        if (colorSame && !bgcolor.Equals(this.buttonCollection[i].BackgroundColor)) {
                            colorSame = false;
                        }
                    }
                    if (colorSame) {
                        return;
                    }
                    // The same command type, built with the released pattern of flags.
                    MultiButtonAttributeCommand command = new MultiButtonAttributeCommand(
                                                                                            this.buttonCollection,
                                                                                            this.buttonCollection[0].Parent as Page,
                                                                                            bgcolor,
                    false, true);

                    // A refused command is disposed, and the preview keeps its earlier fill.
                    if (commandManager.SubmitCommand(this, command)) {
                        activeImageControl.FillColor = bgcolor;
                        fillColorButton.CurrentColor = bgcolor;
                    } else {
                        command.Dispose();
                        command = null;
                    }
                }
            }

        }

        /// <summary>
        /// Firmkeys the release image changed.
        /// </summary>
        /// <param name="image">The image.</param>
        private void FirmkeyReleaseImageChanged(ImageSource image) {
            // Nothing is submitted when the incoming image equals the key's current one.
            if (firmkey.Image != null && firmkey.Image.ImageData != null) {
                if (firmkey.Image.ImageData.IsSameAs(image)) {
                    return;
                }
            }
            // An image that loaded but is not Valid is refused without a command. The preview is
            // reset to the model's image, or to empty, and repainted.
            if (image != null && !image.Valid) {
                if (firmkey.Image != null) {
                    this.releasedImagePreviewControl.ImageSource = firmkey.Image.ImageData;
                } else {
                    this.releasedImagePreviewControl.ImageSource = null;
                }
                this.releasedImagePreviewControl.Refresh();
                return;
            }

            // A null image submits the key's image command with null, clearing the released image.
            // Otherwise the key's DataManager first wraps the source in a new image element.
            FirmKeyImageCommand command;
            if (image != null) {
                command = new FirmKeyImageCommand(firmkey, firmkey.DataManager.CreateImageElement(image));
            } else {
                command = new FirmKeyImageCommand(firmkey, null);
            }

            // On refusal, the command is disposed and the preview goes back to the model's image,
            // so the view does not show an image the model rejected.
            if (!commandManager.SubmitCommand(this, command)) {
                command.Dispose();
                command = null;

                if (firmkey.Image != null) {
                    this.releasedImagePreviewControl.ImageSource = firmkey.Image.ImageData;
                } else {
                    this.releasedImagePreviewControl.ImageSource = null;
                }
                this.releasedImagePreviewControl.Refresh();
                return;
            }
            
            // On success, remove and save follow whether the checked preview now has an image
            // source.
            if (GetActiveImagePreviewControl().ImageSource != null) {
                this.removeImageButton.Enabled = true;
                this.saveImageButton.Enabled = true;
            } else {
                this.removeImageButton.Enabled = false;
                this.saveImageButton.Enabled = false;
            }
        }

        /// <summary>
        /// Button release image changed.
        /// </summary>
        /// <param name="image">The image.</param>
        private void ButtonReleaseImageChanged(ImageSource image) {
            // Skipped when the button already holds the same released image.
            if (button.Image != null && button.Image.ImageData != null) {
                if (button.Image.ImageData.IsSameAs(image)) {
                    return;
                }
            }
            // An invalid image reverts the preview to the button's image and stops.
            if (image != null && !image.Valid) {
                if (button.Image != null) {
                    this.releasedImagePreviewControl.ImageSource = button.Image.ImageData;
                } else {
                    this.releasedImagePreviewControl.ImageSource = null;
                }
                this.releasedImagePreviewControl.Refresh();
                return;
            }

            // Built with a new image element from the button's DataManager, or with null to remove
            // the image.
            ButtonImageCommand command;
            if (image != null) {
                command = new ButtonImageCommand(button, button.DataManager.CreateImageElement(image));
            } else {
                command = new ButtonImageCommand(button, null);
            }

            // A refusal restores the preview from the model and repaints it.
            if (!commandManager.SubmitCommand(this, command)) {
                command.Dispose();
                command = null;

                if (button.Image != null) {
                    this.releasedImagePreviewControl.ImageSource = button.Image.ImageData;
                } else {
                    this.releasedImagePreviewControl.ImageSource = null;
                }
                this.releasedImagePreviewControl.Refresh();
                return;
            }
            
            // Success path: the tool buttons follow the checked preview.
            if (GetActiveImagePreviewControl().ImageSource != null) {
                this.removeImageButton.Enabled = true;
                this.saveImageButton.Enabled = true;
                        
            } else {
                this.removeImageButton.Enabled = false;
                this.saveImageButton.Enabled = false;
            }
        }

        /// <summary>
        /// Buttons the release image changed.
        /// </summary>
        /// <param name="image">The image.</param>
        private void ButtonsReleaseImageChanged(ImageSource image) {
            // Nothing to do without selected buttons.
            if (buttonCollection.Count <= 0) {
                return;
            }
            // The change is skipped only when every button already holds an image equal to the
            // incoming one. Any button without an image forces a command.
            bool changesame = true;
            foreach (ButtonItem button in buttonCollection) {
                if (button.Image != null && button.Image.ImageData != null) {
                    if (!button.Image.ImageData.IsSameAs(image)) {
                        changesame = false;
                    }
                } else {
                    changesame = false;
                }
            }
            if (changesame) {
                return;
            }
            // An invalid image redisplays the combined state of the selection, so mixed images
            // show as empty again.
            if (image != null && !image.Valid) {
                DisplayButtonReleasedImage(buttonCollection);
                this.releasedImagePreviewControl.Refresh();
                return;
            }

            // The image element is created through the first button's DataManager and goes in the
            // fourth argument slot, with the released pattern of flags.
            MultiButtonAttributeCommand command;
            if (image != null) {
                command = new MultiButtonAttributeCommand(buttonCollection, buttonCollection[0].Parent as Page, null, buttonCollection[0].DataManager.CreateImageElement(image), false, true);
            } else {
                command = new MultiButtonAttributeCommand(buttonCollection, buttonCollection[0].Parent as Page, null, null, false, true);
            }

            // A refused command is disposed and the combined released state is redrawn.
            if (!commandManager.SubmitCommand(this, command)) {
                command.Dispose();
                command = null;
                
                DisplayButtonReleasedImage(buttonCollection);
                this.releasedImagePreviewControl.Refresh();
                return;
            }

            // Remove and save follow the checked preview after a successful change.
            if (GetActiveImagePreviewControl().ImageSource != null) {
                this.removeImageButton.Enabled = true;
                this.saveImageButton.Enabled = true;
            } else {
                this.removeImageButton.Enabled = false;
                this.saveImageButton.Enabled = false;
            }
        }

        /// <summary>
        /// Firmkeys the pressed image changed.
        /// </summary>
        /// <param name="image">The image.</param>
        private void FirmkeyPressedImageChanged(ImageSource image) {
            // Skipped when the key's pressed image already equals the incoming one.
            if (firmkey.PressedImage != null && firmkey.PressedImage.ImageData != null) {
                if (firmkey.PressedImage.ImageData.IsSameAs(image)) {
                    return;
                }
            }
            // Invalid input reverts the pressed preview to the model and repaints it, with no
            // command.
            if (image != null && !image.Valid) {
                if (firmkey.PressedImage != null) {
                    this.pressedImagePreviewControl.ImageSource = firmkey.PressedImage.ImageData;
                } else {
                    this.pressedImagePreviewControl.ImageSource = null;
                }
                this.pressedImagePreviewControl.Refresh();
                return;
            }

            // A null image removes the key's pressed image. Otherwise a new element from the key's
            // DataManager is set.
            FirmKeyPressedImageCommand command;
            if (image != null) {
                command = new FirmKeyPressedImageCommand(firmkey, firmkey.DataManager.CreateImageElement(image));
            } else {
                command = new FirmKeyPressedImageCommand(firmkey, null);
            }

            // Refusal resets the pressed preview to whatever the model still holds.
            if (!commandManager.SubmitCommand(this, command)) {
                command.Dispose();
                command = null;

                if (firmkey.PressedImage != null) {
                    this.pressedImagePreviewControl.ImageSource = firmkey.PressedImage.ImageData;
                } else {
                    this.pressedImagePreviewControl.ImageSource = null;
                }
                this.pressedImagePreviewControl.Refresh();
                return;
            }

            // After success, remove and save follow the checked preview.
            if (GetActiveImagePreviewControl().ImageSource != null) {
                this.removeImageButton.Enabled = true;
                this.saveImageButton.Enabled = true;
                
            } else {
                this.removeImageButton.Enabled = false;
                this.saveImageButton.Enabled = false;
            }
        }

        /// <summary>
        /// Button pressed image changed.
        /// </summary>
        /// <param name="image">The image.</param>
        private void ButtonPressedImageChanged(ImageSource image) {
            // Skipped when the button's pressed image already matches.
            if (button.PressedImage != null && button.PressedImage.ImageData != null) {
                if (button.PressedImage.ImageData.IsSameAs(image)) {
                    return;
                }
            }
            // An invalid image restores the preview from the button and stops.
            if (image != null && !image.Valid) {
                if (button.PressedImage != null) {
                    this.pressedImagePreviewControl.ImageSource = button.PressedImage.ImageData;
                } else {
                    this.pressedImagePreviewControl.ImageSource = null;
                }
                this.pressedImagePreviewControl.Refresh();
                return;
            }

            // Either a new pressed image element from the button's DataManager, or null to clear
            // it.
            ButtonPressedImageCommand command;
            if (image != null) {
                command = new ButtonPressedImageCommand(button, button.DataManager.CreateImageElement(image));
            } else {
                command = new ButtonPressedImageCommand(button, null);
            }

            // A refused command is disposed, and the preview is put back to the model's pressed
            // image.
            if (!commandManager.SubmitCommand(this, command)) {
                command.Dispose();
                command = null;

                if (button.PressedImage != null) {
                    this.pressedImagePreviewControl.ImageSource = button.PressedImage.ImageData;
                } else {
                    this.pressedImagePreviewControl.ImageSource = null;
                }
                this.pressedImagePreviewControl.Refresh();
                return;
            }

            // After success, the tool buttons follow the checked preview.
            if (GetActiveImagePreviewControl().ImageSource != null) {
                this.removeImageButton.Enabled = true;
                this.saveImageButton.Enabled = true;
                
            } else {
                this.removeImageButton.Enabled = false;
                this.saveImageButton.Enabled = false;
            }
        }

        /// <summary>
        /// Buttons the pressed image changed.
        /// </summary>
        /// <param name="image">The image.</param>
        private void ButtonsPressedImageChanged(ImageSource image) {
            // An empty selection does nothing.
            if (buttonCollection.Count <= 0) {
                return;
            }
            // Every button must already hold an equal pressed image for the change to be skipped.
            bool changesame = true;
            foreach (ButtonItem button in buttonCollection) {
                if (button.PressedImage != null && button.PressedImage.ImageData != null) {
                    if (!button.PressedImage.ImageData.IsSameAs(image)) {
                        changesame = false;
                    }
                } else {
                    changesame = false;
                }
            }
            if (changesame) {
                return;
            }
            // Invalid input redraws the combined pressed state and stops.
            if (image != null && !image.Valid) {
                DisplayButtonPressedImage(buttonCollection);
                this.pressedImagePreviewControl.Refresh();
                return;
            }

            // The pressed image element goes in the third argument slot, with flags true, false.
            MultiButtonAttributeCommand command;
            if (image != null) {
                command = new MultiButtonAttributeCommand(buttonCollection, buttonCollection[0].Parent as Page, buttonCollection[0].DataManager.CreateImageElement(image), null, true, false);
            } else {
                command = new MultiButtonAttributeCommand(buttonCollection, buttonCollection[0].Parent as Page, null, null, true, false);
            }

            // On refusal, the combined pressed display is restored from the buttons.
            if (!commandManager.SubmitCommand(this, command)) {
                command.Dispose();
                command = null;
                
                DisplayButtonPressedImage(buttonCollection);
                this.pressedImagePreviewControl.Refresh();
                return;
            }

            // Success leaves the tool buttons matching the checked preview.
            if (GetActiveImagePreviewControl().ImageSource != null) {
                this.removeImageButton.Enabled = true;
                this.saveImageButton.Enabled = true;
                
            } else {
                this.removeImageButton.Enabled = false;
                this.saveImageButton.Enabled = false;
            }
        }

        /// <summary>
        /// Firmkeys the images changed.
        /// </summary>
        /// <param name="galbutton">Gallery button.</param>
        private void FirmkeyImagesChanged(GalleryButton galbutton) {
            // First Check for invalid image
            if ((galbutton.NormalImage != null && !galbutton.NormalImage.Valid) ||
                (galbutton.HoverImage != null && !galbutton.HoverImage.Valid)) {
                // If either gallery image is present but not Valid, the whole drop is ignored and
                // neither image changes.
                return;
            }

            // Skips only when the released image matches the gallery's normal image and the
            // pressed image either matches the hover image or is absent. For example, a matching
            // released image and no pressed image counts as unchanged.
            bool changesame = false;

            if (firmkey.Image != null && firmkey.Image.ImageData != null) {
                if (firmkey.Image.ImageData.IsSameAs(galbutton.NormalImage)) {
                    changesame = true;
                }
            }
            if (firmkey.PressedImage != null && firmkey.PressedImage.ImageData != null) {
                if (changesame && firmkey.PressedImage.ImageData.IsSameAs(galbutton.HoverImage)) {
                    changesame = true;
                } else {
                    changesame = false;
                }
            }
            if (changesame) {
                return;
            }
            // Held false while the previews are written below, so their ImageChanged handlers do
            // not submit single-image commands as well.
            submit = false;
            // Both elements are created before submitting, so released and pressed change together
            // in one command.
            ImageElement normalImageElement = firmkey.DataManager.CreateImageElement(galbutton.NormalImage);
            ImageElement pressedImageElement = firmkey.DataManager.CreateImageElement(galbutton.HoverImage);

            FirmKeyImagesCommand command = new FirmKeyImagesCommand(firmkey, normalImageElement, pressedImageElement);
            // On success, both previews show the gallery images directly, and reset availability
            // is re-evaluated.
            if (commandManager.SubmitCommand(this, command)) {
                this.releasedImagePreviewControl.ImageSource = galbutton.NormalImage;
                this.pressedImagePreviewControl.ImageSource = galbutton.HoverImage;
                resetOriginalSize.Enabled = this.IsResetButtonEnabled();
            } else {
                command.Dispose();
                command = null;
            }
            // Restored on both paths, so later user edits submit again.
            submit = true;
        }

        /// <summary>
        /// Buttons the images changed.
        /// </summary>
        /// <param name="galbutton">Gallery button.</param>
        private void ButtonImagesChanged(GalleryObjectBase galbutton) {

            // First Check for invalid image
            if ((galbutton.NormalImage != null && !galbutton.NormalImage.Valid) ||
                (galbutton.HoverImage != null && !galbutton.HoverImage.Valid)) {
                // Either invalid gallery image cancels the whole drop.
                return;
            }

            // Same unchanged test as the firm-key version: released matches normal, and pressed
            // matches hover or is absent.
            bool changesame = false;
            if (button.Image != null && button.Image.ImageData != null) {
                if (button.Image.ImageData.IsSameAs(galbutton.NormalImage)) {
                    changesame = true;
                }
            }
            if (button.PressedImage != null && button.PressedImage.ImageData != null) {
                if (changesame && button.PressedImage.ImageData.IsSameAs(galbutton.HoverImage)) {
                    changesame = true;
                } else {
                    changesame = false;
                }
            }
            if (changesame) {
                return;
            }
            // Suppresses preview change events while the gallery images are written.
            submit = false;
            ImageElement normalImageElement = button.DataManager.CreateImageElement(galbutton.NormalImage);
            ImageElement pressedImageElement = button.DataManager.CreateImageElement(galbutton.HoverImage);

            // One command sets both images on the button together.
            ButtonImagesCommand command = new ButtonImagesCommand(button, normalImageElement, pressedImageElement);
            // The previews show the gallery images only after the model has accepted them.
            if (commandManager.SubmitCommand(this, command)) {
                this.releasedImagePreviewControl.ImageSource = galbutton.NormalImage;
                this.pressedImagePreviewControl.ImageSource = galbutton.HoverImage;
                resetOriginalSize.Enabled = this.IsResetButtonEnabled();
            } else {
                command.Dispose();
                command = null;
            }
            submit = true;
        }

        /// <summary>
        /// Buttons the images changed.
        /// </summary>
        /// <param name="galbutton">Gallery button.</param>
        private void ButtonsImagesChanged(GalleryObjectBase galbutton) {
            // An empty selection does nothing.
            if (buttonCollection.Count <= 0) {
                return;
            }

            // First Check for invalid image
            if ((galbutton.NormalImage != null && !galbutton.NormalImage.Valid) ||
                (galbutton.HoverImage != null && !galbutton.HoverImage.Valid)) {
                return;
            }

            // Unchanged only when every button has both images and they equal the gallery's normal
            // and hover images. A missing image on any button forces a command.
            bool changesame = true;
            foreach (ButtonItem button in buttonCollection) {
                if (button.Image != null && button.Image.ImageData != null) {
                    if (!button.Image.ImageData.IsSameAs(galbutton.NormalImage)) {
                        changesame = false;
                    }
                } else {
                    changesame = false;
                }
            }
            if (changesame) {
                foreach (ButtonItem button in buttonCollection) {
                    if (button.PressedImage != null && button.PressedImage.ImageData != null) {
                        if (!button.PressedImage.ImageData.IsSameAs(galbutton.HoverImage)) {
                            changesame = false;
                        }
                    } else {
                        changesame = false;
                    }
                }
            }
            if (changesame) {
                return;
            }
            // Suppresses preview events while the gallery images are written.
            submit = false;

            ImageElement normalImageElement = buttonCollection[0].DataManager.CreateImageElement(galbutton.NormalImage);
            ImageElement pressedImageElement = buttonCollection[0].DataManager.CreateImageElement(galbutton.HoverImage);

            // The pressed element comes before the normal element, the same slots the multi-button
            // pressed and released image commands use, with both flags true.
            MultiButtonAttributeCommand command = new MultiButtonAttributeCommand(
                                                                                    buttonCollection,
                                                                                    buttonCollection[0].Parent as Page,
                                                                                    pressedImageElement, normalImageElement,
            true, true);
            // On success, both previews show the gallery images and reset availability is
            // re-evaluated.
            if (commandManager.SubmitCommand(this, command)) {
                this.releasedImagePreviewControl.ImageSource = galbutton.NormalImage;
                this.pressedImagePreviewControl.ImageSource = galbutton.HoverImage;
                resetOriginalSize.Enabled = this.IsResetButtonEnabled();
            } else {
                command.Dispose();
                command = null;
            }
            // Restored after either outcome.
            this.submit = true;
        }

        /// <summary>
        /// Xposition changed.
        /// </summary>
        private void XpositionChanged() {
            // A blank box means mixed values or no selection, so nothing is committed.
            if (submit == false || this.numericX.Text == "") {
                return;
            }
            // With no selection at all there is nothing to move.
            if (button == null && firmkey == null && this.itemCollection.Count < 1) {
                return;
            }
            bool xsame = true;
            // Value is read rather than Text, so a number outside the limits has already been
            // clamped by the box.
            int newxpos = (int)numericX.Value;

            // Single selection: compares with the selected button's or key's X.
            if (multiple == false) {
                switch (this.type) {
                    case ElementType.ButtonItem:
                        if (button.Position.X != newxpos) {
                            xsame = false;
                        }
                        break;

                    case ElementType.FirmKey:
                        if (firmkey.Position.X != newxpos) {
                            xsame = false;
                        }
                        break;
                }

                // An unchanged X submits nothing.
                if (xsame) {
                    return;
                }
                switch (type) {
                    case ElementType.ButtonItem:
                        // Only X changes, and the item keeps its current Y.
                        ItemPositionCommand command = new ItemPositionCommand(button, new Point(newxpos, button.Position.Y));
                        // On refusal, the box text goes back to the model's X.
                        if (!commandManager.SubmitCommand(this, command)) {
                            command.Dispose();
                            command = null;
                            numericX.Text = button.Position.X.ToString();
                        }
                        break;

                    case ElementType.FirmKey:
                        // The firm-key case reuses the variable declared in the button case, which
                        // C# allows because both cases share the switch block's scope.
                        command = new ItemPositionCommand(firmkey, new Point(newxpos, firmkey.Position.Y));
                        if (!commandManager.SubmitCommand(this, command)) {
                            command.Dispose();
                            command = null;
                            numericX.Text = firmkey.Position.X.ToString();
                        }
                        break;
                }
            } else {
                // Find out if the selection contains buttons within the same page that are different in position
                if (this.itemCollection.Count <= 0) {
                    // A multi-selection with no items does nothing.
                    return;
                }

                // Skips only when all items share an X and it already equals the new value. For
                // example, X 10, 10 with new value 10 returns, while X 10, 20 with new value 10
                // moves both to 10.
                int xpos = this.itemCollection[0].Position.X;
                for (int i = 1; i < this.itemCollection.Count; i++) {
                    if (xsame) {
                        if (xpos != itemCollection[i].Position.X) {
                            xsame = false;
                        }
                    }
                }
                if (xsame) {
                    if (xpos != newxpos) {
                        xsame = false;
                    }
                }
                if (xsame) {
                    return;
                }

                // Create and submit command
                Collection<Point> positions = new Collection<Point>();
                // Every item gets the new X and keeps its own Y.
                for (int i = 0; i < this.itemCollection.Count; i++) {
                    Point newpos = new Point(newxpos, this.itemCollection[i].Position.Y);
                    positions.Add(newpos);
                }

                // The first item's parent Page is passed, so the selection is expected to live on
                // one page.
                MultiSelectItemPositionCommand command = new MultiSelectItemPositionCommand(
                                                                                             this.itemCollection,
                                                                                             positions,
                                                                                             this.itemCollection[0].Parent as Page
                                                                                            );
                // On refusal, the command is disposed and the combined positions are redisplayed.
                if (!commandManager.SubmitCommand(this, command)) {
                    command.Dispose();
                    command = null;
                    DisplayItemPosition(itemCollection);
                }
            }
        }

        /// <summary>
        /// Ypositions changed.
        /// </summary>
        private void YPositionChanged() {
            // Blank means mixed or unset, so nothing is committed.
            if (submit == false || this.numericY.Text == "") {
                return;
            }
            // Nothing selected, nothing to do.
            if (button == null && firmkey == null && itemCollection.Count < 1) {
                return;
            }
            bool ysame = true;
            // The clamped Value of the box is used as the new Y.
            int newypos = (int)numericY.Value;


            if (multiple == false) {
                switch (this.type) {
                    case ElementType.ButtonItem:
                        if (button.Position.Y != newypos) {
                            ysame = false;
                        }
                        break;

                    case ElementType.FirmKey:
                        if (firmkey.Position.Y != newypos) {
                            ysame = false;
                        }
                        break;
                }

                // An unchanged Y submits nothing.
                if (ysame) {
                    return;
                }

                switch (type) {
                    case ElementType.ButtonItem:
                        // The item keeps its X and takes the new Y.
                        ItemPositionCommand command = new ItemPositionCommand(button, new Point(button.Position.X, newypos));
                        // Refusal restores the box from the model's Y.
                        if (!commandManager.SubmitCommand(this, command)) {
                            command.Dispose();
                            command = null;
                            numericY.Text = button.Position.Y.ToString();
                        }
                        break;

                    case ElementType.FirmKey:
                        command = new ItemPositionCommand(firmkey, new Point(firmkey.Position.X, newypos));
                        if (!commandManager.SubmitCommand(this, command)) {
                            command.Dispose();
                            command = null;
                            numericY.Text = firmkey.Position.Y.ToString();
                        }
                        break;
                }
            } else {
                // Find out if the selection contains buttons within the same page that are different in position
                if (itemCollection.Count <= 0) {
                    return;
                }

                // Returns only when every item already has this Y.
                int ypos = itemCollection[0].Position.Y;
                for (int i = 1; i < itemCollection.Count; i++) {
                    if (ysame) {
                        if (ypos != itemCollection[i].Position.Y) {
                            ysame = false;
                        }
                    }
                }
                if (ysame) {
                    if (ypos != newypos) {
                        ysame = false;
                    }
                }
                if (ysame) {
                    return;
                }

                // Create and submit command
                Collection<Point> positions = new Collection<Point>();
                // Each item keeps its own X.
                for (int i = 0; i < itemCollection.Count; i++) {
                    Point newpos = new Point(itemCollection[i].Position.X, newypos);
                    positions.Add(newpos);
                }

                MultiSelectItemPositionCommand command = new MultiSelectItemPositionCommand(
                                                                                             itemCollection,
                                                                                             positions,
                                                                                             itemCollection[0].Parent as Page
                                                                                            );
                // A refused move is disposed, and the Y box is redisplayed from the items.
                if (!commandManager.SubmitCommand(this, command)) {
                    command.Dispose();
                    command = null;
                    DisplayItemPosition(itemCollection);
                }
            }
        }

        /// <summary>
        /// Submits the item dimension command.
        /// </summary>
        /// <param name="item">The item.</param>
        private void SubmitItemDimensionCommand(Item item) {
            // Only one side is taken from the boxes. If the W box differs from the model width,
            // the new size is (W box, model height). Otherwise it is (model width, H box). For
            // example, a model of 80x40 with boxes W 80 and H 50 gives 80x50, and boxes W 100 and
            // H 50 give 100x40.
            Size dim = new Size();

            if (this.numericW.Value != item.Dimension.Width) {
                dim.Width = (int)this.numericW.Value;
                dim.Height = item.Dimension.Height;
            } else {
                dim.Height = (int)this.numericH.Value;
                dim.Width = item.Dimension.Width;
            }
            ItemDimensionCommand command = new ItemDimensionCommand(item, dim);
            // On refusal, both boxes are reset to the model's size.
            if (!commandManager.SubmitCommand(this, command)) {
                command.Dispose();
                command = null;
                this.numericW.Text = item.Dimension.Width.ToString();
                this.numericH.Text = item.Dimension.Height.ToString();
            }
        }

        /// <summary>
        /// WDimensions changed.
        /// </summary>
        private void WDimensionChanged() {
            // A blank width box, or writes made by the page itself, commit nothing.
            if (submit == false || this.numericW.Text == "") {
                return;
            }
            // With no selection there is nothing to resize.
            if (button == null && firmkey == null && this.itemCollection.Count < 1) {
                return;
            }
            bool wsame = true;
            // Value is used, so the width already lies within the box's own limits.
            int newwidth = (int)numericW.Value;
            int i, width;

            if (multiple == false) {
                switch (this.type) {
                    case ElementType.ButtonItem:
                        if (button.Dimension.Width != newwidth) {
                            wsame = false;
                        }
                        break;

                    case ElementType.FirmKey:
                        if (firmkey.Dimension.Width != newwidth) {
                            wsame = false;
                        }
                        break;
                }

                // An unchanged width returns before the X limits are touched.
                if (wsame) {
                    return;
                }

                // The X box's lower limit follows the new width before the command. For example,
                // width 120 gives Minimum -119.
                numericX.Minimum = 1 - this.numericW.Value;
                numericX.Maximum = PropertiesPaneController.AllowedPosition.X;

                // SubmitItemDimensionCommand works out which side changed by comparing both boxes
                // with the model.
                switch (type) {
                    case ElementType.ButtonItem:
                        this.SubmitItemDimensionCommand(button);
                        break;

                    case ElementType.FirmKey:
                        this.SubmitItemDimensionCommand(firmkey);
                        break;
                }
            } else {
                // Find out if the selection contains buttons within the same page that are different in position
                if (this.itemCollection.Count <= 0) {
                    // A multi-selection with no items does nothing.
                    return;
                }

                // Returns only when all widths are equal and already match the new width.
                width = this.itemCollection[0].Dimension.Width;
                for (i = 1; i < this.itemCollection.Count; i++) {
                    if (wsame) {
                        if (width != this.itemCollection[i].Dimension.Width) {
                            wsame = false;
                        }
                    }
                }
                if (wsame) {
                    if (width != newwidth) {
                        wsame = false;
                    }
                }
                if (wsame) {
                    return;
                }

                // The X lower limit is set from the new width, which every item receives.
                numericX.Minimum = 1 - this.numericW.Value;
                numericX.Maximum = PropertiesPaneController.AllowedPosition.X;

                // Create and submit command
                Collection<Size> dimensions = new Collection<Size>();
                // Each item gets the new width and keeps its own height.
                for (i = 0; i < itemCollection.Count; i++) {
                    Size newdim = new Size(newwidth, this.itemCollection[i].Dimension.Height);
                    dimensions.Add(newdim);
                }

                MultiSelectItemDimensionCommand command = new MultiSelectItemDimensionCommand(
                                                                                           this.itemCollection,
                                                                                           dimensions,
                                                                                           this.itemCollection[0].Parent as Page
                                                                                          );
                // On refusal the command is disposed and the page redisplays the selection's
                // positions.
                if (!commandManager.SubmitCommand(this, command)) {
                    command.Dispose();
                    command = null;
                    this.DisplayItemPosition(this.itemCollection);
                }

            }
        }

        /// <summary>
        /// Temporarily changes the item's width.
        /// Moves the main form splitter, the item stays the same.
        /// </summary>
        private void TemporarilyChangeWidth() {
            // Blank boxes are not previewed.
            if (this.numericW.Text == "") {
                return;
            }
            // No selection, no preview.
            if (button == null && firmkey == null && this.itemCollection.Count < 1) {
                return;
            }

            // Only the view manager receives the value. No command is built and the model is not
            // changed here.
            MainForm.ViewManager.TemporarilyChangeWidth((int)this.numericW.Value);
        }
        
        /// <summary>
        /// Temporarily changes the item's height.
        /// Moves the main form splitter, the item stays the same.
        /// </summary>
        private void TemporarilyChangeHeight() {
            // A blank height box is not previewed.
            if (this.numericH.Text == "") {
                return;
            }
            if (button == null && firmkey == null && this.itemCollection.Count < 1) {
                return;
            }

            // Passes the clamped box value on for display only.
            MainForm.ViewManager.TemporarilyChangeHeight((int)this.numericH.Value);
        }
        
        /// <summary>
        /// Temporarily changes the item's XPosition.
        /// Moves the main form splitter, the item stays the same.
        /// </summary>
        private void TemporarilyChangeXPosition() {
            // A blank X box is not previewed.
            if (this.numericX.Text == "") {
                return;
            }
            if (button == null && firmkey == null && this.itemCollection.Count < 1) {
                return;
            }

            // Sends the X value to the view manager without touching the model.
            MainForm.ViewManager.TemporarilyChangeXPosition((int)this.numericX.Value);
        }
        
        /// <summary>
        /// Temporarily changes the item's YPosition.
        /// Moves the main form splitter, the item stays the same.
        /// </summary>
        private void TemporarilyChangeYPosition() {
            // A blank Y box is not previewed.
            if (this.numericY.Text == "") {
                return;
            }
            if (button == null && firmkey == null && this.itemCollection.Count < 1) {
                return;
            }

            // Sends the Y value to the view manager only.
            MainForm.ViewManager.TemporarilyChangeYPosition((int)this.numericY.Value);
        }
        
        /// <summary>
        /// H dimension changed.
        /// </summary>
        private void HDimensionChanged() {
            // A blank height box, or page-driven writes, commit nothing.
            if (submit == false || this.numericH.Text == "") {
                return;
            }
            // Nothing selected, nothing to resize.
            if (button == null && firmkey == null && this.itemCollection.Count < 1) {
                return;
            }
            bool hsame = true;
            int newheight = (int)numericH.Value;
            int i, height;

            if (multiple == false) {
                switch (this.type) {
                    case ElementType.ButtonItem:
                        if (button.Dimension.Height != newheight) {
                            hsame = false;
                        }
                        break;

                    case ElementType.FirmKey:
                        if (firmkey.Dimension.Height != newheight) {
                            hsame = false;
                        }
                        break;
                }

                // An unchanged height returns before the Y limits are changed.
                if (hsame) {
                    return;
                }

                // The Y lower limit follows the new height. For example, height 40 gives Minimum
                // -39.
                numericY.Minimum = 1 - this.numericH.Value;
                numericY.Maximum = PropertiesPaneController.AllowedPosition.Y;

                // The shared helper picks the side that differs from the model.
                switch (type) {
                    case ElementType.ButtonItem:
                        this.SubmitItemDimensionCommand(button);
                        break;

                    case ElementType.FirmKey:
                        this.SubmitItemDimensionCommand(firmkey);
                        break;
                }
            } else {
                // Find out if the selection contains buttons within the same page that are different in position
                if (this.itemCollection.Count <= 0) {
                    return;
                }

                // Returns only when all heights match each other and the new value.
                height = this.itemCollection[0].Dimension.Height;
                for (i = 1; i < this.itemCollection.Count; i++) {
                    if (hsame) {
                        if (height != this.itemCollection[i].Dimension.Height) {
                            hsame = false;
                        }
                    }
                }
                if (hsame) {
                    if (height != newheight) {
                        hsame = false;
                    }
                }
                if (hsame) {
                    return;
                }

                // The Y limit is derived from the new height that all items will share.
                numericY.Minimum = 1 - this.numericH.Value;
                numericY.Maximum = PropertiesPaneController.AllowedPosition.Y;

                // Create and submit command
                Collection<Size> dimensions = new Collection<Size>();
                // Each item keeps its own width and takes the new height.
                for (i = 0; i < itemCollection.Count; i++) {
                    Size newdim = new Size(itemCollection[i].Dimension.Width, newheight);
                    dimensions.Add(newdim);
                }

                MultiSelectItemDimensionCommand command = new MultiSelectItemDimensionCommand(
                                                                                           itemCollection,
                                                                                           dimensions,
                                                                                           this.itemCollection[0].Parent as Page
                                                                                          );
                // A refused command is disposed and the positions are redisplayed.
                if (!commandManager.SubmitCommand(this, command)) {
                    command.Dispose();
                    command = null;
                    this.DisplayItemPosition(itemCollection);
                }

            }
        }

        /// <summary>
        /// Sets the numeric control limits.
        /// </summary>
        /// <param name="item">The item.</param>
        private void SetNumericControlLimits(Item item) {
            // Position may go as far negative as one less than the item's size. For example, width
            // 60 allows X down to -59. The upper limits come from
            // PropertiesPaneController.AllowedPosition.
            this.numericX.Minimum = 1 - item.Dimension.Width;
            this.numericX.Maximum = PropertiesPaneController.AllowedPosition.X;
            this.numericY.Minimum = 1 - item.Dimension.Height;
            this.numericY.Maximum = PropertiesPaneController.AllowedPosition.Y;
        }

        /// <summary>
        /// Sets the numeric control limits.
        /// </summary>
        /// <param name="itemcollection">The itemcollection.</param>
        private void SetNumericControlLimits(Collection<Item> itemcollection) {
            // Reads element 0, so callers check that the collection is not empty first.
            int width = itemcollection[0].Dimension.Width;
            int height = itemcollection[0].Dimension.Height;

            // Keeps the smallest width and height. For example, widths 60 and 30 give X Minimum
            // -29, a limit every item in the set can meet.
            for (int i = 1; i < itemcollection.Count; i++) {
                if (width > itemcollection[i].Dimension.Width) {
                    width = itemcollection[i].Dimension.Width;
                }
                if (height > itemcollection[i].Dimension.Height) {
                    height = itemcollection[i].Dimension.Height;
                }
            }
            this.numericX.Minimum = 1 - width;
            this.numericX.Maximum = PropertiesPaneController.AllowedPosition.X;
            this.numericY.Minimum = 1 - height;
            this.numericY.Maximum = PropertiesPaneController.AllowedPosition.Y;
        }
        #endregion

        #region event Handlers
        /// <summary>
        /// Handles the ImageChanged event of the releasedImagePreviewControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Zentevik.Pronto.Controls.ImagePreviewControlEventArgs"/> instance containing the event data.</param>
        private void ReleasedImagePreviewControl_ImageChanged(object sender, ImagePreviewControlEventArgs e) {
            // Changes caused by the page's own writes arrive with submit false and are ignored.
            if (submit == false) {
                return;
            }
            // Any type other than ButtonItem takes the firm-key path, whether or not several items
            // are selected.
            if (this.type == ElementType.ButtonItem) {
                if (multiple == false) {
                    ButtonReleaseImageChanged(e.Image);
                } else {
                    ButtonsReleaseImageChanged(e.Image);
                }
            } else {
                FirmkeyReleaseImageChanged(e.Image);
            }
            // Reset availability is re-evaluated after every accepted or refused image change.
            resetOriginalSize.Enabled = this.IsResetButtonEnabled();
        }

        /// <summary>
        /// Handles the ImageChanged event of the pressedImagePreviewControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Zentevik.Pronto.Controls.ImagePreviewControlEventArgs"/> instance containing the event data.</param>
        private void PressedImagePreviewControl_ImageChanged(object sender, ImagePreviewControlEventArgs e) {
            // Page-driven writes to the pressed preview are ignored.
            if (submit == false) {
                return;
            }
            // Buttons are split into single and multi. Firm keys always use the single-key method.
            if (this.type == ElementType.ButtonItem) {
                if (multiple == false) {
                    ButtonPressedImageChanged(e.Image);
                } else {
                    ButtonsPressedImageChanged(e.Image);
                }
            } else {
                FirmkeyPressedImageChanged(e.Image);
            }
            // Reset follows whether either preview still holds an image.
            resetOriginalSize.Enabled = this.IsResetButtonEnabled();
        }

        /// <summary>
        /// Handles the Click event of the AddImageButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
        private void AddImageButton_Click(object sender, EventArgs e) {
            // The file goes into whichever preview is checked. With neither checked, nothing
            // happens.
            ImagePreviewControl activeImageControl = GetActiveImagePreviewControl();
            if (activeImageControl != null) {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                string path = null;
                // The dialog starts from the path stored under this configuration key.
                AppConfiguration.GetValue("AddImageFolder Path", out path);
                openFileDialog.InitialDirectory = path;
                openFileDialog.Filter = "Image Files(*.PNG;*.BMP;*.JPG)|*.PNG;*.BMP;*.JPG";
                if (openFileDialog.ShowDialog() == DialogResult.OK) {
                    ImageSource source = new ImageSource();
                    // Loads the chosen file into a fresh ImageSource. Only the preview is set
                    // here, and no command is built in this method.
                    source.FromFile(openFileDialog.FileName);
                    activeImageControl.ImageSource = source;
                    // Stores the chosen file's full name under the same key for the next dialog.
                    AppConfiguration.SetValue("AddImageFolder Path", openFileDialog.FileName);
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the SaveImageButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
        private void SaveImageButton_Click(object sender, EventArgs e) {
            // Saving needs a checked preview that holds an image.
            ImagePreviewControl activeImageControl = GetActiveImagePreviewControl();
            if (activeImageControl != null && activeImageControl.ImageSource != null) {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = "Image Files(*.PNG;*.BMP;*.JPG)|*.PNG;*.BMP;*.JPG";
                // The default extension comes from the image's own file extension.
                saveFileDialog.DefaultExt = activeImageControl.ImageSource.FileExtension;
                if (saveFileDialog.ShowDialog() == DialogResult.OK) {
                    activeImageControl.ImageSource.Save(saveFileDialog.FileName);
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the RemoveImageButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
        private void RemoveImageButton_Click(object sender, EventArgs e) {
            // Clears only the checked preview's image.
            ImagePreviewControl activeImageControl = GetActiveImagePreviewControl();
            if (activeImageControl != null) {
                activeImageControl.ImageSource = null;
                // Remove and save are disabled at once, since the checked preview is now empty.
                this.removeImageButton.Enabled = false;
                this.saveImageButton.Enabled = false;
                resetOriginalSize.Enabled = this.IsResetButtonEnabled();
            }
        }

        /// <summary>
        /// Handles the CheckedChanged event of the releasedImagePreviewControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
        private void ReleasedImagePreviewControl_CheckedChanged(object sender, EventArgs e) {
            // Acts only when this preview becomes checked, and ignores it being unchecked.
            if ((sender as ImagePreviewControl).Checked) {
                if (multiple) {
                    if (releasedBackgroundColorSame) {
                        // With a shared released color, the picker shows the preview's fill.
                        // Otherwise it shows Color.Empty.
                        this.fillColorButton.CurrentColor = releasedImagePreviewControl.FillColor;
                    } else {
                        this.fillColorButton.CurrentColor = Color.Empty;
                    }
                } else {
                    this.fillColorButton.CurrentColor = releasedImagePreviewControl.FillColor;
                }

                // Remove and save follow whether this preview shows an image.
                if ((sender as ImagePreviewControl).ImageSource != null) {
                    this.removeImageButton.Enabled = true;
                    this.saveImageButton.Enabled = true;
                } else {
                    this.removeImageButton.Enabled = false;
                    this.saveImageButton.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Handles the CheckedChanged event of the pressedImagePreviewControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
        private void PressedImagePreviewControl_CheckedChanged(object sender, EventArgs e) {
            // Acts only when the pressed preview becomes the checked one.
            if ((sender as ImagePreviewControl).Checked) {
                if (multiple) {
                    if (pressedBackgroundColorSame) {
                        // The picker takes the pressed preview's fill, or Color.Empty when the
                        // multi-selection's pressed colors are marked as differing.
                        this.fillColorButton.CurrentColor = pressedImagePreviewControl.FillColor;
                    } else {
                        this.fillColorButton.CurrentColor = Color.Empty;
                    }
                } else {
                    this.fillColorButton.CurrentColor = pressedImagePreviewControl.FillColor;
                }

                // The tool buttons follow the pressed preview's image.
                if ((sender as ImagePreviewControl).ImageSource != null) {
                    removeImageButton.Enabled = true;
                    this.saveImageButton.Enabled = true;
                } else {
                    this.removeImageButton.Enabled = false;
                    this.saveImageButton.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Handles the DragOver event of the pressedImagePreviewControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.Windows.Forms.DragEventArgs"/> instance containing the event data.</param>
        private void PressedImagePreviewControl_DragOver(object sender, DragEventArgs e) {
            // Refuses by default and accepts only the cases below.
            e.Effect = DragDropEffects.None;
            // For a file drop, only the first file's extension decides. For example, a.png gives
            // png. A name with no dot makes LastIndexOf return -1, so the whole name is tested.
            if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
                StringCollection droppedFiles = (e.Data as DataObject).GetFileDropList();
                int lastindex = droppedFiles[0].LastIndexOf('.');
                string ext = droppedFiles[0].Substring(lastindex + 1);
                if (ImageSource.IsFormatSupported(ext)) {
                    e.Effect = e.AllowedEffect;
                } else {
                    e.Effect = DragDropEffects.None;
                }
            } else {
                // Any other data must carry a DragObject, or the drop stays refused.
                DragObject dragObject = e.Data.GetData(typeof(DragObject)) as DragObject;
                if (dragObject == null) {
                    return;
                }
                // The drag object's key state is updated before its operation is read.
                dragObject.SetKeyState();
                
                switch (dragObject.DragOperation) {
                    // Gallery buttons and panels are accepted for buttons and firm keys alike.
                    case DragOperation.GalleryButtonInsert:
                    case DragOperation.GalleryButtonImageReplace:
                    case DragOperation.GalleryPanelInsert:
                    case DragOperation.GalleryPanelImageReplace:
                        dragObject.DragCursor = MainForm.ImagesCursor;
                        e.Effect = e.AllowedEffect;
                        break;

                    // Channel icons are accepted only when a button is shown.
                    case DragOperation.GalleryChannelIconInsert:
                    case DragOperation.GalleryChannelIconImageReplace:
                        if (this.type == ElementType.ButtonItem) {
                            dragObject.DragCursor = MainForm.ImagesCursor;
                            e.Effect = e.AllowedEffect;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Handles the DragEnter event of the pressedImagePreviewControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.Windows.Forms.DragEventArgs"/> instance containing the event data.</param>
        private void PressedImagePreviewControl_DragEnter(object sender, DragEventArgs e) {
            // Entering always refuses, and DragOver then decides as the cursor moves.
            e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// Handles the DragDrop event of the pressedImagePreviewControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.Windows.Forms.DragEventArgs"/> instance containing the event data.</param>
        private void PressedImagePreviewControl_DragDrop(object sender, DragEventArgs e) {
            // Data without a DragObject, such as a file list, ends the drop here.
            DragObject dragObject = e.Data.GetData(typeof(DragObject)) as DragObject;
            if (dragObject == null) {
                return;
            }
            dragObject.SetKeyState();
            
            switch (dragObject.DragOperation) {
                case DragOperation.GalleryButtonInsert:
                case DragOperation.GalleryButtonImageReplace:
                case DragOperation.GalleryChannelIconInsert:
                case DragOperation.GalleryChannelIconImageReplace:
                    // A gallery button or icon dropped on either preview sets both released and
                    // pressed images through one combined command.
                    GalleryObjectBase galleryButton = dragObject.DragElement as GalleryObjectBase;
                    if (galleryButton != null) {
                        if (multiple) {
                            ButtonsImagesChanged(galleryButton);
                        } else {
                            if (this.type == ElementType.ButtonItem) {
                                ButtonImagesChanged(galleryButton);
                            } else {
                                // The firm-key path takes the element cast to GalleryButton.
                                FirmkeyImagesChanged(galleryButton as GalleryButton);
                            }
                        }
                    }
                    break;

                case DragOperation.GalleryPanelInsert:
                case DragOperation.GalleryPanelImageReplace:
                    // A gallery panel fills only this preview with the panel's normal image.
                    // ImageChanged then handles it like any other preview image change.
                    pressedImagePreviewControl.ImageSource = (dragObject.DragElement as GalleryPanel).NormalImage;
                    break;
            }

            // Remove and save follow the checked preview, which may not be the one dropped on.
            if (GetActiveImagePreviewControl().Image != null) {
                this.removeImageButton.Enabled = true;
                this.saveImageButton.Enabled = true;
                
            } else {
                this.removeImageButton.Enabled = false;
                this.saveImageButton.Enabled = false;
            }
        }

        /// <summary>
        /// Handles the DragOver event of the releasedImagePreviewControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.Windows.Forms.DragEventArgs"/> instance containing the event data.</param>
        private void ReleasedImagePreviewControl_DragOver(object sender, DragEventArgs e) {
            // Refuses unless a supported file or a suitable gallery object is dragged.
            e.Effect = DragDropEffects.None;
            if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
                // Only the first dropped file's extension is checked against the supported
                // formats.
                StringCollection droppedFiles = (e.Data as DataObject).GetFileDropList();
                int lastindex = droppedFiles[0].LastIndexOf('.');
                string ext = droppedFiles[0].Substring(lastindex + 1);
                if (ImageSource.IsFormatSupported(ext)) {
                    e.Effect = e.AllowedEffect;
                } else {
                    e.Effect = DragDropEffects.None;
                }
            } else {
                // Non-file data must carry a DragObject to be considered.
                DragObject dragObject = e.Data.GetData(typeof(DragObject)) as DragObject;
                if (dragObject == null) {
                    return;
                }
                dragObject.SetKeyState();

                // Same accepted operations as on the pressed preview. Channel icons need a button
                // selection.
                switch (dragObject.DragOperation) {
                    case DragOperation.GalleryButtonInsert:
                    case DragOperation.GalleryButtonImageReplace:
                    case DragOperation.GalleryPanelInsert:
                    case DragOperation.GalleryPanelImageReplace:
                        dragObject.DragCursor = MainForm.ImagesCursor;
                        e.Effect = e.AllowedEffect;
                        break;

                    case DragOperation.GalleryChannelIconInsert:
                    case DragOperation.GalleryChannelIconImageReplace:
                        if (this.type == ElementType.ButtonItem) {
                            dragObject.DragCursor = MainForm.ImagesCursor;
                            e.Effect = e.AllowedEffect;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Handles the DragEnter event of the releasedImagePreviewControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.Windows.Forms.DragEventArgs"/> instance containing the event data.</param>
        private void ReleasedImagePreviewControl_DragEnter(object sender, DragEventArgs e) {
            // Always refuses on entering, and DragOver decides afterwards.
            e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// Handles the DragDrop event of the releasedImagePreviewControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.Windows.Forms.DragEventArgs"/> instance containing the event data.</param>
        private void ReleasedImagePreviewControl_DragDrop(object sender, DragEventArgs e) {
            // Drops without a DragObject are ignored.
            DragObject dragObject = e.Data.GetData(typeof(DragObject)) as DragObject;
            if (dragObject == null) {
                return;
            }
            dragObject.SetKeyState();
            
            switch (dragObject.DragOperation) {
                case DragOperation.GalleryButtonInsert:
                case DragOperation.GalleryButtonImageReplace:
                case DragOperation.GalleryChannelIconInsert:
                case DragOperation.GalleryChannelIconImageReplace:
                    // A gallery button or icon replaces both images at once, whichever preview it
                    // lands on.
                    GalleryObjectBase galleryButton = dragObject.DragElement as GalleryObjectBase;
                    if (galleryButton != null) {
                        if (multiple) {
                            ButtonsImagesChanged(galleryButton);
                        } else {
                            if (this.type == ElementType.ButtonItem) {
                                ButtonImagesChanged(galleryButton);
                            } else {
                                FirmkeyImagesChanged(galleryButton as GalleryButton);
                            }
                        }
                    }
                    break;

                case DragOperation.GalleryPanelInsert:
                case DragOperation.GalleryPanelImageReplace:
                    // A gallery panel sets only the released preview.
                    releasedImagePreviewControl.ImageSource = (dragObject.DragElement as GalleryPanel).NormalImage;
                    break;
            }

            // Tool buttons follow the checked preview after the drop.
            if (GetActiveImagePreviewControl().Image != null) {
                this.removeImageButton.Enabled = true;
                this.saveImageButton.Enabled = true;
                
            } else {
                this.removeImageButton.Enabled = false;
                this.saveImageButton.Enabled = false;
            }
        }

        /// <summary>
        /// Handles the DropDownItemClicked event of the fillColorButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.Windows.Forms.ToolStripItemClickedEventArgs"/> instance containing the event data.</param>
        private void fillColorButton_DropDownItemClicked(object sender, System.Windows.Forms.ToolStripItemClickedEventArgs e) {
            
            // Multi-selections apply the color to every selected button. A single selection uses
            // the button or key path.
            if (multiple) {
                MulBackgroundColorChanged();
            } else {
                BackgroundColorChanged();
            }
        }

        /// <summary>
        /// Handles the ButtonClick event of the fillColorButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
        private void FillColorButton_ButtonClick(object sender, EventArgs e) {
            // The main click applies the picker's selected color the same way as a drop-down
            // choice.
            if (multiple) {
                MulBackgroundColorChanged();
            } else {
                BackgroundColorChanged();
            }
        }

        /// <summary>
        /// Handles the Leave event of the numericX control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
        private void NumericX_Leave(object sender, System.EventArgs e) {
            // Leaving the box commits its current value.
            XpositionChanged();
        }

        /// <summary>
        /// Handles the KeyDown event of the numericX control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.Windows.Forms.KeyEventArgs"/> instance containing the event data.</param>
        private void NumericX_KeyDown(object sender, KeyEventArgs e) {
            // An Up or Down arrow press starts a step, and the matching KeyUp commits it. Enter
            // commits immediately.
            if (e.KeyData == Keys.Up || e.KeyData == Keys.Down) {
                tempOperationInitiated = true;
                return;
            }
            if (e.KeyData == Keys.Enter) {
                XpositionChanged();
            }
        }

        /// <summary>
        /// Handles the KeyUp event of the NumericX control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.Windows.Forms.KeyEventArgs"/> instance containing the event data.</param>
        private void NumericX_KeyUp(object sender, KeyEventArgs e) {
            // Commits once when the arrow key that started the step is released, then clears the
            // flag.
            if (e.KeyData == Keys.Up || e.KeyData == Keys.Down) {
                if (tempOperationInitiated) {
                    XpositionChanged();
                    tempOperationInitiated = false;
                }
            }
        }

        /// <summary>
        /// Handles the MouseDown event of the NumericX control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
        private void NumericX_MouseDown(object sender, MouseEventArgs e) {
            // Any mouse press on the box, on the spin buttons or the text, marks a step as
            // started.
            tempOperationInitiated = true;
        }

        /// <summary>
        /// Handles the MouseUp event of the NumericX control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
        private void NumericX_MouseUp(object sender, MouseEventArgs e) {
            // Commits once on mouse release and clears the step flag.
            if (tempOperationInitiated) {
                XpositionChanged();
                tempOperationInitiated = false;
            }
        }

        /// <summary>
        /// The value of numericX control changed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
        private void numericX_ValueChanged(object sender, EventArgs e) {
        }

        /// <summary>
        /// Handles the Leave event of the NumericY control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
        private void NumericY_Leave(object sender, EventArgs e) {
            // Leaving the Y box commits its value.
            YPositionChanged();
        }

        /// <summary>
        /// Handles the KeyDown event of the NumericY control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.Windows.Forms.KeyEventArgs"/> instance containing the event data.</param>
        private void NumericY_KeyDown(object sender, KeyEventArgs e) {
            // An arrow press starts a step. Enter commits Y at once.
            if (e.KeyData == Keys.Up || e.KeyData == Keys.Down) {
                tempOperationInitiated = true;
                return;
            }
            if (e.KeyData == Keys.Enter) {
                YPositionChanged();
            }
        }

        /// <summary>
        /// Handles the KeyUp event of the NumericY control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.Windows.Forms.KeyEventArgs"/> instance containing the event data.</param>
        private void NumericY_KeyUp(object sender, KeyEventArgs e) {
            // Commits Y once when the arrow key that started the step is released.
            if (e.KeyData == Keys.Up || e.KeyData == Keys.Down) {
                if (tempOperationInitiated) {
                    YPositionChanged();
                    tempOperationInitiated = false;
                }
            }
        }

        /// <summary>
        /// Handles the MouseDown event of the NumericY control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
        private void NumericY_MouseDown(object sender, MouseEventArgs e) {
            // Marks a Y step as started.
            tempOperationInitiated = true;
        }

        /// <summary>
        /// Handles the MouseUp event of the NumericY control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
        private void NumericY_MouseUp(object sender, MouseEventArgs e) {
            // Commits Y on mouse release and clears the flag.
            if (tempOperationInitiated) {
                YPositionChanged();
                tempOperationInitiated = false;
            }
        }

        /// <summary>
        /// The value of numericY control changed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
        private void numericY_ValueChanged(object sender, EventArgs e) {
        }

        /// <summary>
        /// Handles the Leave event of the NumericW control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
        private void NumericW_Leave(object sender, EventArgs e) {
            // Leaving the width box commits it.
            WDimensionChanged();
        }

        /// <summary>
        /// Handles the KeyDown event of the NumericW control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.Windows.Forms.KeyEventArgs"/> instance containing the event data.</param>
        private void NumericW_KeyDown(object sender, KeyEventArgs e) {
            // An arrow press starts a width step and enables the live preview in
            // numericW_ValueChanged. Enter commits at once.
            if (e.KeyData == Keys.Up || e.KeyData == Keys.Down) {
                tempOperationInitiated = true;
                return;
            }
            if (e.KeyData == Keys.Enter) {
                this.WDimensionChanged();
            }
        }

        /// <summary>
        /// Handles the KeyUp event of the NumericW control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.Windows.Forms.KeyEventArgs"/> instance containing the event data.</param>
        private void NumericW_KeyUp(object sender, KeyEventArgs e) {
            // Commits the width once on arrow release, which also ends the live preview.
            if (e.KeyData == Keys.Up || e.KeyData == Keys.Down) {
                if (tempOperationInitiated) {
                    WDimensionChanged();
                    tempOperationInitiated = false;
                }
            }
        }

        /// <summary>
        /// Handles the MouseDown event of the NumericW control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
        private void NumericW_MouseDown(object sender, MouseEventArgs e) {
            // A mouse press starts a width step, so spin clicks are previewed before commit.
            tempOperationInitiated = true;
        }

        /// <summary>
        /// Handles the MouseUp event of the NumericW control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
        private void NumericW_MouseUp(object sender, MouseEventArgs e) {
            // Commits on mouse release and stops the preview.
            if (tempOperationInitiated) {
                WDimensionChanged();
                tempOperationInitiated = false;
            }
        }

        /// <summary>
        /// The value of numericW control changed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
        private void numericW_ValueChanged(object sender, EventArgs e) {
            // During a step, each new value is previewed without touching the model.
            if (tempOperationInitiated) {
                TemporarilyChangeWidth();
            }
        }

        /// <summary>
        /// Handles the Leave event of the NumericH control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
        private void NumericH_Leave(object sender, EventArgs e) {
            // Leaving the height box commits it.
            HDimensionChanged();
        }

        /// <summary>
        /// Handles the KeyDown event of the NumericH control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.Windows.Forms.KeyEventArgs"/> instance containing the event data.</param>
        private void NumericH_KeyDown(object sender, KeyEventArgs e) {
            // An arrow press starts a height step. Enter commits at once.
            if (e.KeyData == Keys.Up || e.KeyData == Keys.Down) {
                tempOperationInitiated = true;
                return;
            }
            if (e.KeyData == Keys.Enter) {
                HDimensionChanged();
            }
        }

        /// <summary>
        /// Handles the KeyUp event of the NumericH control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.Windows.Forms.KeyEventArgs"/> instance containing the event data.</param>
        private void NumericH_KeyUp(object sender, KeyEventArgs e) {
            // Commits the height once on arrow release and ends the preview.
            if (e.KeyData == Keys.Up || e.KeyData == Keys.Down) {
                if (tempOperationInitiated) {
                    HDimensionChanged();
                    tempOperationInitiated = false;
                }
            }
        }

        /// <summary>
        /// Handles the MouseDown event of the NumericH control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
        private void NumericH_MouseDown(object sender, MouseEventArgs e) {
            // A mouse press starts a height step.
            tempOperationInitiated = true;
        }

        /// <summary>
        /// Handles the MouseUp event of the NumericH control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
        private void NumericH_MouseUp(object sender, MouseEventArgs e) {
            // Commits on mouse release and clears the step flag.
            if (tempOperationInitiated) {
                HDimensionChanged();
                tempOperationInitiated = false;
            }
        }

        /// <summary>
        /// The value of numericH control changed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
        private void numericH_ValueChanged(object sender, EventArgs e) {
            // During a step, height values are previewed only.
            if (tempOperationInitiated) {
                TemporarilyChangeHeight();
            }
        }

        /// <summary>
        /// Handles the Click event of the resetOriginalSize control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
        private void resetOriginalSize_Click(object sender, EventArgs e) {
            // Only single selections are handled. The button is hidden for multi-selections
            // anyway.
            if (!multiple) {
                switch (this.type) {
                    case ElementType.ButtonItem:
                        if (button == null) {
                            return;
                        }
                        // The released image is preferred, and the pressed image is used only when
                        // there is no released image.
                        if (button.Image != null) {
                            // A button already sized like its image gets no command.
                            if (button.Dimension.Width == button.Image.ImageData.Width &&
                                button.Dimension.Height == button.Image.ImageData.Height) {
                                return;
                            }
                            // When the image's width or height added to the current position would
                            // still be negative, that coordinate is moved. For example, X -200 and
                            // width 120 give -80, so X becomes -(120 - 10) = -110.
                            if ((button.Position.X + button.Image.ImageData.Width < 0) ||
                                (button.Position.Y + button.Image.ImageData.Height < 0)) {
                                Point pnt = new Point(button.Position.X, button.Position.Y);
                                if (button.Position.X + button.Image.ImageData.Width < 0) {
                                    pnt.X = (button.Image.ImageData.Width - 10) * -1;
                                }
                                if (button.Position.Y + button.Image.ImageData.Height < 0) {
                                    pnt.Y = (button.Image.ImageData.Height - 10) * -1;
                                }
                                // Size and position change together in one command.
                                ItemDimensionPositionCommand command = new ItemDimensionPositionCommand(
                                                                                                         button,
                                                                                                         new Size(
                                                                                                                   button.Image.ImageData.Width,
                                                                                                                   button.Image.ImageData.Height
                                                                                                                  ),
                                                                                                         pnt
                                                                                                        );
                                // On success, the boxes are written directly from the image size
                                // and the new point.
                                if (commandManager.SubmitCommand(this, command)) {
                                    this.numericW.Text = button.Image.ImageData.Width.ToString();
                                    this.numericH.Text = button.Image.ImageData.Height.ToString();
                                    this.numericX.Text = pnt.X.ToString();
                                    this.numericY.Text = pnt.Y.ToString();
                                } else {
                                    command.Dispose();
                                    command = null;
                                }
                            } else {
                                // Otherwise only the size changes, starting from the image's full
                                // size.
                                Size dimension = new Size(
                                                           button.Image.ImageData.Width,
                                                           button.Image.ImageData.Height
                                                         );

                                // For some reason the image resizes to its actual size instead of the reduced bitmap
                                // for the RC3 units. Adjusting the size numbers below
                                if (SolutionManager.Instance.ActiveProject.ProntoType == ProntoType.TSU9400) {
                                    // For this project type both sides are halved with integer
                                    // division. For example, 200x100 becomes 100x50, and a width
                                    // of 95 becomes 47.
                                    dimension.Height = dimension.Height / 2;
                                    dimension.Width = dimension.Width / 2;
                                } else if (SolutionManager.Instance.ActiveProject.ProntoType == ProntoType.TSU9300) {
                                    // For this other project type, one particular image size is
                                    // mapped to a fixed size, and every other size is halved.
                                    if (button.Image.ImageData.Width == 94 && button.Image.ImageData.Height == 59) {
                                        dimension.Height = 32;
                                        dimension.Width = 64;
                                    } else {
                                        dimension.Height = dimension.Height / 2;
                                        dimension.Width = dimension.Width / 2;
                                    }
                                }
                                // A plain size command, since the position is left as it is.
                                ItemDimensionCommand command = new ItemDimensionCommand(button, dimension);
                                if (commandManager.SubmitCommand(this, command)) {
                                    this.numericW.Text = dimension.Width.ToString();
                                    this.numericH.Text = dimension.Height.ToString();
                                } else {
                                    command.Dispose();
                                    command = null;
                                }
                            }
                        } else {
                            // With no released image, the pressed image supplies the size.
                            if (button.PressedImage != null) {
                                if (button.Dimension.Width == button.PressedImage.ImageData.Width &&
                                    button.Dimension.Height == button.PressedImage.ImageData.Height) {
                                    return;
                                }
                                // Same repositioning rule as for the released image, using the
                                // pressed image's size.
                                if ((button.Position.X + button.PressedImage.ImageData.Width < 0) ||
                                    (button.Position.Y + button.PressedImage.ImageData.Height < 0)) {
                                    Point pnt = new Point(button.Position.X, button.Position.Y);
                                    if (button.Position.X + button.PressedImage.ImageData.Width < 0) {
                                        pnt.X = (button.PressedImage.ImageData.Width - 10) * -1;
                                    }
                                    if (button.Position.Y + button.PressedImage.ImageData.Height < 0) {
                                        pnt.Y = (button.PressedImage.ImageData.Height - 10) * -1;
                                    }
                                    ItemDimensionPositionCommand command = new ItemDimensionPositionCommand(
                                                                                                             button,
                                                                                                             new Size(
                                                                                                                       button.PressedImage.ImageData.Width,
                                                                                                                       button.PressedImage.ImageData.Height
                                                                                                                     ),
                                                                                                             pnt
                                                                                                            );
                                    // On success, all four boxes show the applied size and point.
                                    if (commandManager.SubmitCommand(this, command)) {
                                        this.numericW.Text = button.PressedImage.ImageData.Width.ToString();
                                        this.numericH.Text = button.PressedImage.ImageData.Height.ToString();
                                        this.numericX.Text = pnt.X.ToString();
                                        this.numericY.Text = pnt.Y.ToString();
                                    } else {
                                        command.Dispose();
                                        command = null;
                                    }
                                } else {
                                    // Starts from the pressed image's full size before the
                                    // per-project-type adjustment.
                                    Size dimension = new Size(
                                                               button.PressedImage.ImageData.Width,
                                                               button.PressedImage.ImageData.Height
                                                             );

                                    // For some reason the image resizes to its actual size instead of the reduced bitmap
                                    // for the RC3 units. Adjusting the size numbers below
                                    if (SolutionManager.Instance.ActiveProject.ProntoType == ProntoType.TSU9400) {
                                        // Halves both sides for this project type.
                                        dimension.Height = dimension.Height / 2;
                                        dimension.Width = dimension.Width / 2;
                                    } else if (SolutionManager.Instance.ActiveProject.ProntoType == ProntoType.TSU9300) {
                                        // One particular image size is mapped to a fixed size, and
                                        // all others are halved.
                                        if (button.PressedImage.ImageData.Width == 94 && button.PressedImage.ImageData.Height == 59) {
                                            dimension.Height = 32;
                                            dimension.Width = 64;
                                        } else {
                                            dimension.Height = dimension.Height / 2;
                                            dimension.Width = dimension.Width / 2;
                                        }
                                    }
                                    // Submits only the size, keeping the position.
                                    ItemDimensionCommand command = new ItemDimensionCommand(button, dimension);
                                    if (commandManager.SubmitCommand(this, command)) {
                                        this.numericW.Text = dimension.Width.ToString();
                                        this.numericH.Text = dimension.Height.ToString();
                                    } else {
                                        command.Dispose();
                                        command = null;
                                    }
                                }
                            }
                        }
                        break;
                    case ElementType.FirmKey:
                        // No key, nothing to reset.
                        if (firmkey == null) {
                            return;
                        }
                        // Firm keys take the released image's size as is, without repositioning or
                        // per-project-type scaling.
                        if (firmkey.Image != null) {
                            if (firmkey.Dimension.Width == firmkey.Image.ImageData.Width &&
                                firmkey.Dimension.Height == firmkey.Image.ImageData.Height) {
                                return;
                            }
                            // The key is resized to the released image's exact width and height.
                            ItemDimensionCommand command = new ItemDimensionCommand(
                                                                                     firmkey,
                                                                                     new Size(
                                                                                               firmkey.Image.ImageData.Width,
                                                                                               firmkey.Image.ImageData.Height
                                                                                             )
                                                                                    );
                            if (commandManager.SubmitCommand(this, command)) {
                                this.numericW.Text = firmkey.Image.ImageData.Width.ToString();
                                this.numericH.Text = firmkey.Image.ImageData.Height.ToString();
                            } else {
                                command.Dispose();
                                command = null;
                            }
                        } else {
                            // Falls back to the pressed image when there is no released image. A
                            // key with neither image is left as it is.
                            if (firmkey.PressedImage != null) {
                                if (firmkey.Dimension.Width == firmkey.PressedImage.ImageData.Width &&
                                    firmkey.Dimension.Height == firmkey.PressedImage.ImageData.Height) {
                                    return;
                                }
                                ItemDimensionCommand command = new ItemDimensionCommand(
                                                                                         firmkey,
                                                                                         new Size(
                                                                                                   firmkey.PressedImage.ImageData.Width,
                                                                                                   firmkey.PressedImage.ImageData.Height
                                                                                                 )
                                                                                        );
                                // On success, the boxes show the pressed image's size.
                                if (commandManager.SubmitCommand(this, command)) {
                                    this.numericW.Text = firmkey.PressedImage.ImageData.Width.ToString();
                                    this.numericH.Text = firmkey.PressedImage.ImageData.Height.ToString();
                                } else {
                                    command.Dispose();
                                    command = null;
                                }
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Select the content of numeric up down controls when they get focus.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
        private void SetTextSelected(object sender, EventArgs e) {
            // Shared by all four boxes, so the control that raised Enter is taken from sender.
            NumericUpDown numeric = sender as NumericUpDown;
            // Selects the whole text, so the next keystrokes replace the value.
            numeric.Select(0, numeric.Text.Length);
        }
        #endregion
    }
}
