/*
 * Turns a button press into an IR test signal. Mouse down calls StartIr. Mouse up calls StopIr,
 * unless a duration timer armed by StartTimer is still running; in that case it calls ShowDialog
 * and leaves the stop to the timer tick, which calls StopIr and EndDialog once the button is up.
 * The flags isPressed and durationTimerAlive carry state between these handlers, and Reset clears
 * both.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Zentevik.Pronto.Controls
{
	/// <summary>
	/// Button that starts and stops an IR test signal while pressed.
	/// </summary>
	public class TestIrButton : System.Windows.Forms.Button
	{
		public delegate void EndUserDialogHandler(object sender, System.EventArgs e);
		public delegate void ShowUserDialog(object sender, System.EventArgs e);
		public delegate bool StartIrHandler(object sender, System.EventArgs e);
		public delegate bool StopIrHandler(object sender,  System.EventArgs e);

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Timer timer;
		/// <summary>
		/// True from StartTimer until the tick or Reset. MouseDown clears it, so a duration affects
		/// mouse up only if StartTimer runs after MouseDown, for example from the StartIr handler.
		/// </summary>
		private bool durationTimerAlive;
		private bool isPressed;

		public StartIrHandler StartIr;
		public StopIrHandler StopIr;
		public ShowUserDialog ShowDialog;
		public EndUserDialogHandler EndDialog;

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
		private void InitializeComponent()
		{
		    components = new System.ComponentModel.Container();
		}

        private bool irNeedsToBeStopped = true;
		
        public TestIrButton() {
			// Required designer variable.
			InitializeComponent();

			this.MouseUp +=new MouseEventHandler(TestIRButton_MouseUp);
            this.MouseDown += new MouseEventHandler(TestIRButton_MouseDown);
 
			timer = new Timer();
			timer.Tick +=new EventHandler(timerproc);
			timer.Enabled = false;		
		}

        private void TestIRButton_MouseDown(object sender, MouseEventArgs e)
        {
            isPressed = true;
            durationTimerAlive = false;
            if (StartIr != null)
            {
                // The callback's result decides whether mouse up does anything. With no StartIr
                // handler, the value from the previous press is kept.
                irNeedsToBeStopped = StartIr(this, (EventArgs)e);
            }
        }

		private void TestIRButton_MouseUp(object sender, MouseEventArgs e)
		{
            if (!irNeedsToBeStopped)
                return;

            isPressed = false;
			
            // Example: after StartTimer(2000), a release at 500 ms shows the dialog and the tick
            // at 2000 ms stops IR. A release at 3000 ms finds the flag already cleared by the
            // tick, so IR is stopped here.
            if (durationTimerAlive)
			{
				if (ShowDialog != null)
				{
					ShowDialog(this,(EventArgs)e);
				}
			}
			else
			{
				if (StopIr != null)
				{
					StopIr(this,(EventArgs)e);
				}
			}
		}

		private void timerproc(Object obj , EventArgs e)
		{
			timer.Enabled = false;
			durationTimerAlive = false;
			// If the button is still held, the tick does nothing more and the later mouse up stops
			// IR.
			if (!isPressed)
			{
				if (StopIr != null)
				{
					StopIr(this, e);
				}
				
				if (EndDialog != null)
				{
					EndDialog(this, e);
				}
			}

		} // Timer Proc
		
		public int TimerValue
		{
			get
			{
				return timer.Interval;
			}
			set
			{
				timer.Interval = value;
			}
		}

		public void StartTimer(int msec)
		{
			
			// Zero or negative durations are ignored and the timer stays off.
			if (msec > 0)
			{
				timer.Interval = msec;
				timer.Enabled = true;
				durationTimerAlive = true;			
			}
			
		}

		public void Reset()
		{
			timer.Stop();
			timer.Interval = 250;
			timer.Enabled = false;
			
			if (EndDialog != null)
			{
				EndDialog(this, new System.EventArgs());
			}
			
			isPressed = false;
			durationTimerAlive = false;
		}
	}
}
