using System;
using MaestroSimulatorFrontend.GUI;

namespace MaestroSimulatorFrontend
{
	/// <summary>
	/// The running front end: the session with the guest, the main window, and the actions its
	/// menus ask for.
	/// </summary>
	public class Application
	{
		private Preferences preferences;
		private SimSession simSession;
		private MainForm mainForm;

		internal Application(Preferences preferences)
		{
			this.preferences = preferences;
		}

		internal Preferences Preferences
		{
			get { return preferences; }
		}

		public SimSession SimSession
		{
			get { return simSession; }
		}

		internal MainForm MainForm
		{
			get { return mainForm; }
		}

		/// <summary>
		/// Builds the session and the main window (which starts the guest), applies the start
		/// zoom and full screen, and runs the window until it closes; the guest is stopped then.
		/// </summary>
		public void Run()
		{
			simSession = new SimSession(this);
			try
			{
				mainForm = new MainForm(this);
				mainForm.ApplyZoom(preferences.Zoom / 100.0f);
				mainForm.Shown += new EventHandler(mainForm_Shown);
				System.Windows.Forms.Application.Run(mainForm);
			}
			finally
			{
				simSession.Dispose();
			}
		}

		private void mainForm_Shown(object sender, EventArgs e)
		{
			// Once only: going full screen shows the window again.
			mainForm.Shown -= new EventHandler(mainForm_Shown);
			if (preferences.FullScreen)
			{
				mainForm.ToggleFullScreen();
			}
		}

		public void ExecGuiAction(GuiActions action)
		{
			try
			{
				switch (action)
				{
					case GuiActions.Exit:
						mainForm.Close();
						break;
					case GuiActions.Fullscreen:
						mainForm.ToggleFullScreen();
						break;
					case GuiActions.View50:
						mainForm.ApplyZoom(0.5f);
						break;
					case GuiActions.View100:
						mainForm.ApplyZoom(1.0f);
						break;
					case GuiActions.View200:
						mainForm.ApplyZoom(2.0f);
						break;
					case GuiActions.SaveScreenShot:
						mainForm.SaveScreenShot();
						break;
					case GuiActions.ResetDevice:
						simSession.ResetDevice();
						break;
					case GuiActions.ResetDeviceWithProntoScript:
						simSession.ResetDeviceWithProntoScript();
						break;
					case GuiActions.ResetDeviceWithoutProntoScript:
						simSession.ResetDeviceWithoutProntoScript();
						break;
					case GuiActions.GotoCalibrationMode:
						simSession.GotoCalibrationMode();
						break;
					case GuiActions.GotoDiagnosticsMode:
						simSession.GotoDiagnosticsMode();
						break;
					case GuiActions.ProntoScriptConsole:
						mainForm.ShowProntoScriptConsole();
						break;
					case GuiActions.About:
						mainForm.ShowAboutBox();
						break;
					case GuiActions.ProntoScriptDebugger:
						new ProntoScriptDebugger.DebuggerForm(preferences.CFFile).Show();
						break;
					default:
						mainForm.ShowMessageBox("This function is not available.");
						break;
				}
			}
			catch (AppException e)
			{
				mainForm.ShowMessageBox("ERROR: " + e.Message);
			}
		}
	}
}
