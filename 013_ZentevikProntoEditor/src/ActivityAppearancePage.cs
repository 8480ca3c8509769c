using System;
using System.Windows.Forms;
using System.Diagnostics;

using Zentevik.Pronto.Common;
using Zentevik.Pronto.Controls;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// This is for the properties page for an activity. 
    /// </summary>
    public class ActivityAppearancePage : TabPage
    {
        private Activity activity;

        private bool initializeControls = false;

        private ImagePreviewControl activityBackgroundImageControl = null;

        private ToolStripButton removeImageButton = null;
        private ToolStripButton addImageButton = null;
        private ToolStripButton saveImageButton = null;
        
        private CheckBox stretchCheckBox = null;

        /// <summary>
        /// While false, control events caused by filling the page from the model are ignored, so
        /// showing an activity never creates a command.
        /// </summary>
        private bool submit = true;


        public void RefreshPage(Activity element)
        {
            // Re-selecting the same activity does nothing, which keeps the subscription from being
            // added twice.
            if (activity == element)
                return;
            UnSubscribeToPrevElementEvents();
            activity = element;
            SubscribeToActivityEvents();
            // Cleared before the controls are filled and restored at the end; setting ImageSource
            // and Checked below fires ImageChanged and CheckedChanged.
            submit = false;
            CheckAndInitializeControls();

            // Remove and Save only make sense with an image, so both follow whether a background
            // image exists.
            if (activity.BackgroundImage != null)
            {
                activityBackgroundImageControl.ImageSource = activity.BackgroundImage.ImageData;
                removeImageButton.Enabled = true;
                saveImageButton.Enabled = true;
            }
            else
            {
                activityBackgroundImageControl.ImageSource = null;
                removeImageButton.Enabled = false;
                saveImageButton.Enabled = false;
            }

            stretchCheckBox.Checked = activity.StretchBackground;

            activityBackgroundImageControl.Refresh();
            submit = true;
        }

        public void Reset()
        {
            UnSubscribeToPrevElementEvents();
            activity = null;
        }

        /// <summary>
        /// subscribe to attribute changing events in the current Activity.
        /// </summary>
        private void SubscribeToActivityEvents()
        {
            if (activity != null)
            {
                activity.ActivityAttributeChanged += new EventHandler<ActivityAttributeChangeEventArgs>(activity_ActivityAttributeChanged);
            }
        }

        /// <summary>
        /// shut off events on the current Activity.
        /// </summary>
        private void UnSubscribeToPrevElementEvents()
        {
            // shut off events
            if (activity != null)
            {
                activity.ActivityAttributeChanged -= new EventHandler<ActivityAttributeChangeEventArgs>(activity_ActivityAttributeChanged);
            }

        }

        /// <summary>
        ///  Activity attribute changed notification handler. Responds to undo/redo operations from the same instance of the editor
        ///  as well as changes made in another instance.
        ///  </summary>
        ///  <param name="sender"></param>
        ///  <param name="e"></param>
        private void activity_ActivityAttributeChanged(object sender, ActivityAttributeChangeEventArgs e)
        {
            // Changes this page made itself are already on screen.
            if (e.Initiator == this)
                return;

            // Only background image and stretch are shown here; other attribute changes are
            // skipped.
            if (!e.BackgroundChanged)
               return;

            Activity activityChanged = sender as Activity;

            // A sender other than the shown activity is ignored, which guards against a late event
            // from an activity shown before.
            if(activityChanged == null || activityChanged != activity)
                return;

            // Blocks ImageChanged and CheckedChanged while the model values are copied in, so an
            // undo or redo does not submit a new command.
            submit = false;
            if (activity.BackgroundImage != null)
            {
                activityBackgroundImageControl.ImageSource = activity.BackgroundImage.ImageData;
            }
            else
            {
                activityBackgroundImageControl.ImageSource = null;
            }
            stretchCheckBox.Checked = activity.StretchBackground;
            activityBackgroundImageControl.Refresh();
            submit = true;

            if (activityChanged.BackgroundImage != null)
            {
                removeImageButton.Enabled = true;
                saveImageButton.Enabled = true;
            }
            else
            {
                removeImageButton.Enabled = false;
                saveImageButton.Enabled = false;
            }
        }

        /// <summary>
        /// create the controls in this page and hook them up with events.
        /// </summary>
        private void CheckAndInitializeControls()
        {
            if (initializeControls)
                return;
            initializeControls = true;

            // The controls are found by name; a designer rename makes these casts null.
            activityBackgroundImageControl = this.Controls["ActivityBackgroundImageControl"] as ImagePreviewControl;
            ToolStrip theStrip = this.Controls["ActivityToolStrip"] as ToolStrip;

            removeImageButton = theStrip.Items["ActivityRemoveImageButton"] as ToolStripButton;
            addImageButton = theStrip.Items["ActivityAddImageButton"] as ToolStripButton;
            saveImageButton = theStrip.Items["ActivitySaveImageButton"] as ToolStripButton;
            stretchCheckBox = this.Controls["cboStretch"] as CheckBox;


            activityBackgroundImageControl.ImageChanged += new EventHandler<ImagePreviewControlEventArgs>(ActivityBackgroundImageControl_ImageChanged);
            addImageButton.Click += new EventHandler(ActivityAddImageButton_Click);
            removeImageButton.Click += new EventHandler(ActivityRemoveImageButton_Click);
            saveImageButton.Click += new EventHandler(ActivitySaveImageButton_Click);

            activityBackgroundImageControl.DragEnter += new DragEventHandler(ActivityBackgroundImageControl_DragEnter);
            activityBackgroundImageControl.DragDrop += new DragEventHandler(ActivityBackgroundImageControl_DragDrop);

            stretchCheckBox.CheckedChanged += new EventHandler(StretchBackground_CheckedChanged);
        }

        /// <summary>
        /// this is the handler when the background has changed. 
        /// Validate the picture and generate the command.
        /// </summary>
        private void ActivityBackgroundImageControl_ImageChanged(object sender, ImagePreviewControlEventArgs e)
        {
            if (!submit)
                return;

            // When the new image matches the current one, no command is submitted; this also
            // covers the event fired when the same image is set again.
            if(activity.BackgroundImage != null
                && activity.BackgroundImage.ImageData != null
                && ImageSource.AreTheSame(activity.BackgroundImage.ImageData, e.Image))
            {
                // no change.
                return;
            }

            // An invalid image is never stored: the preview is set back to the last image and no
            // command is made. A null image is allowed and means removal.
            if (e.Image != null && !e.Image.Valid)
            {
                // restore the last working Image - we don't allow a broken image!
                if (activity.BackgroundImage != null)
                    this.activityBackgroundImageControl.ImageSource = activity.BackgroundImage.ImageData;
                else
                    this.activityBackgroundImageControl.ImageSource = null;
                // Refresh is needed because only the image source was changed.
                activityBackgroundImageControl.Refresh();
                return;
            }

            ActivityBackgroundCommand cmd;
            if (e.Image != null)
            {
                // The stretch setting is passed through unchanged, so changing the image never
                // changes stretching.
                cmd = new ActivityBackgroundCommand(activity, activity.DataManager.CreateImageElement(e.Image), activity.StretchBackground);
            }
            else
            {
                cmd = new ActivityBackgroundCommand(activity, null, activity.StretchBackground);
            }
            // On rejection the preview is set back to the model image, so it shows what the
            // activity really holds.
            if (!SolutionManager.Instance.ActiveProject.CommandManager.SubmitCommand(this, cmd))
            {
                cmd.Dispose();
                cmd = null;
                // restore the last working Image
                if (activity.BackgroundImage != null)
                    this.activityBackgroundImageControl.ImageSource = activity.BackgroundImage.ImageData;
                else
                    this.activityBackgroundImageControl.ImageSource = null;

                activityBackgroundImageControl.Refresh();
                return;
            }

            // The buttons follow the model after the command, not the control, so they match what
            // was stored.
            if (activity.BackgroundImage != null)
            {
                removeImageButton.Enabled = true;
                saveImageButton.Enabled = true;
            }
            else
            {
                removeImageButton.Enabled = false;
                saveImageButton.Enabled = false;
            }
        }

        /// <summary>
        /// this is called when the user clicks the Load Image button.
        /// </summary>
        private void ActivityAddImageButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog TheFile = new OpenFileDialog();

            String path = null;
            // The last folder used is kept in the app configuration and offered again next time.
            AppConfiguration.GetValue("AddImageFolder Path", out path);

            TheFile.InitialDirectory = path;
            TheFile.Filter = "Image Files(*.PNG;*.BMP;*.JPG)|*.PNG;*.BMP;*.JPG";
            if (TheFile.ShowDialog() == DialogResult.OK)
            {
                if (activityBackgroundImageControl != null)
                {
                    ImageSource src = new ImageSource();
                    // Setting ImageSource fires ImageChanged, which validates the image and
                    // submits the command; no command is made here.
                    src.FromFile(TheFile.FileName);
                    activityBackgroundImageControl.ImageSource = src;
                }

                // The full file name is stored, not its folder, and is passed back as the initial
                // directory next time.
                AppConfiguration.SetValue("AddImageFolder Path", TheFile.FileName);
            }
        }

        /// <summary>
        /// this is called when the user clicks the Save Image button.
        /// </summary>
        private void ActivitySaveImageButton_Click(object sender, EventArgs e)
        {
            if (activityBackgroundImageControl != null
                && activityBackgroundImageControl.ImageSource != null)
            {
                SaveFileDialog TheFile = new SaveFileDialog();
                TheFile.Filter = "Image Files(*.PNG;*.BMP;*.JPG)|*.PNG;*.BMP;*.JPG";
                // The default extension follows the image's own format, so a file saved without an
                // extension keeps that format.
                TheFile.DefaultExt = activityBackgroundImageControl.ImageSource.FileExtension;
                if (TheFile.ShowDialog() == DialogResult.OK)
                {
                    activityBackgroundImageControl.ImageSource.Save(TheFile.FileName);
                }
            }
        }

        /// <summary>
        /// this is called when the user clicks the Remove Image button.
        /// </summary>
        private void ActivityRemoveImageButton_Click(object sender, EventArgs e)
        {
            if (activityBackgroundImageControl != null)
            {
                // Clearing the preview fires ImageChanged with a null image, which submits the
                // removal command.
                activityBackgroundImageControl.ImageSource = null;
                removeImageButton.Enabled = false;
                saveImageButton.Enabled = false;

            }
        }

        /// <summary>
        /// this is called when a drag operation enters the control (image preview control).
        /// </summary>
        private void ActivityBackgroundImageControl_DragEnter(object sender, DragEventArgs e)
        {
            // test the drag data
            DragObject dragObject = e.Data.GetData(typeof(DragObject)) as DragObject;
            // Drag data of any other type leaves the effect unset, so the drop is refused.
            if (dragObject == null)
                return; // not a drag object that the activity input recognises

            // test the drag operation for context
            switch (dragObject.DragOperation)
            {
                case DragOperation.GalleryActivityBackground:
                case DragOperation.GalleryActivityBackgroundReplace:
                    // accept the drag
                    e.Effect = e.AllowedEffect;
                    break;
            }

            // otherwise it is not accepted!
        }

        /// <summary>
        /// this is called when a drag operation is dropped on the control (image preview control).
        /// </summary>
        private void ActivityBackgroundImageControl_DragDrop(object sender, DragEventArgs e)
        {
            // we don't really need to be validating here, cause the process
            // of setting the image will trigger the validation event anyway...
            // just a matter of setting that image...

            // test the drag data
            DragObject dragObject = e.Data.GetData(typeof(DragObject)) as DragObject;
            if (dragObject == null)
                return; // not a drag object that the activity input recognises

            switch (dragObject.DragOperation)
            {
                case DragOperation.GalleryActivityBackground:
                case DragOperation.GalleryActivityBackgroundReplace:
                    {
                        GalleryBackground element = dragObject.DragElement as GalleryBackground;
                        if (element == null)
                            return;
                        // drop the image into the control ... the control will call back on the Validate events.
                        ImagePreviewControl control = this.activityBackgroundImageControl;
                        if (control != null)
                        {
                            ImageSource src = new ImageSource();
                            // Loading the gallery file into the control reuses the ImageChanged
                            // path, so a dropped image is validated and submitted like a loaded
                            // one.
                            src.FromFile(element.ImageFile);
                            control.ImageSource = src;
                        }
                    }
                    break;
            }

        }

        /// <summary>
        /// this is called when the check box for stretching the picture is checked.
        /// </summary>
        private void StretchBackground_CheckedChanged(object sender, EventArgs e)
        {
            if (!submit)
                return;

            // The new value is the negation of the model value, not the box state, so the command
            // always flips what the activity holds.
            ActivityBackgroundCommand cmd = new ActivityBackgroundCommand(activity, activity.BackgroundImage, !activity.StretchBackground);
            if (!SolutionManager.Instance.ActiveProject.CommandManager.SubmitCommand(this, cmd))
            {
                cmd.Dispose();
                cmd = null;
                // submit is cleared while the box is set back, so restoring it does not fire a
                // second command.
                submit = false;
                stretchCheckBox.Checked = activity.StretchBackground;
                submit = true;
            }
        }
    }
}
