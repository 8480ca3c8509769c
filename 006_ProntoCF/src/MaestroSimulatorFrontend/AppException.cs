using System;

namespace MaestroSimulatorFrontend
{
	/// <summary>
	/// An error the user can act on (bad switch, missing guest); Startup shows its message.
	/// </summary>
	public class AppException : Exception
	{
		public AppException(string message)
			: base(message)
		{
		}
	}
}
