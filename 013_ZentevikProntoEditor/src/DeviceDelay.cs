using System;
using Zentevik.Pronto.Editor.CFInterfaces;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Zentevik.Pronto.Editor.Properties;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Represents a device delay element
    /// </summary>
    public class DeviceDelay : Element, ICfDeviceDelay
    {

	#region Events, delegates, fields & constructors
	/// <summary>Raised when the delay or its type changes</summary>
        public event EventHandler<DeviceDelayChangeEventArgs> DeviceDelayChanged;

        /// <summary>Raises the DeviceDelayChanged event</summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Change information</param>
        protected virtual void OnDeviceDelayChanged(object sender, DeviceDelayChangeEventArgs e)
        {
            // The event is raised only while the inherited changed flag is set, so setters fire
            // listeners only after Notify or base code has set it; otherwise a setter just stores
            // the value silently.
            if (changed && DeviceDelayChanged != null)
                DeviceDelayChanged(sender, e);
        }

	/// <summary>Delay in milliseconds</summary>
		private uint    delay = 10;
		/// <summary>Type of delay (General, PowerOn)</summary>
		private DelayType delayType;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataManager">Datamanager</param>
        /// <param name="id">ID</param>
	public DeviceDelay(DataManager dataManager, uint id )
	    : base( dataManager, id )
	{
	}
	#endregion // .ctor

        #region Properties
        /// <summary>
        /// Delay type
        /// </summary>
        public DelayType DelayType
        {
            set
            {
                // Setting the same type again is a no-op and raises no event.
                if ( delayType == value )
                    return;
                delayType = value;
                OnDeviceDelayChanged(this, new DeviceDelayChangeEventArgs(DeviceDelayChangeEventArgs.ChangeFlags.Type));
            }
            
            get
            {
                return delayType;
            }
        
        }
        
        /// <summary>
        /// Device delay
        /// </summary>
        public uint Delay
        {
            set
            {
                // Out-of-range values are clamped rather than rejected: 5 becomes 10 and 40000
                // becomes 32000, so the stored delay always stays within 10 to 32000 ms.
                if (value < 10)
                    value = 10;
                if (value > 32000 )
                    value = 32000;

                // The equality test runs after clamping, so setting 5 when the delay is already 10
                // raises nothing.
                if (delay == value)
                    return;
                delay = value;
                OnDeviceDelayChanged(this, new DeviceDelayChangeEventArgs(DeviceDelayChangeEventArgs.ChangeFlags.Delay));
            }
            get
            {
                return delay;
            }
        }
		
		/// <summary>Type of this element: device delay</summary>
		public override ElementType ElementType { get { return ElementType.DeviceDelay; } }
        #endregion

        #region Overrides

     
		/// <summary>Makes a string from the contents</summary><returns>Description of the delay</returns>
        public override string ToString()
        {
            // The decimal division keeps the fraction, so 1250 ms shows as 1.25 s, whereas integer
            // division would give 1.
            decimal delay = Convert.ToDecimal((decimal)Delay / 1000); //convert ms to s.
            switch (this.DelayType)
            {
                case DelayType.General:
                    // Each format string from the resource manager takes the seconds, already
                    // formatted to two decimals, as its only argument.
                    return string.Format(Program.RM.GetString("GeneralDelayFormat"), string.Format("{0:f2}",delay));
                case DelayType.PowerOn:
                    return string.Format(Program.RM.GetString("PowerOnDelayFormat"),string.Format("{0:f2}",delay));
                default:

                    // Any other delay type falls back to the generic format.
                    return string.Format(Program.RM.GetString("DelayFormat"), string.Format("{0:f2}", delay));
            }
        }


        /// <summary>Creates a copy of itself. </summary>
        /// <param name="usedatamanager">Datamanager that creates the copy</param>
        /// <returns>A copy.</returns>
        public override Element CreateCopy(DataManager usedatamanager)
        {
            // With no data manager there is nothing to create the copy with, so the caller gets
            // null.
            if (usedatamanager == null)
                return null;
            DeviceDelay copy = usedatamanager.CreateDeviceDelay();
            // The value is already in range, so the clamp in the setter leaves it unchanged.
            copy.Delay = this.Delay;
            copy.DelayType = this.DelayType;
            return copy;
        }


        /// <summary>Creates a copy of itself. Used by CreateCopy(DataManager, Project)</summary>
        /// <param name="usedatamanager">To create a copy with another datamanager (probably making a 
        ///     copy to clipboard.</param>
        /// <param name="substitutiontable">Table mapping originals to their copies</param>
        /// <returns>The copy</returns>
        public override Element CreateCopy(DataManager usedatamanager, Dictionary<Element, Element> substitutiontable)
        {
            // A delay holds no references to other elements, so the substitution table is neither
            // used nor filled, and SubstituteLinks has nothing to do.
            return CreateCopy(usedatamanager);
        }


        /// <summary>Substitutes references to objects by copies. Used by CreateCopy(DataManager, Project)</summary>
        /// <param name="substitutiontable">Table mapping originals to their copies</param>
        public override void SubstituteLinks(Dictionary<Element, Element> substitutiontable)
        {
        }


        /// <summary> Clears references to objects outside project. Makes this element ready for cloning</summary>
        public override void ClearExternalLinks()
        {
        }
        

		/// <summary>Implements interface ICfElement</summary>
		public override DragOperation DragOperation
		{
			get
			{
				return dragOperation;
			}
		}

		/// <summary>Implements interface ICfElement</summary>
		public override Cursor DragCursor
		{
			get
			{
				return dragCursor;
			}
		}


		/// <summary>Implements interface ICfElement</summary>
		public override string DragDescription
		{
			get
			{
				return dragDescription;
			}
		}

		DragOperation dragOperation = DragOperation.None;
		Cursor dragCursor = Cursors.Default;
		string dragDescription = "";
		/// <summary>Implements interface ICfElement</summary>
		public override void SetKeyState()
		{
			// Alt combined with the left button is tested first, because the plain left-button
			// branch would also match. With no left button, the previous drag state stays as it
			// was.
			if (Control.MouseButtons == MouseButtons.Left && Control.ModifierKeys == Keys.Alt)
			{
				dragOperation = DragOperation.DelayReplace;
				dragCursor = MainForm.ReplaceDelayCursor;
				dragDescription = Program.RM.GetString("ComponentDelayDragOut");
			}
			else if (Control.MouseButtons == MouseButtons.Left)
			{
				dragOperation = DragOperation.DelayInsert;
				dragCursor = MainForm.DelayCursor;
				dragDescription = Program.RM.GetString("ComponentDelayDragOut");
			}
		}
		#endregion // Overrides

        #region Notify
        /// <summary>
        /// Notification that the device delay changed
        /// </summary>
        /// <param name="args">Change information</param>
        public virtual void Notify(DeviceDelayChangeEventArgs args)
        {
            // Setting changed first is what lets OnDeviceDelayChanged actually raise the event.
            changed = true;
            OnDeviceDelayChanged(this, args);
        }
        #endregion
    }
        
#region Event Classes
    #region DeviceDelayChangeEventArgs
    /// <summary>This class provides information about the device delay setting that changed</summary>
    public class DeviceDelayChangeEventArgs : EventArgs
    {
    /// <summary>Flags expressing what change(s) occurred</summary>
    [Flags]
    public enum ChangeFlags : short { 
        /// <summary>No change</summary>
        NoChange = 0x00, 
        /// <summary>Delay changed</summary>
        Delay    = 0x01,  
        /// <summary>Delay type changed</summary>
        Type     = 0x02,
        /// <summary>All changed</summary>
        AllNew   = 0x03
        }
        /// <summary>Flags describing which properties changed</summary>
        public ChangeFlags WhatChanged;
        /// <summary>The object sender that caused the change</summary>
        public object Initiator;
        
        /// <summary>constructor</summary>
        /// <param name="change">change</param>
        public DeviceDelayChangeEventArgs(ChangeFlags change)
        {
            WhatChanged = change;
        }

        /// <summary>Indicates that the delay has changed</summary>
        public bool DelayChanged {get { return ((ChangeFlags)((short)WhatChanged & 0x01) == ChangeFlags.Delay);}}
        /// <summary>Indicates that the delay type has changed</summary>
        public bool TypeChanged {get { return ((ChangeFlags)((short)WhatChanged & 0x02) == ChangeFlags.Type);}}
    }
    #endregion // class DeviceDelayChangeEventArgs
#endregion // event classes
}
