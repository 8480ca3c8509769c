namespace ProntoScriptDebugger
{
	/// <summary>
	/// The debugger's link to the running guest. A device reset stops the guest, so the
	/// simulator session disconnects the debugger first and reconnects it once the new guest
	/// runs; while disconnected the debugger must not talk to the guest.
	/// </summary>
	public static class Program
	{
		private static bool connected = true;

		public static void Disconnect()
		{
			connected = false;
		}

		public static void Reconnect()
		{
			connected = true;
		}
	}
}
