using System;

namespace MaestroSimulatorFrontend
{
	/// <summary>
	/// Reads the command line into Preferences. Switches are a slash, a letter and, for most, a
	/// colon and a value:
	///   /G:dir      guest installation folder (holding bin\Appli.exe)
	///   /P:product  product name (TSU9600) or its config file name (product-TSU9600.conf)
	///   /U:file     user configuration file
	///   /E:feature  enable a guest feature, /D:feature disable one (both may repeat)
	///   /M:entry    a menu entry the caller wants offered (may repeat; every entry is offered)
	///   /Z:percent  start zoom, /F start in full screen, /C show the guest's console
	///   /?          print this list and quit
	/// Any other argument (one that is not a slash, a letter and a colon or its end) is the CF
	/// configuration file, so /home/user/ConfigEdit.bin is a file.
	/// </summary>
	class CommandLineParser
	{
		private const string Usage =
			"Usage: MaestroSimulatorFrontend [/G:guestdir] [/P:product] [/U:userconf] [/E:feature]... [/D:feature]...\n" +
			"       [/M:menuentry]... [/Z:zoom] [/F] [/C] [cffile]";

		/// <summary>
		/// Returns true when the program is to end without starting (after /?).
		/// </summary>
		/// <exception cref="AppException">On an unknown switch, a missing value or a second CF file.</exception>
		public static bool parse(string[] args, Preferences preferences)
		{
			foreach (string arg in args)
			{
				if (!arg.StartsWith("/") || (arg.Length > 2 && arg[2] != ':'))
				{
					if (preferences.CFFile != null)
					{
						throw new AppException("More than one configuration file: " + arg);
					}
					preferences.CFFile = arg;
					continue;
				}

				string name = arg.Length > 1 ? arg.Substring(1, 1).ToUpperInvariant() : "";
				bool hasValue = arg.Length > 3 && arg[2] == ':';
				string value = hasValue ? arg.Substring(3) : null;

				if (name == "?" && arg.Length == 2)
				{
					Console.WriteLine(Usage);
					return true;
				}
				if ((name == "F" || name == "C") && arg.Length == 2)
				{
					if (name == "F")
						preferences.FullScreen = true;
					else
						preferences.GuestShowConsole = true;
					continue;
				}
				if (!hasValue || "GPUEDMZ".IndexOf(name) < 0)
				{
					throw new AppException("Unknown option " + arg + "\n" + Usage);
				}

				switch (name)
				{
					case "G":
						preferences.GuestInstallDir = value;
						break;
					case "P":
						preferences.Product = value;
						break;
					case "U":
						preferences.UserConfPath = value;
						break;
					case "E":
						preferences.AddEnable(value);
						break;
					case "D":
						preferences.AddDisable(value);
						break;
					case "M":
						// The editor names the menu entries it wants offered; all are offered.
						break;
					case "Z":
						int zoom;
						if (!int.TryParse(value, out zoom) || zoom <= 0)
						{
							throw new AppException("Bad zoom " + arg);
						}
						preferences.Zoom = zoom;
						break;
				}
			}
			return false;
		}
	}
}
