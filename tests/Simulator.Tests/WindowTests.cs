/*
 * Runs the WinForms front end in-process. The main-window test hooks Application.Idle so that GUI
 * actions run on the UI thread inside app.Run, records sizes and menus, then exits to end the
 * loop. The panel test raises mouse handlers by reflection and paints a frame. The console test
 * uses a live session from SessionTests and pumps messages until the guest's trace appears.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using MaestroControls;
using MaestroPanel;
using MaestroProducts;
using MaestroSimulatorFrontend;
using MaestroSimulatorFrontend.GUI;
using Xunit;

namespace Simulator.Tests
{
	public class WindowTests
	{
		[Fact]
		public void MainWindowZoomsGoesFullScreenAndBackAndExits()
		{
			using (GuestFolder guest = new GuestFolder())
			{
				MaestroSimulatorFrontend.Application app = new MaestroSimulatorFrontend.Application(SessionTests.Parse("/G:" + guest.Dir, "/P:TSU9600"));
				Size at50 = Size.Empty, at100 = Size.Empty, at200 = Size.Empty;
				Menu fullScreenMenu = null, normalMenu = null;
				FormBorderStyle fullScreenBorder = FormBorderStyle.Sizable;
				EventHandler onIdle = null;
				// Idle can fire before the main form exists, so the handler waits for it, then
				// unhooks itself at once so the sequence runs only once.
				onIdle = delegate
				{
					if (app.MainForm == null)
					{
						return;
					}
					System.Windows.Forms.Application.Idle -= onIdle;
					Control panel = app.MainForm.Controls.OfType<PanelControl>().Single();
					at50 = panel.Size;
					// Each size is read straight after its action, so the zoom change must have
					// resized the panel before ExecGuiAction returns.
					app.ExecGuiAction(GuiActions.View200);
					at200 = panel.Size;
					app.ExecGuiAction(GuiActions.View100);
					at100 = panel.Size;
					app.ExecGuiAction(GuiActions.Fullscreen);
					fullScreenMenu = app.MainForm.Menu;
					fullScreenBorder = app.MainForm.FormBorderStyle;
					app.ExecGuiAction(GuiActions.Fullscreen);
					normalMenu = app.MainForm.Menu;
					// Exit ends the message loop, so app.Run returns and the asserts below run.
					app.ExecGuiAction(GuiActions.Exit);
				};
				System.Windows.Forms.Application.Idle += onIdle;

				app.Run();

				// The designer's Midi size is zoom 100 %; the start zoom is 50 % (sizes round down).
				Assert.InRange(at50.Width, 358, 359);
				// A height of 442 at 100 % halves to 221 and doubles to 884; the width ranges
				// allow for rounding of a 100 % width of 716 or 717.
				Assert.Equal(221, at50.Height);
				Assert.InRange(at100.Width, 716, 717);
				Assert.Equal(442, at100.Height);
				Assert.InRange(at200.Width, 1432, 1434);
				Assert.Equal(884, at200.Height);
				Assert.Null(fullScreenMenu);
				Assert.Equal(FormBorderStyle.None, fullScreenBorder);
				Assert.NotNull(normalMenu);
			}
		}

		[Fact]
		public void PanelTurnsMouseIntoKeyAndTouchEventsAndShowsTheFrame()
		{
			using (PanelControl panel = new PanelControl())
			{
			// The same size as the 100 % panel in the main window test.
			panel.SizeForMidi = new Size(717, 442);
			panel.MaestroProduct = Product.TSU9600;
			System.Collections.Generic.List<EventArgs> events = new System.Collections.Generic.List<EventArgs>();
			panel.PanelHardKey += delegate(object sender, EventArgs e) { events.Add(e); };
			panel.PanelTouch += delegate(object sender, EventArgs e) { events.Add(e); };
			panel.PanelMotion += delegate(object sender, EventArgs e) { events.Add(e); };

			// The Firm1 button is found by its caption, and the display is the first child
			// control.
			Control firm1 = panel.Controls.Cast<Control>().Single(c => c.Text == "Firm1");
			Control display = panel.Controls[0];
			Mouse(firm1, "OnMouseDown", 1, 1);
			Mouse(firm1, "OnMouseUp", 1, 1);
			// The expected ranges show the display mapped to a 640 by 480 device, so the corner
			// press lands near 639,479 and the centre near x 320.
			Mouse(display, "OnMouseDown", display.Width - 1, display.Height - 1);
			Mouse(display, "OnMouseMove", display.Width / 2, display.Height / 2);
			Mouse(display, "OnMouseUp", display.Width / 2, display.Height / 2);

			// Five events, in order: key press, key release, touch press, motion, touch release.
			PanelHardKeyEventArgs press = (PanelHardKeyEventArgs) events[0], release = (PanelHardKeyEventArgs) events[1];
			Assert.True(press.Press && press.HardKey == HardKey.Firm1);
			Assert.False(release.Press);
			PanelTouchEventArgs touch = (PanelTouchEventArgs) events[2];
			Assert.True(touch.Press);
			Assert.InRange(touch.X, 630, 639);
			Assert.InRange(touch.Y, 470, 479);
			Assert.InRange(((PanelMotionEventArgs) events[3]).X, 319, 320);
			Assert.False(((PanelTouchEventArgs) events[4]).Press);

			// A pure red RGB565 frame, 1280 bytes a row.
			IntPtr frame = Marshal.AllocHGlobal(1280 * 480);
			try
			{
				for (int offset = 0; offset < 1280 * 480; offset += 2)
				{
					// Two bytes per pixel, 640 pixels a row, 480 rows.
					Marshal.WriteInt16(frame, offset, unchecked((short) 0xF800));
				}
				panel.UpdateVideo(frame);
			}
			finally
			{
				// Freed in finally whether or not UpdateVideo throws; the drawing below comes
				// after the buffer is gone.
				Marshal.FreeHGlobal(frame);
			}
			using (Bitmap shot = new Bitmap(display.Width, display.Height))
			{
				// DrawToBitmap paints the control without showing it, so the centre pixel tells
				// what UpdateVideo left on the display.
				display.DrawToBitmap(shot, new Rectangle(Point.Empty, display.Size));
				Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), shot.GetPixel(display.Width / 2, display.Height / 2).ToArgb());
			}
			}
		}

		private static void Mouse(Control control, string method, int x, int y)
		{
			// Calls the protected Control handler with a left-button single click, which raises
			// the control's own events without a real mouse.
			typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
		}

		[Fact]
		public void AboutShowsTheBrandOfTheProduct()
		{
			using (AboutForm about = new AboutForm())
			{
				about.MaestroProduct = Product.RC9001;
				Assert.Equal("About Wizz.it Ex Simulator", about.Text);
				Assert.Contains(about.Controls.Cast<Control>(), c => c.Text == "Copyright (c) Selbebex. All rights reserved.");
				about.MaestroProduct = Product.TSU9300;
				Assert.Contains(about.Controls.Cast<Control>(), c => c.Text == "Copyright (c) Zentevik. All rights reserved.");
			}
		}

		[Fact]
		public void ConsoleShowsGuestTracesSavesAndClears()
		{
			// Created outside xUnit, so its session and guest folder are disposed here in finally.
			SessionTests guest = new SessionTests();
			try
			{
				SimSession session = guest.StartSession("/P:TSU9600");
				using (ProntoScriptConsoleForm console = new ProntoScriptConsoleForm(session))
				{
					console.Show();
					TextBox text = console.Controls.OfType<TextBox>().Single();
					session.SendHardkeyEvent(true, HardKey.Home);
					DateTime end = DateTime.Now.AddSeconds(15);
					// Traces reach the box through the message loop, so DoEvents pumps it until
					// the Home key's trace shows or 15 seconds pass.
					while (!text.Text.Contains("key press 25") && DateTime.Now < end)
					{
						System.Windows.Forms.Application.DoEvents();
						Thread.Sleep(20);
					}
					// Lines in the box end with CR LF.
					Assert.Contains("key press 25\r\n", text.Text);

					MenuItem file = console.Menu.MenuItems[0];
					string saved = Path.GetTempFileName();
					// Called directly with a path instead of through the menu, and the written
					// file must equal the box text.
					typeof(ProntoScriptConsoleForm).GetMethod("DoSaveConsoleLog", BindingFlags.Instance | BindingFlags.NonPublic)
						.Invoke(console, new object[] { saved });
					Assert.Equal(text.Text, File.ReadAllText(saved));
					File.Delete(saved);

					// The first item of the first menu empties the box.
					file.MenuItems[0].PerformClick();
					Assert.Equal("", text.Text);
				}
			}
			finally
			{
				guest.Dispose();
			}
		}
	}
}
