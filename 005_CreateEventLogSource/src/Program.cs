using System.Diagnostics;
using System; 
 
namespace CreateEventLogSource 
{ 
	class Program 
	{ 
 
		static void Main(string[] args) 
		{ 
			foreach (string event_name in args) 
			{ 
				try 
				{ 
					// Sources that already exist are skipped silently, so reruns print nothing for
					// them and remain harmless.
					if( !EventLog.SourceExists(event_name) ) 
					{ 
						EventLog.CreateEventSource(event_name, "Application"); 
						Console.WriteLine("Created Event Source '" + event_name + "'."); 
					} 
				} 
				catch (Exception ex) 
				{ 
					// A failure is only reported; the loop continues with the next name and the
					// exit code stays zero.
					Console.WriteLine("Failed to create Event Source '" + 
					              event_name + "': " + ex.Message); 
				} 
			} 
		} 
	} 
} 
