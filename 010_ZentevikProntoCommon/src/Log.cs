/*
 * Static helpers write errors, exceptions, warnings and failed assertions to the console with a
 * stack trace. They also write them to the Windows event log under the application's product name
 * when the _PEP_DEBUG environment variable equals "1". Each write is wrapped so that a failure to
 * log is swallowed rather than thrown.
 */
using System;
using System.Windows.Forms;

namespace Zentevik.Pronto.Common
{
	public sealed class Log
	{
		/// <summary>
		/// The variable is read again on every call, so setting it while the process runs takes
		/// effect at the next log call.
		/// </summary>
		static string environmentVariable = "_PEP_DEBUG";

		public static void Error(string message)
		{
			try
			{
				string s = "ERROR: " + message + Environment.NewLine + " in " + Environment.StackTrace;
				Console.WriteLine(s);
				if ( Environment.GetEnvironmentVariable(environmentVariable) == "1" )
				{
					System.Diagnostics.EventLog.WriteEntry(Application.ProductName, s, System.Diagnostics.EventLogEntryType.Error);
				}
			}
			catch
			{}
		}

		public static void Exception(Exception e)
		{
			Exception("", e);
		}
		
		public static void Exception(string message, Exception e)
		{
			try
			{
				// A null e yields an empty Details part, then e.StackTrace throws; the catch
				// swallows that, so nothing is logged.
				string s = "EXCEPTION: " + message + Environment.NewLine + " Details: " + e + Environment.NewLine + " in " + e.StackTrace;
				Console.WriteLine(s);
				if ( Environment.GetEnvironmentVariable(environmentVariable) == "1" )
				{
					System.Diagnostics.EventLog.WriteEntry(Application.ProductName, s, System.Diagnostics.EventLogEntryType.Error);
				}
				
				// Only an exact type match triggers this, so a subclass such as
				// InsufficientMemoryException does not end the process.
				if ( e.GetType() == typeof(OutOfMemoryException) )
				{
					MessageBox.Show(Application.ProductName + " has run out of memory and will be closed." + Environment.NewLine + "Check the Windows Event Viewer for more information.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Stop);
					Environment.Exit(9);
				}
			}
			catch
			{}
		}
		
		public static void Warning(string message)
		{
			DoWarning(message, false);
		}

		public static void Warning(string message, bool blocking)
		{
			DoWarning(message, true);
		}

		static void DoWarning(string message, bool blocking)
		{
			try
			{
				string s = "WARNING: " + message + " in " + Environment.StackTrace;
				Console.WriteLine(s);
				if ( Environment.GetEnvironmentVariable(environmentVariable) == "1" )
				{
					System.Diagnostics.EventLog.WriteEntry(Application.ProductName, s, System.Diagnostics.EventLogEntryType.Warning);
				}
			}
			catch
			{}
		}
		
		public static void Assert(bool condition, string message)
		{
			// A true condition logs nothing; a false one logs but never throws, so the caller's
			// execution continues.
			if ( !condition )
			{
				try
				{
					string s = "ASSERT: " + message + " in " + Environment.StackTrace;
					Console.WriteLine(s);
					if ( Environment.GetEnvironmentVariable(environmentVariable) == "1" )
					{
						System.Diagnostics.EventLog.WriteEntry(Application.ProductName, s, System.Diagnostics.EventLogEntryType.Error);
					}
				}
				catch
				{}
			}
		}
		
		public static void Assert(bool condition)
		{
			Assert(condition, "{no message}");
		}
	}
}
