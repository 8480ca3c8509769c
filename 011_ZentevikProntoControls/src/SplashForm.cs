namespace Zentevik.Pronto.Controls
{
    using System;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// Splash form class.
    /// </summary>
    public partial class SplashForm : Form
    {
        private static SplashForm splashForm;
        private TriggerOperation syncTriggerOperations;
        private TriggerOperation asyncTriggerOperations;
        private bool triggerOperationsCompleted;
        private bool triggerNotificationsCompleted;
        private bool triggerTimeoutCompleted;
        private uint totalTimeOut;
        private uint totalNotifications;
        private readonly object notificationLock = new object();

        /// <summary>
        /// Private constructor.
        /// </summary>
        private SplashForm()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// To get or set instance of the splash form.
        /// </summary>
        public static SplashForm Instance
        {
            get
            {
                if (splashForm == null)
                {
                    splashForm = new SplashForm();
                    splashForm.displayTimer.Interval = 2000;
                }

                return splashForm;
            }
        }

        /// <summary>
        /// To get or set the display time for splash form in milliseconds.
        /// </summary>
        public static int DefaultDisplayTime
        {
            get
            {
                return Instance.displayTimer.Interval;
            }

            set
            {
                Instance.displayTimer.Interval = value;
            }
        }

        /// <summary>
        /// To get or set the position of the status label to display status text.
        /// </summary>
        public static Point StatusLabelPosition
        {
            get
            {
                return Instance.labelStatus.Location;
            }

            set
            {
                Instance.labelStatus.Location = value;
            }
        }

        /// <summary>
        /// To get or set the size of the status label to display status text.
        /// </summary>
        public static Size StatusLabelSize
        {
            get
            {
                return Instance.labelStatus.Size;
            }

            set
            {
                Instance.labelStatus.Size = value;
            }
        }

        /// <summary>
        /// To get or set the foreground color of the status label to display status text.
        /// </summary>
        public static Color StatusLabelColor
        {
            get
            {
                return Instance.labelStatus.ForeColor;
            }

            set
            {
                Instance.labelStatus.ForeColor = value;
            }
        }

        /// <summary>
        /// To get or set the visibility of the status label to display status text.
        /// </summary>
        public static bool StatusLabelVisible
        {
            get
            {
                return Instance.labelStatus.Visible;
            }

            set
            {
                Instance.labelStatus.Visible = value;
            }
        }

        /// <summary>
        /// To get or set the text of the splash form.
        /// </summary>
        public static string StatusText
        {
            get
            {
                return Instance.Text;
            }

            set
            {
                Instance.Text = value;
            }
        }

        /// <summary>
        /// To get or set the background image of splash form.
        /// </summary>
        public static Image Background
        {
            get
            {
                return Instance.BackgroundImage;
            }

            set
            {
                Instance.BackgroundImage = value;
                if (value != null)
                {
                    // The form takes the image's size, so the image is drawn at its own scale.
                    Instance.Size = value.Size;
                }
            }
        }

        /// <summary>
        /// To display the splash form.
        /// </summary>
        public void Display()
        {
            // With nothing registered, only the display timer decides when the form closes.
            if ((this.syncTriggerOperations == null) && (this.asyncTriggerOperations == null))
            {
                // To ensure if no operation is registered close splash form.
                this.triggerOperationsCompleted = true;
                this.triggerNotificationsCompleted = true;
            }
            else
            {
                if (this.totalTimeOut > 0)
                {
                    // The summed timeouts replace the default interval rather than adding to it.
                    // For example, timeouts of 3000 and 1500 give 4500 ms, even if the default is
                    // 2000.
                    this.displayTimer.Interval = (int)this.totalTimeOut;
                }

                // When every asynchronous operation has a timeout, no callback is expected, so the
                // notification condition is met at once.
                if (this.totalNotifications == 0)
                {
                    this.triggerNotificationsCompleted = true;
                }

                Thread thread = new Thread(this.TriggerAllRegisteredOperations);
                // As a background thread, it does not keep the process alive if the application
                // exits during startup.
                thread.IsBackground = true;
                thread.Start();
            }

            this.displayTimer.Start();

            // This blocks until CheckAndCloseSplash closes the form.
            this.ShowDialog();

            // Resetting the state lets the singleton be displayed again with a fresh registration.
            // The interval goes back to 2000, so any DefaultDisplayTime set earlier must be set
            // again before the next Display.
            this.totalTimeOut = 0;
            this.totalNotifications = 0;
            this.displayTimer.Interval = 2000;

            this.triggerOperationsCompleted = false;
            this.triggerNotificationsCompleted = false;
            this.triggerTimeoutCompleted = false;

            this.syncTriggerOperations = null;
            this.asyncTriggerOperations = null;
        }

        /// <summary>
        /// To register operation for trigger.
        /// </summary>
        /// <param name="synchronous">
        /// To trigger this operation synchronously or asynchronously.
        /// True if this operation is synchronous, otherwise false.
        /// </param>
        /// <param name="triggerOperation">Trigger operation.</param>
        /// <param name="timeout">
        /// To indicate the timeout for this trigger operation.
        /// <item>
        /// If non-zero <see cref="RegisterOperation"/> assumes this operation wouldn't notify back either
        /// consume timeout or fail with error. If zero <see cref="RegisterOperation"/> assumes 
        /// this operation is expected to notify back. So <see cref="NotifyComplete"/> is passed as an argument.
        /// </item>
        /// 
        /// <item>
        /// For synchronous operations, this parameter will be unused, as
        /// <see cref="RegisterOperation"/> will have computer a timeout internally.
        /// </item>
        /// </param>
        public void Register(bool synchronous, TriggerOperation triggerOperation, uint timeout)
        {
            if (triggerOperation == null)
            {
                return;
            }

            if (synchronous)
            {
                // Any timeout passed with a synchronous operation is ignored.
                this.syncTriggerOperations += triggerOperation;
            }
            else
            {
                this.asyncTriggerOperations += triggerOperation;

                // A zero timeout means the operation will call notify itself, so it is counted as
                // a notification instead of adding time.
                if (timeout > 0)
                {
                    this.totalTimeOut += timeout;
                }
                else
                {
                    this.totalNotifications++;
                }
            }
        }

        /// <summary>
        /// To handle notifications for trigger operations.
        /// </summary>
        public void HandleNotifications()
        {
            // The guard stops surplus notifications from wrapping the unsigned count below zero.
            // Any extra call after zero calls the close check again.
            bool allNotified;
            lock (this.notificationLock)
            {
                if (this.totalNotifications > 0)
                {
                    this.totalNotifications--;
                }

                allNotified = this.totalNotifications == 0;
            }

            if (allNotified)
            {
                this.triggerNotificationsCompleted = true;

                // Notifications usually come from worker threads, so the close check is marshalled
                // to the UI thread.
                if (this.InvokeRequired)
                {
                    MethodInvoker method = this.CheckAndCloseSplash;
                    this.Invoke(method);
                }
                else
                {
                    this.CheckAndCloseSplash();
                }
            }
        }

        /// <summary>
        /// To set the status text to be displayed.
        /// </summary>
        /// <param name="NewStatusInfo">Status text.</param>
        public void SetStatusInfo(string NewStatusInfo)
        {
            this.labelStatus.Text = NewStatusInfo;
        }

        /// <summary>
        /// To trigger operation registered.
        /// </summary>
        private void TriggerAllRegisteredOperations()
        {
            // Only asynchronous operations receive HandleNotifications. They run first on this
            // thread and should return without waiting, so that their callbacks can arrive later
            // from their own threads.
            NotifyComplete notify = this.HandleNotifications;

            if (this.asyncTriggerOperations != null)
            {
                this.asyncTriggerOperations(notify);
            }

            if (this.syncTriggerOperations != null)
            {
                // Synchronous operations get a null notify, so they must not call it. They run one
                // after another on this thread, and triggerOperationsCompleted is set only after
                // the last one returns.
                notify = null;
                this.syncTriggerOperations(notify);
            }

            this.triggerOperationsCompleted = true;

            MethodInvoker method = this.CheckAndCloseSplash;

            // Close must run on the UI thread. If the handle does not exist yet, InvokeRequired is
            // false and the direct call changes nothing, because CheckAndCloseSplash also checks
            // IsHandleCreated.
            if (this.InvokeRequired)
            {
                this.Invoke(method);
            }
            else
            {
                this.CheckAndCloseSplash();
            }
        }

        /// <summary>
        /// To check for the completion of operations and close splash form appropriately.
        /// </summary>
        private void CheckAndCloseSplash()
        {
            // The form closes only when operations, notifications and the display timer have all
            // finished, so whichever of the three finishes last triggers the close.
            // IsHandleCreated keeps it from closing before ShowDialog has created the window; in
            // that case the later timer tick closes it.
            if (this.triggerOperationsCompleted && this.triggerNotificationsCompleted && this.triggerTimeoutCompleted && this.IsHandleCreated)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Display timer handler to close splash form.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event argument.</param>
        private void displayTimer_Tick(object sender, EventArgs e)
        {
            // Stopping the timer makes it fire only once per display.
            this.displayTimer.Stop();

            this.triggerTimeoutCompleted = true;

            this.CheckAndCloseSplash();
        }

        /// <summary>
        /// To handle painting of background image.
        /// </summary>
        /// <param name="e">Event argument.</param>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (this.BackgroundImage == null)
            {
                base.OnPaintBackground(e);
                return;
            }

            // Paint the background image...
            e.Graphics.DrawImage(this.BackgroundImage, new Rectangle(0, 0, this.Width, this.Height));
        }
    }
}
