/*
 * Main window of a simulator frontend: it hosts a PanelControl that shows the device and its
 * simulated LCD, feeds the panel's touch, motion, rotation and hard-key events into the
 * SimSession, and pushes each new frame buffer from the session back into the panel. Main-menu and
 * context-menu clicks become GuiActions passed to the Application, which calls back into the
 * internal methods such as ApplyZoom, ToggleFullScreen, SaveScreenShot and
 * ShowProntoScriptConsole. Control.Scale is relative, so the form tracks the absolute zoom it has
 * applied and derives each rescale factor from it. Only the constructor taking an Application sets
 * app and simSession, which the handlers use.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace MaestroSimulatorFrontend.GUI
{
	public class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// True between entering and leaving full screen in ToggleFullScreen; picks which branch
		/// runs and lets Escape toggle only while it is set.
		/// </summary>
		private bool fullScreenMode;
		/// <summary>
		/// Window left and top saved on entering full screen and restored on leaving it.
		/// </summary>
		private Point normalScreenPosition;
		/// <summary>
		/// Absolute scale, set in ApplyProduct, at which the panel fills the primary screen along
		/// its tighter dimension.
		/// </summary>
		private float fullScreenAbsoluteZoom;

		/// <summary>
		/// Scale the panel currently has relative to the size it had when ApplyProduct last ran.
		/// ApplyZoom divides by it, so it must match the panel's real scale; full screen leaves it
		/// unchanged so leaving can scale back by current over full-screen zoom.
		/// </summary>
		private float currentAbsoluteZoom = 1.0f;
		/// <summary>
		/// Defaults of 640 by 480 are replaced by the product's display size in ApplyProduct;
		/// screenshots use these.
		/// </summary>
		private int nativeLCDWidth = 640;
		private int nativeLCDHeight = 480;

		private System.ComponentModel.IContainer components;
		private MaestroProducts.ProductInfo productInfo;

		private SimSession simSession;
		private Preferences preferences;
		private Application app;

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItemFile;
        private System.Windows.Forms.MenuItem menuItemExit;
        private System.Windows.Forms.MenuItem menuItemView;
        private System.Windows.Forms.MenuItem menuItemFullscreen;
        private System.Windows.Forms.MenuItem menuItem____Fullscreen;
        private System.Windows.Forms.MenuItem menuItemHelp;
        private System.Windows.Forms.MenuItem menuItemAbout;
		private MaestroControls.PanelControl panelControl1;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem contextMenuItem____Fullscreen;
		private System.Windows.Forms.MenuItem contextMenuItem____About;
		private System.Windows.Forms.MenuItem contextMenuItem____ResetToggleProntoScript;
		private System.Windows.Forms.MenuItem contextMenuItemView;
		private System.Windows.Forms.MenuItem contextMenuItemFullscreen;
        private System.Windows.Forms.MenuItem contextMenuItemView50;
        private System.Windows.Forms.MenuItem contextMenuItemView100;
        private System.Windows.Forms.MenuItem contextMenuItemView200;
		private System.Windows.Forms.MenuItem contextMenuItemPanel;
		private System.Windows.Forms.MenuItem contextMenuItemResetDevice;
		private System.Windows.Forms.MenuItem contextMenuItemResetWithProntoScript;
		private System.Windows.Forms.MenuItem contextMenuItemResetWithoutProntoScript;
		private System.Windows.Forms.MenuItem contextMenuItemGotoCalibrationMode;
		private System.Windows.Forms.MenuItem contextMenuItemGotoDiagnosticsMode;
		private System.Windows.Forms.MenuItem contextMenuItemTools;
		private System.Windows.Forms.MenuItem contextMenuItemExit;
		private System.Windows.Forms.MenuItem contextMenuItemAbout;
		private System.Windows.Forms.MenuItem contextMenuItem____Tools;
		private System.Windows.Forms.MenuItem menuItemPanel;
		private System.Windows.Forms.MenuItem menuItemTools;
		private System.Windows.Forms.MenuItem menuItemResetDevice;
		private System.Windows.Forms.MenuItem menuItemResetWithProntoScript;
		private System.Windows.Forms.MenuItem menuItemResetWithoutProntoScript;
		private System.Windows.Forms.MenuItem menuItemGotoCalibrationMode;
		private System.Windows.Forms.MenuItem menuItemGotoDiagnosticsMode;
		private System.Windows.Forms.MenuItem menuItemProntoScriptConsole;
		private System.Windows.Forms.MenuItem menuItemProntoScriptDebugger;
        private System.Windows.Forms.MenuItem menuItem____ResetToggleProntoScript;
        private System.Windows.Forms.MenuItem menuItem____ResetDevice;
        private System.Windows.Forms.MenuItem menuItemView200;
        private System.Windows.Forms.MenuItem menuItemView100;
        private System.Windows.Forms.MenuItem menuItemView50;
		/// <summary>
		/// Created once in the parameterless constructor, reused for every ShowDialog and disposed
		/// in Dispose.
		/// </summary>
		private AboutForm aboutForm;
		/// <summary>
		/// Null while no console is open; created on demand and reset to null by its Closed
		/// handler.
		/// </summary>
		private ProntoScriptConsoleForm prontoScriptConsoleForm;
		private System.Windows.Forms.MenuItem menuItemSaveScreenShot;
        private System.Windows.Forms.MenuItem menuItem____View;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private System.Windows.Forms.MenuItem contextMenuItem____ResetDevice;
		private System.Windows.Forms.MenuItem contextMenuItemSaveScreenShot;
		private System.Windows.Forms.MenuItem contextMenuItem____SaveScreenShot;
		private System.Windows.Forms.MenuItem contextMenuItemProntoScriptConsole;
		private System.Windows.Forms.MenuItem contextMenuItemProntoScriptDebugger;

		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			aboutForm = new AboutForm();
		}

		/// <summary>
		/// Chains to the parameterless constructor first so the designer controls and aboutForm
		/// exist before the product is applied. The session is started last; an AppException from
		/// Start is shown in a message box and construction still completes.
		/// </summary>
		public MainForm(Application app)
			: this()
		{
			this.app = app;

			simSession = app.SimSession;
			simSession.VideoUpdate += new System.EventHandler(Update_Video);

			preferences = app.Preferences;

			// Batches the layout caused by resizing and rescaling the panel in ApplyProduct.
			SuspendLayout();

			panelControl1.SetVideoHQ(true);
			ApplyProduct(MaestroProducts.ProductInfo.GetProduct(preferences.Product));

			ResumeLayout(false);

			try
			{
				simSession.Start();
			}
			catch (AppException e)
			{
				MessageBox.Show(this, "ERROR: " + e.Message);
			}
		}

		/// <summary>
		/// Wraps the session's frame buffer as a 16-bit RGB565 image of the native LCD size and
		/// saves it; the fixed stride of 1280 bytes equals 640 pixels times 2 bytes per pixel.
		/// </summary>
		private void DoSaveScreenShot(string filename)
		{
			IntPtr scan0 = simSession.Scan0;

			Image image = new Bitmap(nativeLCDWidth, nativeLCDHeight, 1280, System.Drawing.Imaging.PixelFormat.Format16bppRgb565, scan0);
			image.Save(filename);
		}

        /// <summary>
        /// Makes the client area exactly the panel's size; called after every rescale so the window
        /// wraps the panel.
        /// </summary>
        private void FitToControl()
        {
			ClientSize = panelControl1.Size;
        }

		/// <summary>
		/// Turns an absolute zoom into the relative factor Scale needs. Example: from 1.0 to 2.0
		/// the factor is 2; from 2.0 to 0.5 it is 0.25. Scrolling back to the origin first puts the
		/// panel at 0,0, so scaling its location keeps it there.
		/// </summary>
		internal void ApplyZoom(float newAbsoluteZoom)
		{
			SuspendLayout();

			AutoScrollPosition = new Point(0, 0);

			SizeF relativeZoom = new SizeF(
				newAbsoluteZoom / currentAbsoluteZoom,
				newAbsoluteZoom / currentAbsoluteZoom);

			panelControl1.Scale(relativeZoom);
			FitToControl();

			currentAbsoluteZoom = newAbsoluteZoom;

			ResumeLayout();
		}

		/// <summary>
		/// Loads the product description and applies its title, icon, native LCD size and product
		/// to the panel and about box, then computes the full-screen zoom and treats the panel's
		/// resulting size as zoom 1.
		/// </summary>
		private void ApplyProduct(MaestroProducts.Product product)
		{
			productInfo = MaestroProducts.ProductInfo.GetProductInfo(product);
			Text = productInfo.ApplicationName;
			Icon icon = productInfo.Icon;

			nativeLCDWidth = productInfo.DisplayWidthInRealLife;
			nativeLCDHeight = productInfo.DisplayHeightInRealLife;

			panelControl1.MaestroProduct = product;
			aboutForm.MaestroProduct = product;

			Icon = icon;

			// The console may already be open; it gets the new icon too.
			if (prontoScriptConsoleForm != null)
			{
				prontoScriptConsoleForm.Icon = icon;
			}

			FitToControl();

			// Compares the aspect ratio of the whole form with that of the primary screen, but
			// divides by the panel's size. Example: form 425 by 646 (ratio 0.66) against a 1920 by
			// 1080 screen (ratio 1.78) takes the height branch, giving 1080 / 646, about 1.67.
			if ((float)Width / Height > (float)Screen.PrimaryScreen.Bounds.Width / Screen.PrimaryScreen.Bounds.Height)
			{
				// screen is more wide then full screen mode selected
				fullScreenAbsoluteZoom = (float)Screen.PrimaryScreen.Bounds.Width / panelControl1.Width;
			}
			else
			{
				// screen is more height then full screen mode selected
				fullScreenAbsoluteZoom = (float)Screen.PrimaryScreen.Bounds.Height / panelControl1.Height;
			}

			// Resetting before the call makes the factor 1/1, so the panel is not rescaled but is
			// fitted and scrolled to the origin.
			currentAbsoluteZoom = 1.0f;
			ApplyZoom(1.0f);
		}

		internal void ShowMessageBox(string text)
		{
			MessageBox.Show(this, text);
		}

		internal void ShowMessageBox(string text, string caption)
		{
			MessageBox.Show(this, text, caption);
		}

		internal void ShowAboutBox()
		{
			aboutForm.ShowDialog(this);
		}

		/// <summary>
		/// Creates the console only when none exists, otherwise reuses it; both paths show it and
		/// bring it to the front.
		/// </summary>
		internal void ShowProntoScriptConsole()
		{
			if (prontoScriptConsoleForm == null)
			{
				prontoScriptConsoleForm = new ProntoScriptConsoleForm(simSession);
				prontoScriptConsoleForm.Icon = Icon;
				prontoScriptConsoleForm.Closed += new EventHandler(prontoScriptConsoleForm_Closed);
			}
			prontoScriptConsoleForm.Show();
			prontoScriptConsoleForm.BringToFront();
		}

		/// <summary>
		/// Saves only when the dialog returns OK, letting the session write the image at the native
		/// LCD size.
		/// </summary>
		internal void SaveScreenShot()
		{
			if (DialogResult.OK == saveFileDialog1.ShowDialog(this))
			{
				string filename = saveFileDialog1.FileName;

				if (filename != null)
				{
					simSession.SaveScreenShot(filename, nativeLCDWidth, nativeLCDHeight);
				}
			}
		}

		/// <summary>
		/// Entering full screen puts a FullScreenForm behind this borderless, menu-less form,
		/// scales the whole form by full-screen over current zoom and centres it. Leaving restores
		/// menus, border and position and scales by the inverse. Example: current 1.0, full 1.67
		/// scales by 1.67 going in and by about 0.6 coming out.
		/// </summary>
		internal void ToggleFullScreen()
		{
			SuspendLayout();

			if (!fullScreenMode)
			{
				AutoScrollPosition = new Point(0, 0);

				FullScreenForm form = new FullScreenForm();

				// Making the backdrop the owner keeps this form above it while both are shown.
				Owner = form;

				normalScreenPosition.X = Left;
				normalScreenPosition.Y = Top;

				Hide();

				FormBorderStyle = FormBorderStyle.None;
				Menu = null;

				FitToControl();

				// this must be before setting left & top, otherwise scaling sets it back
				ContextMenu = null;

				Scale(new SizeF(
					fullScreenAbsoluteZoom / currentAbsoluteZoom,
					fullScreenAbsoluteZoom / currentAbsoluteZoom));

				AutoScrollPosition = new Point(0, 0);

				// Centres the panel on the primary screen. Example: screen 1920 wide, panel 710
				// wide gives 960 minus 355, so 605; a panel wider than the screen would go
				// negative and is clamped to 0.
				int newLeft = Screen.PrimaryScreen.Bounds.Width/2 - panelControl1.Width/2;
				int newTop = Screen.PrimaryScreen.Bounds.Height/2 - panelControl1.Height/2;

				if (newLeft < 0) newLeft = 0;
				if (newTop < 0) newTop = 0;
				
				Left = newLeft;
				Top = newTop;
				Width = panelControl1.Width;
				Height = panelControl1.Height;

				// The backdrop is shown before this form so this form appears on top.
				form.Show();
				base.Show();

				fullScreenMode = true;

				// Subscribing on the backdrop lets F11 and Escape work when the backdrop has
				// focus.
				form.KeyUp += new KeyEventHandler(MainForm_KeyUp);
			}
			else
			{
				// The backdrop is read from Owner before Owner is cleared, since it is closed
				// afterwards.
				Form form = Owner;

				Hide();

				Owner = null;

				Menu = mainMenu1;
				ContextMenu = contextMenu1;
				form.Close();

				FormBorderStyle = FormBorderStyle.FixedSingle;
				Left = normalScreenPosition.X;
				Top = normalScreenPosition.Y;

				// Inverse of the factor used on entry, bringing the panel back to
				// currentAbsoluteZoom.
				Scale(new SizeF(
					currentAbsoluteZoom / fullScreenAbsoluteZoom,
					currentAbsoluteZoom / fullScreenAbsoluteZoom));
				FitToControl();

				base.Show();

				fullScreenMode = false;
			}

			ResumeLayout();
		}

		/// <summary>
		/// Runs on the session's VideoUpdate event and passes the current frame buffer pointer to
		/// the panel.
		/// </summary>
		private void Update_Video(object sender, EventArgs e)
		{
			IntPtr scan0 = simSession.Scan0;
			panelControl1.UpdateVideo(scan0);
		}

        /// <summary>
        /// Single handler for every main-menu item: the sender is matched by reference and mapped
        /// to a GuiActions value, and any sender not listed is reported as Unimplemented.
        /// </summary>
        private void menuItem_Click(object sender, EventArgs e)
        {
			if (sender == menuItemExit)
				app.ExecGuiAction(GuiActions.Exit);

			else if (sender == menuItemFullscreen)
				app.ExecGuiAction(GuiActions.Fullscreen);

			else if (sender == menuItemView50)
				app.ExecGuiAction(GuiActions.View50);

			else if (sender == menuItemView100)
				app.ExecGuiAction(GuiActions.View100);

			else if (sender == menuItemView200)
				app.ExecGuiAction(GuiActions.View200);

			else if (sender == menuItemSaveScreenShot)
				app.ExecGuiAction(GuiActions.SaveScreenShot);

			else if (sender == menuItemResetDevice)
				app.ExecGuiAction(GuiActions.ResetDevice);
            
			else if (sender == menuItemResetWithProntoScript)
				app.ExecGuiAction(GuiActions.ResetDeviceWithProntoScript);

			else if (sender == menuItemResetWithoutProntoScript)
				app.ExecGuiAction(GuiActions.ResetDeviceWithoutProntoScript);

			else if (sender == menuItemGotoCalibrationMode)
				app.ExecGuiAction(GuiActions.GotoCalibrationMode);

			else if (sender == menuItemGotoDiagnosticsMode)
				app.ExecGuiAction(GuiActions.GotoDiagnosticsMode);

			else if (sender == menuItemProntoScriptConsole)
				app.ExecGuiAction(GuiActions.ProntoScriptConsole);

			else if (sender == menuItemProntoScriptDebugger)
				app.ExecGuiAction(GuiActions.ProntoScriptDebugger);            

			else if (sender == menuItemAbout)
				app.ExecGuiAction(GuiActions.About);

			else
				app.ExecGuiAction(GuiActions.Unimplemented);
		}

		/// <summary>
		/// Context-menu counterpart of menuItem_Click, with the same mapping and the same
		/// Unimplemented fallback.
		/// </summary>
		private void contextMenuItem_Click(object sender, EventArgs e)
		{
			if (sender == contextMenuItemExit)
				app.ExecGuiAction(GuiActions.Exit);

			else if (sender == contextMenuItemFullscreen)
				app.ExecGuiAction(GuiActions.Fullscreen);

			else if (sender == contextMenuItemView50)
				app.ExecGuiAction(GuiActions.View50);

			else if (sender == contextMenuItemView100)
				app.ExecGuiAction(GuiActions.View100);

			else if (sender == contextMenuItemView200)
				app.ExecGuiAction(GuiActions.View200);

			else if (sender == contextMenuItemSaveScreenShot)
				app.ExecGuiAction(GuiActions.SaveScreenShot);

			else if (sender == contextMenuItemResetDevice)
				app.ExecGuiAction(GuiActions.ResetDevice);
            
			else if (sender == contextMenuItemResetWithProntoScript)
				app.ExecGuiAction(GuiActions.ResetDeviceWithProntoScript);

			else if (sender == contextMenuItemResetWithoutProntoScript)
				app.ExecGuiAction(GuiActions.ResetDeviceWithoutProntoScript);

			else if (sender == contextMenuItemGotoCalibrationMode)
				app.ExecGuiAction(GuiActions.GotoCalibrationMode);

			else if (sender == contextMenuItemGotoDiagnosticsMode)
				app.ExecGuiAction(GuiActions.GotoDiagnosticsMode);

			else if (sender == contextMenuItemProntoScriptConsole)
				app.ExecGuiAction(GuiActions.ProntoScriptConsole);

			else if (sender == contextMenuItemAbout)
				app.ExecGuiAction(GuiActions.About);

			else
				app.ExecGuiAction(GuiActions.Unimplemented);
		}

		/// <summary>
		/// Clearing the reference makes the next ShowProntoScriptConsole build a new console.
		/// </summary>
		private void prontoScriptConsoleForm_Closed(object sender, EventArgs e)
		{
			prontoScriptConsoleForm = null;
		}

		/// <summary>
		/// Panel events are declared with plain EventArgs, so the specific type is recovered with
		/// as and any other type is ignored.
		/// </summary>
		private void panelControl1_PanelHardKey(object sender, EventArgs e)
		{
			MaestroControls.PanelHardKeyEventArgs eventArgs = e as MaestroControls.PanelHardKeyEventArgs;
			if (eventArgs != null)
			{
				MaestroPanel.HardKey hardKey = eventArgs.HardKey;
				bool press = eventArgs.Press;

				simSession.SendHardkeyEvent(press, hardKey);
			}
		}

		/// <summary>
		/// Forwards the press or release state and the touch coordinates unchanged to the session.
		/// </summary>
		private void panelControl1_PanelTouch(object sender, EventArgs e)
		{
			MaestroControls.PanelTouchEventArgs eventArgs = e as MaestroControls.PanelTouchEventArgs;
			if (eventArgs != null)
			{
				int x = eventArgs.X;
				int y = eventArgs.Y;
				bool press = eventArgs.Press;

				simSession.SendTouchscreenEvent(press, x, y);
			}
		}

		private void panelControl1_PanelMotion(object sender, EventArgs e)
		{
			MaestroControls.PanelMotionEventArgs eventArgs = e as MaestroControls.PanelMotionEventArgs;
			if (eventArgs != null)
			{
				int x = eventArgs.X;
				int y = eventArgs.Y;

				simSession.SendMotionEvent(x, y);
			}
		}

		/// <summary>
		/// Forwards only the rotation delta to the session.
		/// </summary>
		private void panelControl1_PanelRotation(object sender, EventArgs e)
		{
			MaestroControls.PanelRotationEventArgs eventArgs = e as MaestroControls.PanelRotationEventArgs;
			if (eventArgs != null)
			{
				int delta = eventArgs.Delta;

				simSession.SendRotationEvent(delta);
			}
		}
        /// <summary>
        /// F11 toggles full screen either way; Escape only leaves it. KeyData includes modifiers,
        /// so Shift+F11 does not match. Handles this form's KeyUp, which KeyPreview lets see keys
        /// meant for child controls, and the backdrop's KeyUp.
        /// </summary>
        private void MainForm_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
			if (e.KeyData == Keys.F11 ||
				(fullScreenMode && e.KeyData == Keys.Escape))
			{
				ToggleFullScreen();
			}
		}

		/// <summary>
		/// Tells the panel when this window loses activation.
		/// </summary>
		private void MainForm_Deactivate(object sender, System.EventArgs e)
		{
			panelControl1.DeActivate();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
			this.menuItemFile = new System.Windows.Forms.MenuItem();
			this.menuItemExit = new System.Windows.Forms.MenuItem();
			this.menuItemView = new System.Windows.Forms.MenuItem();
			this.menuItemFullscreen = new System.Windows.Forms.MenuItem();
			this.menuItem____Fullscreen = new System.Windows.Forms.MenuItem();
			this.menuItemView50 = new System.Windows.Forms.MenuItem();
			this.menuItemView100 = new System.Windows.Forms.MenuItem();
			this.menuItemView200 = new System.Windows.Forms.MenuItem();
			this.menuItem____View = new System.Windows.Forms.MenuItem();
			this.menuItemSaveScreenShot = new System.Windows.Forms.MenuItem();
			this.menuItemPanel = new System.Windows.Forms.MenuItem();
			this.menuItemResetDevice = new System.Windows.Forms.MenuItem();
			this.menuItem____ResetDevice = new System.Windows.Forms.MenuItem();
			this.menuItemResetWithProntoScript = new System.Windows.Forms.MenuItem();
			this.menuItemResetWithoutProntoScript = new System.Windows.Forms.MenuItem();
			this.menuItem____ResetToggleProntoScript = new System.Windows.Forms.MenuItem();
			this.menuItemGotoCalibrationMode = new System.Windows.Forms.MenuItem();
			this.menuItemGotoDiagnosticsMode = new System.Windows.Forms.MenuItem();
			this.menuItemTools = new System.Windows.Forms.MenuItem();
			this.menuItemProntoScriptConsole = new System.Windows.Forms.MenuItem();
			this.menuItemProntoScriptDebugger = new System.Windows.Forms.MenuItem();
			this.menuItemHelp = new System.Windows.Forms.MenuItem();
			this.menuItemAbout = new System.Windows.Forms.MenuItem();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.contextMenuItemView = new System.Windows.Forms.MenuItem();
			this.contextMenuItemFullscreen = new System.Windows.Forms.MenuItem();
			this.contextMenuItem____Fullscreen = new System.Windows.Forms.MenuItem();
			this.contextMenuItemSaveScreenShot = new System.Windows.Forms.MenuItem();
			this.contextMenuItem____SaveScreenShot = new System.Windows.Forms.MenuItem();
			this.contextMenuItemView50 = new System.Windows.Forms.MenuItem();
			this.contextMenuItemView100 = new System.Windows.Forms.MenuItem();
			this.contextMenuItemView200 = new System.Windows.Forms.MenuItem();
			this.contextMenuItemPanel = new System.Windows.Forms.MenuItem();
			this.contextMenuItemResetDevice = new System.Windows.Forms.MenuItem();
			this.contextMenuItem____ResetDevice = new System.Windows.Forms.MenuItem();
			this.contextMenuItemResetWithProntoScript = new System.Windows.Forms.MenuItem();
			this.contextMenuItemResetWithoutProntoScript = new System.Windows.Forms.MenuItem();
			this.contextMenuItem____ResetToggleProntoScript = new System.Windows.Forms.MenuItem();
			this.contextMenuItemGotoCalibrationMode = new System.Windows.Forms.MenuItem();
			this.contextMenuItemGotoDiagnosticsMode = new System.Windows.Forms.MenuItem();
			this.contextMenuItemTools = new System.Windows.Forms.MenuItem();
			this.contextMenuItemProntoScriptConsole = new System.Windows.Forms.MenuItem();
			this.contextMenuItemProntoScriptDebugger = new System.Windows.Forms.MenuItem();
			this.contextMenuItem____Tools = new System.Windows.Forms.MenuItem();
			this.contextMenuItemAbout = new System.Windows.Forms.MenuItem();
			this.contextMenuItem____About = new System.Windows.Forms.MenuItem();
			this.contextMenuItemExit = new System.Windows.Forms.MenuItem();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.panelControl1 = new MaestroControls.PanelControl();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemFile,
            this.menuItemView,
            this.menuItemPanel,
            this.menuItemTools,
            this.menuItemHelp});
			// 
			// menuItemFile
			// 
			this.menuItemFile.Index = 0;
			this.menuItemFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemExit});
			this.menuItemFile.Text = "&File";
			// 
			// menuItemExit
			// 
			this.menuItemExit.Index = 0;
			this.menuItemExit.Text = "E&xit";
			this.menuItemExit.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItemView
			// 
			this.menuItemView.Index = 1;
			this.menuItemView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemFullscreen,
            this.menuItem____Fullscreen,
            this.menuItemView50,
            this.menuItemView100,
            this.menuItemView200,
            this.menuItem____View,
            this.menuItemSaveScreenShot});
			this.menuItemView.Text = "&View";
			// 
			// menuItemFullscreen
			// 
			this.menuItemFullscreen.Index = 0;
			this.menuItemFullscreen.Text = "&Full Screen";
			this.menuItemFullscreen.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItem____Fullscreen
			// 
			this.menuItem____Fullscreen.Index = 1;
			this.menuItem____Fullscreen.Text = "-";
			// 
			// menuItemView50
			// 
			this.menuItemView50.Index = 2;
			this.menuItemView50.Text = "View &50%";
			this.menuItemView50.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItemView100
			// 
			this.menuItemView100.Index = 3;
			this.menuItemView100.Text = "View &100%";
			this.menuItemView100.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItemView200
			// 
			this.menuItemView200.Index = 4;
			this.menuItemView200.Text = "View &200%";
			this.menuItemView200.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItem____View
			// 
			this.menuItem____View.Index = 5;
			this.menuItem____View.Text = "-";
			// 
			// menuItemSaveScreenShot
			// 
			this.menuItemSaveScreenShot.Index = 6;
			this.menuItemSaveScreenShot.Text = "&Save Screenshot...";
			this.menuItemSaveScreenShot.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItemPanel
			// 
			this.menuItemPanel.Index = 2;
			this.menuItemPanel.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemResetDevice,
            this.menuItem____ResetDevice,
            this.menuItemResetWithProntoScript,
            this.menuItemResetWithoutProntoScript,
            this.menuItem____ResetToggleProntoScript,
            this.menuItemGotoCalibrationMode,
            this.menuItemGotoDiagnosticsMode});
			this.menuItemPanel.Text = "Panel";
			// 
			// menuItemResetDevice
			// 
			this.menuItemResetDevice.Index = 0;
			this.menuItemResetDevice.Text = "Reset Device";
			this.menuItemResetDevice.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItem____ResetDevice
			// 
			this.menuItem____ResetDevice.Index = 1;
			this.menuItem____ResetDevice.Text = "-";
			// 
			// menuItemResetWithProntoScript
			// 
			this.menuItemResetWithProntoScript.Index = 2;
			this.menuItemResetWithProntoScript.Text = "Reset with ProntoScript";
			this.menuItemResetWithProntoScript.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItemResetWithoutProntoScript
			// 
			this.menuItemResetWithoutProntoScript.Index = 3;
			this.menuItemResetWithoutProntoScript.Text = "Reset without ProntoScript";
			this.menuItemResetWithoutProntoScript.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItem____ResetToggleProntoScript
			// 
			this.menuItem____ResetToggleProntoScript.Index = 4;
			this.menuItem____ResetToggleProntoScript.Text = "-";
			// 
			// menuItemGotoCalibrationMode
			// 
			this.menuItemGotoCalibrationMode.Index = 5;
			this.menuItemGotoCalibrationMode.Text = "Goto Calibration Mode";
			this.menuItemGotoCalibrationMode.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItemGotoDiagnosticsMode
			// 
			this.menuItemGotoDiagnosticsMode.Index = 6;
			this.menuItemGotoDiagnosticsMode.Text = "Goto Diagnostics Mode";
			this.menuItemGotoDiagnosticsMode.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItemTools
			// 
			this.menuItemTools.Index = 3;
			this.menuItemTools.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemProntoScriptConsole,
            this.menuItemProntoScriptDebugger});
			this.menuItemTools.Text = "Tools";
			// 
			// menuItemProntoScriptConsole
			// 
			this.menuItemProntoScriptConsole.Index = 0;
			this.menuItemProntoScriptConsole.Text = "ProntoScript Console";
			this.menuItemProntoScriptConsole.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItemProntoScriptDebugger
			// 
			this.menuItemProntoScriptDebugger.Index = 1;
			this.menuItemProntoScriptDebugger.Text = "ProntoScript Debugger";
			this.menuItemProntoScriptDebugger.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItemHelp
			// 
			this.menuItemHelp.Index = 4;
			this.menuItemHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemAbout});
			this.menuItemHelp.Text = "&Help";
			// 
			// menuItemAbout
			// 
			this.menuItemAbout.Index = 0;
			this.menuItemAbout.Text = "&About";
			this.menuItemAbout.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.contextMenuItemView,
            this.contextMenuItemPanel,
            this.contextMenuItemTools,
            this.contextMenuItem____Tools,
            this.contextMenuItemAbout,
            this.contextMenuItem____About,
            this.contextMenuItemExit});
			// 
			// contextMenuItemView
			// 
			this.contextMenuItemView.Index = 0;
			this.contextMenuItemView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.contextMenuItemFullscreen,
            this.contextMenuItem____Fullscreen,
            this.contextMenuItemSaveScreenShot,
            this.contextMenuItem____SaveScreenShot,
            this.contextMenuItemView50,
            this.contextMenuItemView100,
            this.contextMenuItemView200});
			this.contextMenuItemView.Text = "&View";
			// 
			// contextMenuItemFullscreen
			// 
			this.contextMenuItemFullscreen.Index = 0;
			this.contextMenuItemFullscreen.Text = "Full Screen";
			this.contextMenuItemFullscreen.Click += new System.EventHandler(this.contextMenuItem_Click);
			// 
			// contextMenuItem____Fullscreen
			// 
			this.contextMenuItem____Fullscreen.Index = 1;
			this.contextMenuItem____Fullscreen.Text = "-";
			// 
			// contextMenuItemSaveScreenShot
			// 
			this.contextMenuItemSaveScreenShot.Index = 2;
			this.contextMenuItemSaveScreenShot.Text = "&Save Screenshot...";
			this.contextMenuItemSaveScreenShot.Click += new System.EventHandler(this.contextMenuItem_Click);
			// 
			// contextMenuItem____SaveScreenShot
			// 
			this.contextMenuItem____SaveScreenShot.Index = 3;
			this.contextMenuItem____SaveScreenShot.Text = "-";
			// 
			// contextMenuItemView50
			// 
			this.contextMenuItemView50.Index = 4;
			this.contextMenuItemView50.Text = "View &50%";
			this.contextMenuItemView50.Click += new System.EventHandler(this.contextMenuItem_Click);
			// 
			// contextMenuItemView100
			// 
			this.contextMenuItemView100.Index = 5;
			this.contextMenuItemView100.Text = "View &100%";
			this.contextMenuItemView100.Click += new System.EventHandler(this.contextMenuItem_Click);
			// 
			// contextMenuItemView200
			// 
			this.contextMenuItemView200.Index = 6;
			this.contextMenuItemView200.Text = "View &200%";
			this.contextMenuItemView200.Click += new System.EventHandler(this.contextMenuItem_Click);
			// 
			// contextMenuItemPanel
			// 
			this.contextMenuItemPanel.Index = 1;
			this.contextMenuItemPanel.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.contextMenuItemResetDevice,
            this.contextMenuItem____ResetDevice,
            this.contextMenuItemResetWithProntoScript,
            this.contextMenuItemResetWithoutProntoScript,
            this.contextMenuItem____ResetToggleProntoScript,
            this.contextMenuItemGotoCalibrationMode,
            this.contextMenuItemGotoDiagnosticsMode});
			this.contextMenuItemPanel.Text = "Panel";
			// 
			// contextMenuItemResetDevice
			// 
			this.contextMenuItemResetDevice.Index = 0;
			this.contextMenuItemResetDevice.Text = "Reset Device";
			this.contextMenuItemResetDevice.Click += new System.EventHandler(this.contextMenuItem_Click);
			// 
			// contextMenuItem____ResetDevice
			// 
			this.contextMenuItem____ResetDevice.Index = 1;
			this.contextMenuItem____ResetDevice.Text = "-";
			// 
			// contextMenuItemResetWithProntoScript
			// 
			this.contextMenuItemResetWithProntoScript.Index = 2;
			this.contextMenuItemResetWithProntoScript.Text = "Reset with ProntoScript";
			this.contextMenuItemResetWithProntoScript.Click += new System.EventHandler(this.contextMenuItem_Click);
			// 
			// contextMenuItemResetWithoutProntoScript
			// 
			this.contextMenuItemResetWithoutProntoScript.Index = 3;
			this.contextMenuItemResetWithoutProntoScript.Text = "Reset without ProntoScript";
			this.contextMenuItemResetWithoutProntoScript.Click += new System.EventHandler(this.contextMenuItem_Click);
			// 
			// contextMenuItem____ResetToggleProntoScript
			// 
			this.contextMenuItem____ResetToggleProntoScript.Index = 4;
			this.contextMenuItem____ResetToggleProntoScript.Text = "-";
			// 
			// contextMenuItemGotoCalibrationMode
			// 
			this.contextMenuItemGotoCalibrationMode.Index = 5;
			this.contextMenuItemGotoCalibrationMode.Text = "Goto Calibration Mode";
			this.contextMenuItemGotoCalibrationMode.Click += new System.EventHandler(this.contextMenuItem_Click);
			// 
			// contextMenuItemGotoDiagnosticsMode
			// 
			this.contextMenuItemGotoDiagnosticsMode.Index = 6;
			this.contextMenuItemGotoDiagnosticsMode.Text = "Goto Diagnostics Mode";
			this.contextMenuItemGotoDiagnosticsMode.Click += new System.EventHandler(this.contextMenuItem_Click);
			// 
			// contextMenuItemTools
			// 
			this.contextMenuItemTools.Index = 2;
			this.contextMenuItemTools.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.contextMenuItemProntoScriptConsole});
			this.contextMenuItemTools.Text = "Tools";
			// 
			// contextMenuItemProntoScriptConsole
			// 
			this.contextMenuItemProntoScriptConsole.Index = 0;
			this.contextMenuItemProntoScriptConsole.Text = "ProntoScript Console";
			this.contextMenuItemProntoScriptConsole.Click += new System.EventHandler(this.contextMenuItem_Click);
			// 
			// contextMenuItem____Tools
			// 
			this.contextMenuItem____Tools.Index = 3;
			this.contextMenuItem____Tools.Text = "-";
			// 
			// contextMenuItemAbout
			// 
			this.contextMenuItemAbout.Index = 4;
			this.contextMenuItemAbout.Text = "&About";
			this.contextMenuItemAbout.Click += new System.EventHandler(this.contextMenuItem_Click);
			// 
			// contextMenuItem____About
			// 
			this.contextMenuItem____About.Index = 5;
			this.contextMenuItem____About.Text = "-";
			// 
			// contextMenuItemExit
			// 
			this.contextMenuItemExit.Index = 6;
			this.contextMenuItemExit.Text = "E&xit";
			this.contextMenuItemExit.Click += new System.EventHandler(this.contextMenuItem_Click);
			// 
			// saveFileDialog1
			// 
			this.saveFileDialog1.DefaultExt = "png";
			this.saveFileDialog1.Filter = "PNG files|*.png|All files|*.*";
			this.saveFileDialog1.Title = "Save Screenshot";
			// 
			// panelControl1
			// 
			this.panelControl1.BackColor = System.Drawing.Color.Transparent;
			this.panelControl1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panelControl1.BackgroundImage")));
			this.panelControl1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.panelControl1.ForeColor = System.Drawing.Color.White;
			this.panelControl1.Location = new System.Drawing.Point(0, 0);
			this.panelControl1.LocationForMaxi = new System.Drawing.Point(0, 0);
			this.panelControl1.LocationForMidi = new System.Drawing.Point(0, 0);
			this.panelControl1.LocationForMini = new System.Drawing.Point(0, 0);
			this.panelControl1.LocationForMili = new System.Drawing.Point(0, 0);
			this.panelControl1.MaestroProduct = MaestroProducts.Product.TSU9400;
			this.panelControl1.Name = "panelControl1";
			this.panelControl1.Size = new System.Drawing.Size(425, 646);
			this.panelControl1.SizeForMaxi = new System.Drawing.Size(547, 350);
			this.panelControl1.SizeForMidi = new System.Drawing.Size(717, 442);
			this.panelControl1.SizeForMini = new System.Drawing.Size(392, 920);
			this.panelControl1.SizeForMili = new System.Drawing.Size(423, 1175);
			this.panelControl1.TabIndex = 0;
			this.panelControl1.PanelRotation += new System.EventHandler(this.panelControl1_PanelRotation);
			this.panelControl1.PanelTouch += new System.EventHandler(this.panelControl1_PanelTouch);
			this.panelControl1.PanelMotion += new System.EventHandler(this.panelControl1_PanelMotion);
			this.panelControl1.PanelHardKey += new System.EventHandler(this.panelControl1_PanelHardKey);
			// 
			// MainForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.AutoScroll = true;
			this.BackColor = System.Drawing.Color.White;
			this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
			this.ClientSize = new System.Drawing.Size(591, 560);
			this.ContextMenu = this.contextMenu1;
			this.Controls.Add(this.panelControl1);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.Name = "MainForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Deactivate += new System.EventHandler(this.MainForm_Deactivate);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyUp);
			this.ResumeLayout(false);
        }
        #endregion

		/// <summary>
		/// Besides the designer components, disposes the about box and any open console, which are
		/// not in the components container.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
				if (aboutForm != null)
				{
					aboutForm.Dispose();
				}
				if (prontoScriptConsoleForm != null)
				{
					prontoScriptConsoleForm.Dispose();
				}
			}
			base.Dispose(disposing);
		}
	}
}
