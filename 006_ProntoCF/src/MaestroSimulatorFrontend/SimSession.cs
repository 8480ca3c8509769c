using System;
using System.Diagnostics;
using System.Windows.Forms;

using MaestroPanel;
using MaestroIPC;
using System.Drawing;
using System.Drawing.Imaging;

using ProntoScriptDebugger;
using System.IO;

namespace MaestroSimulatorFrontend {
	/// <summary>
	/// Models a simulator session with the guest, maintaining the state of managed resources
	/// for inter-process communication between the host and the guest.
	/// </summary>
	public class SimSession : IDisposable
	{
		/// <summary>
		/// Control events are sent only in Running. Stop passes through Stopping so the Exited
		/// handler can tell a requested exit from an unexpected one.
		/// </summary>
		public enum State
		{
			Stopped = 0,
			Starting,
			Running,
			Crashed,
			Stopping
		}

		public SimSession(Application app)
		{
			preferences = app.Preferences;
			sessionState = State.Stopped;

			psdebugMask = new PSDebugMask((byte) 1);
			psdebugMask.MaskChange += new System.EventHandler(psdebugMask_MaskChange);

			guestProcess = new Process();
			// Exited is raised only while EnableRaisingEvents is true, and then on a thread-pool
			// thread, not the UI thread.
			guestProcess.Exited += new System.EventHandler(guestProcess_Exited);
			guestProcess.EnableRaisingEvents = true;

			controlEventSender = new ControlEventSender();

			videoReceiver = new VideoReceiver();
			videoReceiver.VideoUpdate += new EventHandler(videoReceiver_VideoUpdate);

			psdebugReceiver = new PSDebugReceiver();
			psdebugReceiver.MessageReceived += new EventHandler(psdebugReceiver_MessageReceived);
		}

		/// <summary>
		/// Write-only; Start reads it when building the guest arguments, so a change takes effect
		/// on the next Start and persists across later resets.
		/// </summary>
		public bool ProntoScriptEnabled {
			set {
				prontoScriptEnabled = value;
			}
		}

		/// <summary>
		/// Returns a pointer to the guest's frame buffer.
		/// </summary>
		public IntPtr Scan0
		{
			get { return videoReceiver.Scan0; }
		}

		/// <summary>
		/// Contains the PSDebug trace settings for the simulated guest.
		/// </summary>
		public PSDebugMask PSDebugMask
		{
			get { return psdebugMask; }
		}

		/// <summary>
		/// Starts the session by initializing all connections to the guest's IPC channels,
		/// executing the simulated guest, and then waiting for the guest to connect.
		/// </summary>
		/// <exception cref="AppException">If the session cannot be started.</exception>
		public void Start()
		{
			// Get the guest installation dir.
			string installDir = preferences.GuestInstallDir;
			if (String.IsNullOrEmpty(installDir))
			{
				throw new AppException("No guest installation directory specified.");
			}

			// Check that the guest installation dir exists.
			if (!Directory.Exists(installDir))
			{
				throw new AppException("Guest installation directory does not exist.");
			}

			// Shutdown if we're already running.
			Stop();
			sessionState = State.Starting;

			// Start all IPC channels.
			controlEventSender.Start();
			videoReceiver.Start();
			psdebugReceiver.Start();

			// Start the guest up in the desired configuration.
			ProcessStartInfo processInfo = new ProcessStartInfo();
			processInfo.WorkingDirectory = Path.Combine(installDir, "bin");
			processInfo.FileName = Path.GetFullPath(Path.Combine(installDir, "bin", "Appli.exe"));

			if (preferences.GuestShowConsole)
			{
				processInfo.CreateNoWindow = false;
				processInfo.UseShellExecute = true;
			}
			else
			{
				processInfo.CreateNoWindow = true;
				processInfo.UseShellExecute = false;
			}

			// Suffixing every pipe and object name with this process's id keeps concurrent front
			// ends apart; with id 4242 the debug pipe is \\.\pipe\psdebug4242 and the frame buffer
			// msffb4242.
			int id = Process.GetCurrentProcess().Id;
			processInfo.Arguments = "-c " + preferences.Product + " -p \\\\.\\pipe\\psdebug" + id + " -r \\\\.\\pipe\\msfcontrol" + id + " -v msfsignal" + id + " -a msfack" + id + " -m msffb" + id;

			// -E prontoscript goes before the user's -E/-D flags and -D prontoscript after them;
			// console and psdebug are always enabled because debug output arrives over the psdebug
			// pipe.
			if (prontoScriptEnabled) {
				processInfo.Arguments += " -E prontoscript";
			}
			processInfo.Arguments += " -E console -E psdebug";

			foreach (string v in preferences.EnableArgs)
			{
				processInfo.Arguments += " -E " + v;
			}
			foreach (string v in preferences.DisableArgs)
			{
				processInfo.Arguments += " -D " + v;
			}
			if (!prontoScriptEnabled) {
				processInfo.Arguments += " -D prontoscript";
			}

			if (preferences.CFFile != null)
			{
				// Quoted so a path with spaces stays one argument.
				processInfo.Arguments += " \"" + preferences.CFFile + "\"";
			}
			else
			{
				// Messages are echoed to UI console rather than appli.exe dos console.
				// Without following statement, there dos't show any system.print() output for the user.
				processInfo.Arguments += " \"\"";
			}
			guestProcess.StartInfo = processInfo;
			guestProcess.Start();

			// Wait patiently for the guest to connect.
			if (!guestProcess.HasExited)
			{
				// Blocks the calling thread until the guest connects to the control channel.
				controlEventSender.WaitForClient();
				sessionState = State.Running;

				// Sync settings.
				SendPSDebugChange();
			}
		}

		/// <summary>
		/// Occurs when the session has received an update from the guest's LCD display.
		/// </summary>
		/// <remarks>
		/// <para>
		/// The frame buffer can be read directly from the <see cref="Scan0" /> memory location
		/// whenever this event is signalled without danger of data races.
		/// </para>
		/// <para>
		/// This event is signalled from an asynchronous thread.  If a UI-thread event handler
		/// is required, it should make use of <see cref="Control.BeginInvoke" />.
		/// </para>
		/// </remarks>
		public event EventHandler VideoUpdate;

		/// <summary>
		/// Occurs when the session has received a print message from the guest.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This event is signalled from an asynchronous thread.  If a UI-thread event handler
		/// is required, it should make use of <see cref="Control.BeginInvoke" />.
		/// </para>
		/// </remarks>
		public event EventHandler MessageReceived;

		#region Control events

		/// <summary>
		/// Sends a motion control event to the guest.
		/// </summary>
		/// <remarks>
		/// The session must be running.
		/// </remarks>
		/// <param name="x">The X coordinate, absolute, in guest coordinates</param>
		/// <param name="y">The Y coordinate, absolute, in guest coordinates</param>
		public void SendMotionEvent(int x, int y)
		{
			// Events are silently dropped unless Running. Coordinates are cast unchecked to uint,
			// so -1 arrives as 4294967295.
			if (sessionState == State.Running)
			{
				controlEventSender.SendControlEvent(new MotionControlEvent((uint) x, (uint) y));
			}
		}

		/// <summary>
		/// Sends a touchscreen control event to the guest.
		/// </summary>
		/// <remarks>
		/// The session must be running.
		/// </remarks>
		/// <param name="press">True if the touchscreen was pressed, False otherwise</param>
		/// <param name="x">The X stylus position, absolute, in guest coordinates</param>
		/// <param name="y">The Y stylus position, absolute, in guest coordinates</param>
		public void SendTouchscreenEvent(bool press, int x, int y)
		{
			if (sessionState == State.Running)
			{
				controlEventSender.SendControlEvent(new TouchscreenControlEvent(press, (uint) x, (uint) y));
			}
		}

		/// <summary>
		/// Sends a hard key control event to the guest.
		/// </summary>
		/// <remarks>
		/// The session must be running.
		/// </remarks>
		/// <param name="press">True if the hard key was pressed, False otherwise</param>
		/// <param name="key">The identifier of the hard key that was pressed</param>
		public void SendHardkeyEvent(bool press, HardKey key)
		{
			if (sessionState == State.Running)
			{
				controlEventSender.SendControlEvent(new HardKeyControlEvent(press, key));
			}
		}

		/// <summary>
		/// Sends a rotation event to the guest.
		/// </summary>
		/// <remarks>
		/// The session must be running.
		/// </remarks>
		/// <param name="delta">The rotation increment</param>
		public void SendRotationEvent(int delta)
		{
			if (sessionState == State.Running)
			{
				controlEventSender.SendControlEvent(new RotationControlEvent(delta));
			}
		}
		#endregion // Control events

		/// <summary>
		/// Stops the session if it is running.
		/// </summary>
		/// <remarks>
		/// Terminates the guest, disconnects from all IPC channels, and deallocates resources
		/// allocated by <see cref="SimSession.Start" />.
		/// </remarks>
		public void Stop()
		{
			// stop video receiver in advance to prevent deadlock occuring when reset is requested.
			// see also "StateChange" function in application.cs, MaestroPanel settings.
			videoReceiver.Stop();

			if (sessionState != SimSession.State.Stopped) {
				// Set before Kill so guestProcess_Exited knows the exit was requested and shows no
				// error box.
				sessionState = State.Stopping;

				try
				{
					// Kill throws InvalidOperationException when the process already exited or was
					// never started; WaitForExit makes sure it is gone before its channels close.
					guestProcess.Kill();
					guestProcess.WaitForExit();
				}
				catch (System.InvalidOperationException)
				{
					// It's already closed, ignore.
				}

				psdebugReceiver.Stop();
				controlEventSender.Stop();

				sessionState = State.Stopped;
			}
		}

		/// <summary>
		/// Reset the device.
		/// </summary>
		internal void ResetDevice()
		{
			Program.Disconnect();

			Stop();
			Start();

			Program.Reconnect();
		}

		/// <summary>
		/// Reset the device, ignoring any saved ProntoScript.
		/// </summary>
		internal void ResetDeviceWithoutProntoScript()
		{
			Program.Disconnect();

			Stop();
			// Set between Stop and Start because Start reads it; it stays false for later plain
			// resets.
			ProntoScriptEnabled = false;
			Start();

			Program.Reconnect();
		}

		/// <summary>
		/// Reset the device with ProntoScript enabled.
		/// </summary>
		internal void ResetDeviceWithProntoScript()
		{
			Program.Disconnect();

			Stop();
			ProntoScriptEnabled = true;
			Start();

			Program.Reconnect();
		}

		/// <summary>
		/// emurate calibration mode.
		/// see also "GotoCalibration" function in application.cs
		/// </summary>
		internal void GotoCalibrationMode()
		{
			// All three keys are pressed before any is released, so the guest sees them held
			// together.
			SendHardkeyEvent(true, HardKey.Backlight);
			SendHardkeyEvent(true, HardKey.Menu);
			SendHardkeyEvent(true, HardKey.Firm1);

			SendHardkeyEvent(false, HardKey.Backlight);
			SendHardkeyEvent(false, HardKey.Menu);
			SendHardkeyEvent(false, HardKey.Firm1);
		}

		/// <summary>
		/// emurate diagnostics mode.
		/// see also "GotoDiagnostics" function in application.cs
		/// </summary>
		internal void GotoDiagnosticsMode()
		{
			SendHardkeyEvent(true, HardKey.Backlight);
			SendHardkeyEvent(true, HardKey.Menu);
			SendHardkeyEvent(true, HardKey.Firm2);

			SendHardkeyEvent(false, HardKey.Backlight);
			SendHardkeyEvent(false, HardKey.Menu);
			SendHardkeyEvent(false, HardKey.Firm2);
		}

		/// <summary>
		/// Save current screen shot to the specified file.
		/// Input file type is decided implicitly by the file extension.
		/// To use this function, PixelFormat should set to Format16bppRgb565 on the guest platform.
		/// see also "ScreenShot" in application.cs.
		/// </summary>
		internal void SaveScreenShot(string filename, int nativeLCDWidth, int nativeLCDHeight)
		{
			// Expands the guest frame buffer into a 32-bit bitmap, which every encoder takes. The frame
			// has a fixed stride of 1280 bytes: at 2 bytes per RGB565 pixel a row holds at most 640
			// pixels, so nativeLCDWidth must not exceed 640.
			Bitmap img = new Bitmap(nativeLCDWidth, nativeLCDHeight, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
			BitmapData data = img.LockBits(new Rectangle(0, 0, nativeLCDWidth, nativeLCDHeight), ImageLockMode.WriteOnly, img.PixelFormat);
			for (int y = 0; y < nativeLCDHeight; y++)
				for (int x = 0; x < nativeLCDWidth; x++)
				{
					int p = (ushort) System.Runtime.InteropServices.Marshal.ReadInt16(this.Scan0, y * 1280 + x * 2);
					System.Runtime.InteropServices.Marshal.WriteInt32(data.Scan0, y * data.Stride + x * 4,
						(p >> 11) * 255 / 31 << 16 | (p >> 5 & 63) * 255 / 63 << 8 | (p & 31) * 255 / 31);
				}
			img.UnlockBits(data);

			string ext = Path.GetExtension(filename).ToLowerInvariant();
			img.Save(filename, ext == ".bmp" ? ImageFormat.Bmp : ext == ".jpg" || ext == ".jpeg" ? ImageFormat.Jpeg
				: ext == ".gif" ? ImageFormat.Gif : ImageFormat.Png);
		}

		#region IDisposable implementation

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// A second call does nothing; SuppressFinalize keeps the finalizer from repeating the
			// teardown.
			if (!disposed)
			{
				Stop();

				if (guestProcess != null)
				{
					guestProcess.Dispose();
				}
				if (videoReceiver != null)
				{
					videoReceiver.Dispose();
				}
				if (controlEventSender != null)
				{
					controlEventSender.Dispose();
				}
				if (psdebugReceiver != null)
				{
					psdebugReceiver.Dispose();
				}

				disposed = true;
			}
		}

		~SimSession()
		{
			Dispose(false);
		}

		#endregion // IDisposable implementation

		#region Private methods

		private void guestProcess_Exited(object sender, System.EventArgs e)
		{
			// Any exit not started by Stop is reported as unexpected; either way all channels are
			// closed and the state returns to Stopped. Under Mono the event comes from a pool
			// thread and may arrive after Stop has returned (Stopped), or after the next Start
			// on this Process object (which then has not exited): that exit was requested.
			if (sessionState == State.Stopped || !guestProcess.HasExited)
			{
				return;
			}
			if (sessionState != State.Stopping)
			{
				MessageBox.Show("Unexpected simulator guest exit");
			}

			controlEventSender.Stop();
			videoReceiver.Stop();
			psdebugReceiver.Stop();
			sessionState = State.Stopped;
		}

		private void psdebugMask_MaskChange(object sender, System.EventArgs e)
		{
			SendPSDebugChange();
		}

		private void videoReceiver_VideoUpdate(object sender, System.EventArgs e)
		{
			// Null when nothing is subscribed.
			if (VideoUpdate != null)
			{
				VideoUpdate(this, e);
			}
		}

		private void psdebugReceiver_MessageReceived(object sender, System.EventArgs e)
		{
			if (MessageReceived != null)
			{
				MessageReceived(this, e);
			}
		}

		private void SendPSDebugChange()
		{
			// Sent on every mask change and once after connecting, whatever the session state.
			controlEventSender.SendControlEvent(new PSDebugControlEvent(psdebugMask));
		}

		#endregion // Private methods

		private State sessionState;
		private Process guestProcess;
		private Preferences preferences;
		private PSDebugMask psdebugMask;
		private VideoReceiver videoReceiver;
		private PSDebugReceiver psdebugReceiver;
		private ControlEventSender controlEventSender;
		private bool disposed = false;

		// true when ProntoScript is enabled in the guest
		private bool prontoScriptEnabled = true;
	}
}
