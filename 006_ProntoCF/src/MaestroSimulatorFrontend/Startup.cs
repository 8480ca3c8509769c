/*
 * Builds default Preferences, lets CommandLineParser fill them from the arguments, and runs the
 * Application unless the parser returns true. An AppException reports only its message after
 * "ERROR: ", while any other exception reports its full text; each goes to standard error and a
 * message box.
 */
using System;

namespace MaestroSimulatorFrontend
{
	/// <summary>
	/// Contains the application's startup logic and provides basic top-level exception handling.
	/// </summary>
	internal sealed class Startup
	{
		private Startup()
		{
		}

		private static void ShowError(string message)
		{
			Console.Error.WriteLine(message);
			System.Windows.Forms.MessageBox.Show(message);
		}

		[STAThread]
		private static void Main(string[] args)
		{
			try
			{
				Preferences preferences = new Preferences();
				bool quit = CommandLineParser.parse(args, preferences);

				if (!quit)
				{
					Application app = new Application(preferences);
					app.Run();
				}
			}
			catch (AppException e)
			{
				ShowError("ERROR: " + e.Message);
			}
			catch (Exception e)
			{
				ShowError(e.ToString());
			}
		}
	}
}
