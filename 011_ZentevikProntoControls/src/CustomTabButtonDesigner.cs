using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Zentevik.Pronto.Controls
{
    /// <!-- #Region Description --> 
    /// <summary>
    /// CustomTabButtonDesigner class implementation
    /// </summary>
    /// <!-- #EndRegion --> 
    class CustomTabButtonDesigner : ParentControlDesigner
    {
        #region Constants

        /// <summary>
        /// Win32 left-button-down message id.
        /// </summary>
        private const int WM_LBUTTONDOWN = 0x0201;

        #endregion

        #region Variables

        /// <!-- #Region Description --> 
        /// <summary>
        ///   local reference for the custom tab control
        /// </summary>
        /// <!-- #EndRegion --> 
        private CustomTabButton customTabButton = null;

        #endregion

        #region Overriden methods

        /// <!-- #Region Description --> 
        ///	<summary>
        ///		Initializes the designer with the specified component.
        /// </summary>
        ///	<param name="component">
        ///		CustomTabButton class to initialize this designer with.
        ///	</param>
        /// <!-- #EndRegion -->
        public override void Initialize(System.ComponentModel.IComponent component)
        {
            // Let the base class initialize.
            base.Initialize(component);

            // If the component has the wrong type, only a message is shown and the field stays
            // null.
            customTabButton = component as CustomTabButton;
            if (customTabButton == null)
            {
                string msg = string.Format("{0} is not of CustomTabButton type", component.ToString());
                MessageBox.Show(msg);
            }
        }

        /// <!-- #Region Description --> 
        ///	<summary>
        ///		Gets the selection rules that indicate the movement capabilities of a component.
        /// </summary>
        ///	<value>
        ///		A combination of SelectionRules values.
        ///	</value>
        /// <!-- #EndRegion -->
        public override SelectionRules SelectionRules
        {
            get
            {
                // Locked means the button cannot be moved or resized on the design surface.
                return SelectionRules.Locked;
            }
        }

        /// <!-- #Region Description --> 
        ///	<summary>
        ///		This method is called when a message has been sent to the control
        ///		this designer is designing. This allows the designer to process
        ///		messages that are sent to the component but may not be exposed
        ///		through a property or event. Common messages include input device
        ///		state messages like WM_MOUSEMOVE and change notification messages
        ///		such as WM_WINDOWPOSCHANGED. Each message has to be forwarded on to
        ///		the DefWndProc() method for proper processing, [else it will lead to
        ///		an infinite execution loop in case of 'Empty User Control of Visual Studio'].
        ///	</summary>
        ///	<param name="msg">The window message being dispatched</param>
        /// <!-- #EndRegion -->
        protected override void WndProc(ref Message msg)
        {
            // The finally block makes sure the default processing runs for every message, even if
            // the handling above throws.
            try
            {
                int x = 0; //x co-ordinate of cursor
                int y = 0; //y co-ordinate of cursor

                //The messages we want to process
                if (this.customTabButton.Created && msg.HWnd == this.customTabButton.Handle)
                {
                    switch (msg.Msg)
                    {
                        case WM_LBUTTONDOWN:
                            // The shifts sign-extend the low and high 16 bits of LParam.
                            // 0x0014000A gives x 10 and y 20, and a 0xFFFF word gives -1.
                            x = msg.LParam.ToInt32() << 16 >> 16; //x co-ordinate of cursor
                            y = msg.LParam.ToInt32() >> 16; //y co-ordinate of cursor
                            if (customTabButton.ClientRectangle.Contains(x, y))
                                customTabButton.Clicked = true;
                            break;
                        default:
                            break;
                    }
                }
            }
            finally
            {
                //Do the default processing for the message.
                base.WndProc(ref msg);
            }
        }

        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            this.customTabButton.Dragging = false;
            base.OnDragDrop(drgevent);
        }

        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            // Dragging is set on enter and cleared on drop and leave.
            this.customTabButton.Dragging = true;
            base.OnDragEnter(drgevent);
        }

        protected override void OnDragLeave(EventArgs e)
        {
            this.customTabButton.Dragging = false;  
            base.OnDragLeave(e);
        }

        protected override void OnDragOver(DragEventArgs drgevent)
        {
            this.customTabButton.Dragging = false;
            base.OnDragOver(drgevent);
        }
        #endregion
    }
}
