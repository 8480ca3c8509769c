/*
 * A WinForms user control that shows a file's details as seven fixed labels inside a painted
 * border. The constructor adds the labels in enum order, so each label's position in Controls
 * equals its FileDetailsIndex value, and every string property reads or writes through Label() by
 * that index. StringRect works out each label's bounds from the control's size once and caches
 * them; when the constructor calls it, that size is the 400x100 set in InitializeComponent. Paired
 * properties (title and version, comment title and comments) each refresh a shared label, so they
 * can be set in either order.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zentevik.Pronto.Editor
{
	public class FileDetailsPane : UserControl
	{
		/// <summary>
		/// Values 0 to 6 each have a label. XmlVersion and NumberOfItems have none, because
		/// StringRect and Label accept only indices below XmlVersion.
		/// </summary>
		public enum FileDetailsIndex
		{
			FileName = 0,
			LastModified = 1,
			ProntoType = 2,
			FileSize = 3,
			MyDbVersion = 4,
			CommentTitle = 5,
			UserComments = 6,
			XmlVersion = 7,
			NumberOfItems,
		}

		private Pen borderPen = new Pen( Color.White, 1 );
		private Font fontBold = new Font( "Tahoma", 8, FontStyle.Bold );
		private Font fontNormal = new Font( "Tahoma", 8, FontStyle.Regular );
		/// <summary>
		/// Filled on the first StringRect call and never rebuilt, so later resizes do not move the
		/// labels.
		/// </summary>
		private Rectangle[] stringBounds = null;

		private string dbversion;
		private string dbtitle;
		private string comment;

		private System.ComponentModel.IContainer components = null;

		public FileDetailsPane()
		{
			this.SetStyle( ControlStyles.ContainerControl, true );

			InitializeComponent();

			// construct labels and attach them as controls in order
			this.Controls.Clear();
			System.Windows.Forms.Label newLabel = null;
			// The count of 7 covers the indices below XmlVersion. The Clear above makes sure the
			// first label added lands at position 0, which Label() depends on.
			for( int index = 0; index < 7; index++ )
			{
				newLabel = new System.Windows.Forms.Label();
				// This call builds the bounds cache from a 400-pixel width. Left-column labels get
				// x 5 and width 200. Right-column labels get x 220 and width 170.
				newLabel.Location = StringRect( (FileDetailsIndex)index ).Location;
				newLabel.Size = StringRect( (FileDetailsIndex)index ).Size;
				newLabel.AutoSize = false;
				newLabel.AutoEllipsis = true;
				this.Controls.Add( newLabel );
			}

			// Set styles for labels
            this.Label(FileDetailsIndex.FileName).Font = fontBold;
            this.Label(FileDetailsIndex.LastModified).Font = fontNormal;
            this.Label(FileDetailsIndex.ProntoType).Font = fontNormal;
            this.Label(FileDetailsIndex.FileSize).Font = fontNormal;
            this.Label(FileDetailsIndex.MyDbVersion).Font = fontNormal;
            this.Label(FileDetailsIndex.CommentTitle).Font = fontBold;
            this.Label(FileDetailsIndex.UserComments).Font = fontNormal;
		}

		public Color BorderColor
		{
			get { return borderPen.Color; }
			set { borderPen.Color = value; }
		}

		public float BorderWidth
		{
			get { return borderPen.Width; }
			set { borderPen.Width = value; }
		}

		[Browsable( false )]
		public string FileName
		{
			get { return this.Label( FileDetailsIndex.FileName ).Text; }
			set { this.Label( FileDetailsIndex.FileName ).Text = value; }
		}
        [Browsable( false )]
        public string LastModified
        {
            get {return this.Label(FileDetailsIndex.LastModified).Text; }
            set { this.Label(FileDetailsIndex.LastModified).Text = value; }
        }
        [Browsable(false)]
        public string ProntoType
        {
            get { return this.Label(FileDetailsIndex.ProntoType).Text; }
            set { this.Label(FileDetailsIndex.ProntoType).Text = value; }
        }
        [Browsable( false )]
        public string FileSize
        {
            get {return this.Label(FileDetailsIndex.FileSize).Text; }
            set { this.Label(FileDetailsIndex.FileSize).Text = value; }
        }

        /// <summary>
        /// The version label shows the title and version joined, but only when the version is
        /// non-empty. For example, title "v" with version "2" gives "v2". With no version the label
        /// stays blank even if a title is set.
        /// </summary>
        [Localizable( true )]
        [Browsable( true )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
        public string MyDbTitle
        {
            get { return dbtitle; }
            set
            {
                dbtitle = value;

                if ( String.IsNullOrEmpty( dbversion ) )
                    Label( FileDetailsIndex.MyDbVersion ).Text = "";
                else
                    Label( FileDetailsIndex.MyDbVersion ).Text = dbtitle + dbversion;
            }
        }

        [Browsable( false )]
        public string MyDbVersion
        {
            get { return dbversion; }
            set
            {
                dbversion = value;

                if ( String.IsNullOrEmpty( dbversion ) )
                {
                    Label( FileDetailsIndex.MyDbVersion ).Text = "";
                }
                else
                {
                    Label( FileDetailsIndex.MyDbVersion ).Text = dbtitle + dbversion;
                }
            }
        }
        /// <summary>
        /// The title is stored separately so that UserComments can show it again. The label itself
        /// shows the title only while the comments label has text.
        /// </summary>
        [Localizable( true )]
        [Browsable( true )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
        public string CommentTitle
        {
            get { return comment; }
            set
            {
                comment = value;

                if ( String.IsNullOrEmpty( UserComments ) )
                    Label( FileDetailsIndex.CommentTitle ).Text = "";
                else
                    Label( FileDetailsIndex.CommentTitle ).Text = comment;
            }
        }
        /// <summary>
        /// Setting the comments also shows or blanks the comment title, which keeps the title from
        /// appearing over an empty comment box.
        /// </summary>
        [Browsable(false)]
        public string UserComments
        {
            get {return this.Label(FileDetailsIndex.UserComments).Text; }
            set 
            {
                this.Label(FileDetailsIndex.UserComments).Text = value;

                if ( String.IsNullOrEmpty( value ) )
                    Label( FileDetailsIndex.CommentTitle ).Text = "";
                else
                    Label( FileDetailsIndex.CommentTitle ).Text = comment;
            }
        }

		/// <summary>
		/// The left column has five rows 15 pixels apart, starting at y 5. The right column has the
		/// comment title at the top and a comments box 60 pixels tall below it. Indices outside 0
		/// to 6 get an empty Rectangle.
		/// </summary>
		protected Rectangle StringRect( FileDetailsIndex index )
		{
			int clientWidth = this.Width;
			int clientHeight = this.Height;
			if( stringBounds == null )
			{
				stringBounds = new Rectangle[8];
				stringBounds[0] = new Rectangle( 5, 5, clientWidth / 2, 15 );
				stringBounds[1] = new Rectangle( 5, 20, clientWidth / 2, 15 );
                stringBounds[2] = new Rectangle(5, 35, clientWidth / 2, 15);
                stringBounds[3] = new Rectangle(5, 50, clientWidth / 2, 15);
                stringBounds[4] = new Rectangle(5, 65, clientWidth / 2, 15);

                stringBounds[5] = new Rectangle(20 + clientWidth / 2, 5, clientWidth / 2 - 30, 15);
                stringBounds[6] = new Rectangle(20 + clientWidth / 2, 20, clientWidth / 2 - 30, 60);
			}
			if( index >= 0 && index < FileDetailsIndex.XmlVersion )
			{
				return stringBounds[(int)index];
			}
			return new Rectangle();
		}

		/// <summary>
		/// The control is cast with "as", so this returns null if the control at that position is
		/// not a Label, or if the index is out of range.
		/// </summary>
		protected System.Windows.Forms.Label Label( FileDetailsIndex index )
		{
			if( index >= 0 && index < FileDetailsIndex.XmlVersion )
			{
				return this.Controls[(int)index] as System.Windows.Forms.Label;
			}
			return null;
		}

		protected override void OnPaintBackground( PaintEventArgs pe )
		{
			base.OnPaintBackground( pe );
			Rectangle rectBorder = this.ClientRectangle;
			// DrawRectangle covers width+1 by height+1 pixels. Shrinking by one keeps the right
			// and bottom edges inside the client area.
			rectBorder.Width--;
			rectBorder.Height--;
			pe.Graphics.DrawRectangle( borderPen, rectBorder );
		}

		/// <summary>
		/// Releases the pen and both fonts the control created. Each is set to null, so a repeated
		/// Dispose call skips them.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( borderPen != null )
				{
					borderPen.Dispose();
					borderPen = null;
				}

				if( fontBold != null )
				{
					fontBold.Dispose();
					fontBold = null;
				}

				if( fontNormal != null )
				{
					fontNormal.Dispose();
					fontNormal = null;
				}
			}

			if( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.SuspendLayout();
            // 
            // FileDetailsPane
            // 
            this.Name = "FileDetailsPane";
            this.Size = new System.Drawing.Size(400, 100);
            this.ResumeLayout(false);

		}
		#endregion
	}
}
