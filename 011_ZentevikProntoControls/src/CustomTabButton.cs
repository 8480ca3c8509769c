/*
 * A tab header button that holds selection and click state for one tab page, which it knows only
 * by the number in AssociatedTabPageIndex. Setting Clicked to true marks the button selected and
 * raises CustomTabButtonClicked with that index. Nothing in this class handles the mouse, so the
 * click reaches owners only when other code sets this property. Drawing goes to the paintButton
 * delegate when one is set, and to the base control otherwise.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zentevik.Pronto.Controls
{
    /// <summary>
    /// Kept out of the toolbox and given CustomTabButtonDesigner, so in designer code the button is
    /// handled through that designer.
    /// </summary>
    [ToolboxItem(false)]
    [Designer(typeof(CustomTabButtonDesigner))]
    public class CustomTabButton : System.Windows.Forms.Control
    {
        //initialize design class variables
        private System.ComponentModel.IContainer components = null;
        private bool isLastTabButton;
        private bool selected = false;
        private bool clicked = false;

        /// <summary>
        /// Raised only from the Clicked setter, and only when it is set to true.
        /// </summary>
        public event System.EventHandler<ClickEventArgs> CustomTabButtonClicked;

        public delegate void ButtonPaintEventHandler(object sender, PaintEventArgs e);

        /// <summary>
        /// A public delegate field, not an event: each assignment replaces the previous painter,
        /// and null brings back base painting.
        /// </summary>
        public CustomTabButton.ButtonPaintEventHandler paintButton;

        private bool bDragging = false;
        private bool bSelectedOnce = false;
        private int associatedTabPageIndex;


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // CustomTabButton
            // 

            this.ResumeLayout(false);
        }

        [Browsable(false)]
        public bool LastTabButton
        {
            get { return isLastTabButton; }
            set { isLastTabButton = value; }
        }

        [Browsable(false)]
        public int AssociatedTabPageIndex
        {
            get { return associatedTabPageIndex; }
            set { associatedTabPageIndex = value; }
        }

        /// <summary>
        /// Redeclared with new only to hide it from the property grid; it reads and writes
        /// base.Location, and callers holding a plain Control reference use the base member
        /// directly.
        /// </summary>
        [Browsable(false)]
        public new System.Drawing.Point Location
        {
            get
            {
                return base.Location;
            }
            set
            {
                base.Location = value;
            }
        }

        /// <summary>
        /// As with Location, this only hides the base Size from the property grid and passes values
        /// straight through.
        /// </summary>
        [Browsable(false)]
        public new System.Drawing.Size Size
        {
            get
            {
                return base.Size;
            }
            set
            {
                base.Size = value;
            }
        }

        private string tabButtonTitle;
        [System.ComponentModel.Localizable(true)]
        [System.ComponentModel.RefreshPropertiesAttribute(RefreshProperties.Repaint)]
        [Browsable(false)]
        public string TabButtonTitle
        {
            get { return tabButtonTitle; }
            // The setter only stores the title; nothing here invalidates the control, so a new
            // title shows after the next repaint.
            set { tabButtonTitle = value; }
        }

        [Browsable(false)]
        public bool Selected
        {
            get { return selected; }
            set
            {
                // Stores the flag without repainting; the painter reads it when it next draws.
                selected = value;
            }
        }

        [Browsable(false)]
        [ReadOnly(true)]
        public bool Clicked
        {
            get { return clicked; }
            set
            {
                clicked = value;

                // Selected is updated before the event is raised, so handlers already see the
                // button as selected. Setting Clicked to false clears Selected and raises nothing.
                this.Selected = value;

                if (value && CustomTabButtonClicked != null)
                {
                    CustomTabButtonClicked(this, new ClickEventArgs(this.AssociatedTabPageIndex));
                }
            }
        }

        [Browsable(false)]
        [ReadOnly(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Dragging
        {
            get
            {
                return bDragging;
            }

            set
            {
                bDragging = value;
            }
        }

        [Browsable(false)]
        public bool SelectedOnce
        {
            get
            {
                return bSelectedOnce;
            }
            set
            {
                bSelectedOnce = value;
            }
        }

        public CustomTabButton()
        {
            // add event handlers
            this.ControlAdded += new ControlEventHandler(CustomTabButton_ControlAdded);

            // initalize components
            InitializeComponent();

            // explicit control rendering
            this.SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer, true);
            this.UpdateStyles();
        }

        private void CustomTabButton_ControlAdded(object sender, ControlEventArgs e)
        {
            // Each child control added to the button is moved to the front of the z-order.
            e.Control.BringToFront();
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs pe)
        {
            if (paintButton != null)
            {
                // When a painter is set, base.OnPaint is skipped, so handlers of the control's
                // Paint event are not raised.
                paintButton(this, pe);
            }
            else
            {
                base.OnPaint(pe);
            }
        }
    }

}
