/*
 * Shows the preview.png entry of a zip archive as the schema image in a FileImagePreview control.
 * The caller sets FileFullPath before showing the form, because the image is read only once, in
 * the Load handler. DisplayPreviewImage finds the entry's index with ZipFile, reads forward to
 * that entry with ZipInputStream and copies it into memory to build an ImageSource. Errors are
 * caught, and the finally block then leaves the control without an image.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Controls;
using WeifenLuo.WinFormsUI.Docking;

namespace Zentevik.Pronto.Editor.Dialogs
{
	/// <summary>
	/// The dialog used to display the schema. 
	/// </summary>
	public class SchemaPreviewDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// The full path of the file that holds the schema image.
		/// </summary>
		private string fileFullPath = "";

        FileImagePreview ImagePreviewControl;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Stores the opened file
		/// </summary>
		public string FileFullPath
		{
			// Write-only. Changing the path after the form has loaded does not reload the image.
			set
			{
				this.fileFullPath = value;
			}
		}

		#region Constructor
		/// <summary>
		/// Creates an form instance
		/// </summary>
		public SchemaPreviewDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}
		#endregion

		private void DisplayPreviewImage()
		{
			//Display default text if no filename provided
			if (this.fileFullPath == string.Empty)
			{
				this.ImagePreviewControl.ShowText = true;
				this.ImagePreviewControl.Refresh();
				return;
			}

            FileStream fileStream = null;
            ZipInputStream tempInStream = null;
            MemoryStream memoryStream = null;
            Zentevik.Pronto.Common.ImageSource image = null;
            ZipFile zipFile = null;
            int entry;
            try
            {
                zipFile = new ZipFile( this.fileFullPath );
                // FindEntry is case-insensitive here and returns the entry's index, or -1 if it is
                // missing. The ZipFile is closed right away because only this index is used.
                entry = zipFile.FindEntry( "preview.png", true );
                zipFile.Close();
                if ( entry != -1 )
                {
                    fileStream = new FileStream( this.fileFullPath, FileMode.Open, FileAccess.Read );
                    tempInStream = new ZipInputStream( fileStream );
                    int i;
                    // GetNextEntry is called entry + 1 times. For example, entry 2 gives three
                    // calls, which leaves the stream at the entry with index 2.
                    for ( i = 0; i <= entry; i++ )
                        tempInStream.GetNextEntry();

                    // The entry's length is only the starting capacity, because the copy loop
                    // below writes until Read returns zero.
                    memoryStream = new MemoryStream( (int) tempInStream.Length );
                    int size = 2048;
                    byte[] data = new byte[2048];
                    while ( true )
                    {
                        size = tempInStream.Read( data, 0, data.Length );
                        if ( size <= 0 )
                            break;
                        memoryStream.Write( data, 0, size );
                    }
                    // Rewinding is needed so that FromStream reads the image from its first byte.
                    memoryStream.Position = 0;
                    image = new Zentevik.Pronto.Common.ImageSource();
                    image.FromStream( memoryStream );
                    this.ImagePreviewControl.ImageSource = image;
                }
            }
		    catch
		    {
		    }
            finally
            {
                if ( zipFile != null )
                    zipFile.Close();
                if ( memoryStream != null )
                    memoryStream.Close();
                if ( tempInStream != null )
                    tempInStream.Close();
                if ( fileStream != null )
                    fileStream.Close();
                // This runs both on success and after a caught exception. An image that was built
                // but is not Valid is cleared, and ShowText is switched on in every case.
                if ( image != null && image.Valid )
                    this.ImagePreviewControl.ImageSource = image;
                else
                    this.ImagePreviewControl.ImageSource = null;
                this.ImagePreviewControl.ShowText = true;
                this.ImagePreviewControl.Refresh();
            }
        }

		/// <summary>
		/// On form load, displays the preview image
		/// </summary>
		private void SchemaPreviewDialog_Load(object sender, System.EventArgs e)
		{
			DisplayPreviewImage();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.ImagePreviewControl = new Zentevik.Pronto.Editor.FileImagePreview();
            this.SuspendLayout();
            // 
            // ImagePreviewControl
            // 
            this.ImagePreviewControl.BackColor = System.Drawing.Color.White;
            this.ImagePreviewControl.BorderColor = System.Drawing.SystemColors.ControlDark;
            this.ImagePreviewControl.BorderWidth = 1;
            this.ImagePreviewControl.DefaultText = "No Schema Image Available";
            this.ImagePreviewControl.ImageSource = null;
            this.ImagePreviewControl.Location = new System.Drawing.Point(0, 0);
            this.ImagePreviewControl.Name = "ImagePreviewControl";
            this.ImagePreviewControl.ShowText = false;
            this.ImagePreviewControl.Size = new System.Drawing.Size(392, 392);
            this.ImagePreviewControl.TabIndex = 8;
            this.ImagePreviewControl.Text = "imagePreview1";
            // 
            // SchemaPreviewDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(392, 392);
            this.Controls.Add(this.ImagePreviewControl);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SchemaPreviewDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Template Wiring Diagram";
            this.Load += new System.EventHandler(this.SchemaPreviewDialog_Load);
            this.ResumeLayout(false);

		}
		#endregion

    }
}
