/*
 * Feeds switch arrays to CommandLineParser.parse, mostly through SessionTests.Parse, which also
 * asserts that parse returned false. The tests then check the Preferences fields each switch
 * fills, or the AppException a bad list raises.
 */
using System.Linq;
using MaestroSimulatorFrontend;
using Xunit;

namespace Simulator.Tests
{
	public class CommandLineTests
	{
		[Fact]
		public void TheEditorsSimulateSwitchesFillThePreferences()
		{
			// As 013 Project.DoLaunchSimulator passes them (abridged).
			Preferences preferences = SessionTests.Parse(
				"/G:C:\\Sim\\appli-win32", "/P:TSU9600", "/U:C:\\Sim\\Simulator.conf", "C:\\Temp\\ConfigEdit.bin",
				"/D:initialcalibration", "/E:prontoscript", "/E:irhandling", "/D:usb", "/M:fullscreen", "/M:psconsole");

			Assert.Equal("C:\\Sim\\appli-win32", preferences.GuestInstallDir);
			Assert.Equal("TSU9600", preferences.Product);
			Assert.Equal("C:\\Sim\\Simulator.conf", preferences.UserConfPath);
			Assert.Equal("C:\\Temp\\ConfigEdit.bin", preferences.CFFile);
			Assert.Equal(new[] { "prontoscript", "irhandling" }, preferences.EnableArgs);
			// DisableArgs holds six entries ahead of those from /D, so only the tail is compared.
			Assert.Equal(new[] { "initialcalibration", "usb" }, preferences.DisableArgs.Skip(6));
			Assert.Equal(50, preferences.Zoom);
			// /M:fullscreen leaves FullScreen false; the next test sets it with /F.
			Assert.False(preferences.FullScreen);
		}

		[Fact]
		public void StartSwitchesAndPathsAreToldApart()
		{
			Preferences preferences = SessionTests.Parse("/Z:200", "/F", "/C", "/home/user/ConfigEdit.bin");
			Assert.Equal(200, preferences.Zoom);
			Assert.True(preferences.FullScreen);
			Assert.True(preferences.GuestShowConsole);
			Assert.Equal("/home/user/ConfigEdit.bin", preferences.CFFile);

			// /? makes parse return true, so it is called directly instead of through Parse.
			Assert.True(CommandLineParser.parse(new[] { "/?" }, new Preferences()));
		}

		[Fact]
		public void WrongSwitchesAreRefused()
		{
			AppException e = Assert.Throws<AppException>(() => CommandLineParser.parse(new[] { "/X:foo" }, new Preferences()));
			Assert.StartsWith("Unknown option /X:foo", e.Message);
			// A switch that needs a value fails without one, as do a zoom that is not a number and
			// a second file path.
			Assert.Throws<AppException>(() => CommandLineParser.parse(new[] { "/G" }, new Preferences()));
			Assert.Throws<AppException>(() => CommandLineParser.parse(new[] { "/Z:none" }, new Preferences()));
			Assert.Throws<AppException>(() => CommandLineParser.parse(new[] { "a.bin", "b.bin" }, new Preferences()));
		}
	}
}
