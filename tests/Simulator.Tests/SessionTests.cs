/*
 * Starts the front end's session against a fresh temporary guest folder holding Appli.exe, and
 * checks what reaches the guest by the trace lines it sends back. StartSession parses the switches
 * with the guest folder appended, creates the Application and SimSession, hooks the trace and
 * frame events and starts the session. WaitForTraces then polls the collected lines until a
 * condition holds or 15 seconds pass. Events arrive off the test thread, so the line list is
 * locked and the frame count is changed with Interlocked.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using MaestroIPC;
using MaestroPanel;
using MaestroSimulatorFrontend;
using Xunit;

namespace Simulator.Tests
{
	/// <summary>
	/// The front end as Startup joins it: switches into Preferences, an Application, its session
	/// with the guest stand-in (stubs/Appli) started from a guest folder.
	/// </summary>
	public class SessionTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance per test, so each test gets its own folder.
		/// </summary>
		private readonly GuestFolder guest = new GuestFolder();
		private readonly string guestDir;
		private readonly List<string> traces = new List<string>();
		private SimSession session;
		private int frames;

		public SessionTests()
		{
			guestDir = guest.Dir;
		}

		public void Dispose()
		{
			// Null when a test never created a session; StartWithoutGuestFolderFails sets it even
			// though Start throws.
			if (session != null)
			{
				session.Dispose();
			}
			guest.Dispose();
		}

		internal static Preferences Parse(params string[] args)
		{
			Preferences preferences = new Preferences();
			// parse returns true for /?, so false is required for a run to go on.
			Assert.False(CommandLineParser.parse(args, preferences));
			return preferences;
		}

		internal SimSession StartSession(params string[] args)
		{
			List<string> all = new List<string>(args);
			// Appended last, so every session runs the guest from this folder.
			all.Add("/G:" + guestDir);
			Application app = new Application(Parse(all.ToArray()));
			session = new SimSession(app);
			session.VideoUpdate += delegate { Interlocked.Increment(ref frames); };
			session.MessageReceived += delegate(object sender, EventArgs e)
			{
				lock (traces)
				{
					// One message can carry several lines; empty pieces from trailing newlines are
					// dropped.
					traces.AddRange(((PSDebugEventArgs) e).Message.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
				}
			};
			session.Start();
			return session;
		}

		/// <summary>
		/// Calls done under the lock every 50 ms. On timeout it returns the lines collected so far
		/// instead of throwing, so the caller's asserts show what was missing.
		/// </summary>
		internal string[] WaitForTraces(Func<List<string>, bool> done)
		{
			DateTime end = DateTime.Now.AddSeconds(15);
			while (DateTime.Now < end)
			{
				lock (traces)
				{
					if (done(traces))
					{
						return traces.ToArray();
					}
				}
				Thread.Sleep(50);
			}
			lock (traces)
			{
				return traces.ToArray();
			}
		}

		[Fact]
		public void StartShowsGuestFrameAndCarriesInputBothWays()
		{
			StartSession("/P:TSU9600", "/E:prontoscript", "/D:tcpsocket", "config.bin");

			string[] got = WaitForTraces(t => t.Exists(l => l.StartsWith("Appli:")) && frames > 0);
			string greeting = Array.Find(got, l => l.StartsWith("Appli:"));
			Assert.Contains("TSU9600", greeting);
			Assert.Contains("-E prontoscript", greeting);
			Assert.Contains("-D tcpsocket", greeting);
			Assert.Contains("config \"config.bin\"", greeting);
			// Exactly one frame by the time both the greeting and a frame have been seen.
			Assert.Equal(1, frames);
			// The guest stand-in draws a blank (white) RGB565 frame.
			Assert.Equal(unchecked((short) 0xFFFF), System.Runtime.InteropServices.Marshal.ReadInt16(session.Scan0, 1278 + 479 * 1280));

			session.SendTouchscreenEvent(true, 10, 20);
			session.SendMotionEvent(30, 40);
			session.SendHardkeyEvent(true, HardKey.Firm1);
			session.SendRotationEvent(-3);
			got = WaitForTraces(t => t.Contains("rotation -3"));
			// SkipWhile drops the greeting and anything before the first touch line; Firm1 shows
			// in the trace as key 4.
			Assert.Equal(new string[] { "touch press 10,20", "motion 30,40", "key press 4", "rotation -3" },
				got.SkipWhile(l => !l.StartsWith("touch")));

			// Switching print traces off reaches the guest, which then stays quiet.
			session.PSDebugMask.ShowPrint = false;
			session.SendHardkeyEvent(false, HardKey.Firm1);
			session.PSDebugMask.ShowPrint = true;
			// Waits for mask 1 after the rotation line, which is the turn-on sent after the
			// release, before checking that the release left no trace.
			got = WaitForTraces(t => t.LastIndexOf("psdebug mask 1") > t.IndexOf("rotation -3"));
			Assert.DoesNotContain("key release 4", got);
		}

		[Fact]
		public void ResetWithoutAndWithProntoScriptRestartsTheGuest()
		{
			// The product is given as a conf file name, and the greeting shows the bare product
			// name.
			StartSession("/P:product-TSU9400.conf");
			WaitForTraces(t => t.Exists(l => l.StartsWith("Appli:")));

			session.ResetDeviceWithoutProntoScript();
			string[] got = WaitForTraces(t => t.FindAll(l => l.StartsWith("Appli:")).Count == 2);
			string second = Array.FindAll(got, l => l.StartsWith("Appli:"))[1];
			Assert.StartsWith("Appli: TSU9400,", second);
			Assert.Contains("-D prontoscript", second);
			// A reset without ProntoScript swaps -E for -D.
			Assert.DoesNotContain("-E prontoscript", second);

			// Each reset waits for the new guest's first words, so no guest is stopped mid-start.
			session.ResetDevice();
			WaitForTraces(t => t.FindAll(l => l.StartsWith("Appli:")).Count == 3);
			session.ResetDeviceWithProntoScript();
			got = WaitForTraces(t => t.FindAll(l => l.StartsWith("Appli:")).Count == 4);
			string[] greetings = Array.FindAll(got, l => l.StartsWith("Appli:"));
			// A plain reset keeps the -D of the reset before it, and the reset with ProntoScript
			// brings back -E.
			Assert.Contains("-D prontoscript", greetings[2]);
			Assert.Contains("-E prontoscript", greetings[3]);
			Assert.DoesNotContain("-D prontoscript", greetings[3]);
		}

		[Fact]
		public void CalibrationAndDiagnosticsHoldTheirKeyCombinations()
		{
			StartSession("/P:TSU9600");
			WaitForTraces(t => t.Exists(l => l.StartsWith("Appli:")));

			session.GotoCalibrationMode();
			session.GotoDiagnosticsMode();
			// Each mode presses three keys, then releases them in the same order, so the two modes
			// give 12 key lines that differ only in the third key.
			string[] got = WaitForTraces(t => t.FindAll(l => l.StartsWith("key")).Count == 12);
			Assert.Equal(new string[] {
				"key press 1", "key press 31", "key press 4", "key release 1", "key release 31", "key release 4",
				"key press 1", "key press 31", "key press 5", "key release 1", "key release 31", "key release 5" },
				Array.FindAll(got, l => l.StartsWith("key")));
		}

		[Fact]
		public void ScreenShotSavesThePanelFrameAsPng()
		{
			StartSession("/P:TSU9600");
			WaitForTraces(t => frames > 0);
			// Offset 2 * 10 + 20 * 1280 is the pixel at x 10, y 20, and the value is red in
			// RGB565, as the saved PNG must show.
			System.Runtime.InteropServices.Marshal.WriteInt16(session.Scan0, 2 * 10 + 20 * 1280, unchecked((short) 0xF800));

			string file = Path.Combine(guestDir, "shot.png");
			session.SaveScreenShot(file, 640, 480);
			using (Bitmap shot = new Bitmap(file))
			{
				Assert.Equal(ImageFormat.Png, shot.RawFormat);
				Assert.Equal(new Size(640, 480), shot.Size);
				Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), shot.GetPixel(10, 20).ToArgb());
				// The far corner keeps the guest's white, so the whole frame was saved and not
				// only the written pixel.
				Assert.Equal(Color.White.ToArgb(), shot.GetPixel(639, 479).ToArgb());
			}
		}

		[Fact]
		public void StartWithoutGuestFolderFails()
		{
			Application app = new Application(Parse("/G:" + Path.Combine(guestDir, "missing")));
			// Assigned before Start, so Dispose still cleans the session up when Start throws.
			session = new SimSession(app);
			AppException e = Assert.Throws<AppException>(() => session.Start());
			Assert.Equal("Guest installation directory does not exist.", e.Message);
		}
	}

	/// <summary>
	/// A guest installation folder holding the guest stand-in as bin/Appli.exe.
	/// </summary>
	sealed class GuestFolder : IDisposable
	{
		/// <summary>
		/// A GUID in N format gives 32 hex digits without dashes, so each instance gets its own
		/// folder name.
		/// </summary>
		public readonly string Dir = Path.Combine(Path.GetTempPath(), "simtest" + Guid.NewGuid().ToString("N"));

		public GuestFolder()
		{
			Directory.CreateDirectory(Path.Combine(Dir, "bin"));
			// Appli.exe is copied from the test output folder.
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Appli.exe"), Path.Combine(Dir, "bin", "Appli.exe"));
		}

		public void Dispose()
		{
			// Recursive, so files written there during a test, such as shot.png, are deleted too.
			Directory.Delete(Dir, true);
		}
	}
}
