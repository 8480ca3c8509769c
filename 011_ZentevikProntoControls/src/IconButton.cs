/*
 * A toolbar button that shows only its image. The constructor forces an empty caption and
 * image-only display. Get-only `new` properties shadow the text, layout, font, check and
 * background members, so the designer neither shows nor serializes them. The shadowing applies
 * only through an IconButton-typed reference; code holding it as a ToolStripButton or
 * ToolStripItem still reaches the base setters.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace Zentevik.Pronto.Controls
{
	public class IconButton : ToolStripButton
	{
		private System.ComponentModel.IContainer components;

		public IconButton()
		{
			InitializeComponent();

			// The shadowing properties have no setters, so these defaults can only be written
			// through base.
			base.Text = "";
			base.DisplayStyle = ToolStripItemDisplayStyle.Image;
			base.TextImageRelation = TextImageRelation.ImageAboveText;
		}

		#region Property Hiding

		/// <summary>
		/// Hidden serialization keeps the designer from generating a Text assignment, which would
		/// not compile against this get-only property.
		/// </summary>
		[
		ReadOnly(true), 
		Browsable(false), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public new string Text
		{
			get
			{
				return base.Text;
			}
		}
		
		[
		ReadOnly(true),
		Browsable(false)
		]
		public new ToolStripItemDisplayStyle DisplayStyle
		{
			get
			{
				return base.DisplayStyle;
			}
		}
		
		[
		ReadOnly(true),
		Browsable(false)
		]
		public new ContentAlignment TextAlign
		{
			get
			{
				return base.TextAlign;
			}
		}

		[
		ReadOnly(true),
		Browsable(false)
		]
		public new ToolStripTextDirection TextDirection
		{
			get
			{
				return base.TextDirection;
			}
		}
		
		
		[
		ReadOnly(true),
		Browsable(false)
		]
		public new TextImageRelation TextImageRelation
		{
			get
			{
				return base.TextImageRelation;
			}
		}
		
		[
		ReadOnly(true),
		Browsable(false)
		]
		public new ContentAlignment ImageAlign
		{
			get
			{
				return base.ImageAlign;
			}
		}

		[
		ReadOnly(true),
		Browsable(false)
		]
		public new bool CheckOnClick
		{
			get
			{
				return base.CheckOnClick;
			}
		}

		[
		ReadOnly(true),
		Browsable(false)
		]
		public new Font Font
		{
			get
			{
				return base.Font;
			}
		}
		
		[
		ReadOnly(true),
		Browsable(false)
		]
		public new CheckState CheckState
		{
			get
			{
				return base.CheckState;
			}
		}
		
		[
		ReadOnly(true),
		Browsable(false)
		]
		public new Image BackgroundImage
		{
			get
			{
				return base.BackgroundImage;
			}
		}

		#endregion

		/// <summary>
		/// The designer container is released only on explicit disposal; the base call runs in both
		/// cases.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (disposing)
			{
				if(components != null)
					components.Dispose();
			}

			base.Dispose (disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IconButton));
			this.Image = ((System.Drawing.Image)(resources.GetObject("$this.Image")));
		}
		#endregion
	}
}
