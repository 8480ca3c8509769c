using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;


namespace Zentevik.Pronto.Controls
{
	/// <summary>
	/// Summary description for TwoStateButton.
	/// </summary>
	public class TwoStateButton : Button
	{

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
		private System.Drawing.Image normalStateImage = null;
		private System.Drawing.Image zoomStateImage = null;
		private bool bNormalState = true;
		/// <summary>
		/// Button that shows NormalStateImage or ZoomStateImage depending on NormalButtonState.
		/// </summary>
		public TwoStateButton()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		#region setters and getters

        /// <summary>
        /// Sets or Gets the Image of the button in the normal state.
        /// </summary>
        [Description("Sets or Gets the Image of the button in the normal state.")]
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
		[Category("Appearance-StateImages")]
		public System.Drawing.Image NormalStateImage 
		{
			get{
				return normalStateImage;
			}
			set
			{
				// The new image is shown only if the button is in the matching state; otherwise it
				// waits for a state switch.
				normalStateImage = value;
				if (bNormalState)
					base.Image = normalStateImage;
			}
		} 
		
        /// <summary>
        /// Sets or Gets the Image of the button in the zoom state.
        /// </summary>
        [Category("Appearance-StateImages")]
        [Description("Sets or Gets the Image of the button in the zoom state.")]
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public System.Drawing.Image ZoomStateImage
		{
			get
			{
				return zoomStateImage;
			}
			set
			{
				// Shown at once only while the button is not in the normal state.
				zoomStateImage = value;
				if (!bNormalState)
					base.Image = zoomStateImage; 
			}
		}

        /// <summary>
        /// Sets or Gets the Image of the button.
        /// </summary>
        [RefreshProperties(RefreshProperties.Repaint)]
        [Description("Sets or Gets the Image of the button.")]
        [Category("Appearance")]
        [Browsable(false)]
        new public System.Drawing.Image Image
        {
            get
            {
                return base.Image;
            }
            set
            {
                base.Image = value;
            }
        }
        /// <summary>
        /// Sets or Gets the state of the button. Set to 'true' if button state is Normal else set to 'false'
        /// </summary>
        [Browsable(false)]
        [Category("ButtonStyles")]
        [Description("Sets or Gets the state of the button. Set to 'true' if button state is Normal else set to 'false' ")]
        public bool NormalButtonState
		{
			get
			{
				return bNormalState;
			}
			set
			{
				// Switching state always copies the matching stored image into Image, even when
				// that image is null.
				bNormalState = value;
				if (bNormalState)
				{
					base.Image = normalStateImage;
				}
				else
					base.Image = zoomStateImage;
			}
		}
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
		
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}


}
