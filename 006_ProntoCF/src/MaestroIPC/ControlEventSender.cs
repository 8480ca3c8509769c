using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;

namespace MaestroIPC
{
	/// <summary>
	/// Server end of the control pipe (msfcontrol + this process's id) that the guest connects
	/// to and reads its input events from.
	/// </summary>
	public class ControlEventSender : IDisposable
	{
		private readonly object pipeLock = new object();
		private NamedPipeServerStream pipe;
		private bool connected;

		/// <summary>
		/// Opens the pipe so the guest can connect; WaitForClient waits for it.
		/// </summary>
		public void Start()
		{
			Stop();
			lock (pipeLock)
			{
				pipe = new NamedPipeServerStream("msfcontrol" + Process.GetCurrentProcess().Id,
					PipeDirection.Out, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
			}
		}

		/// <summary>
		/// Blocks until the guest has connected; returns early when Stop closes the pipe.
		/// </summary>
		public void WaitForClient()
		{
			NamedPipeServerStream waiting = pipe;
			if (waiting == null)
			{
				return;
			}
			try
			{
				waiting.WaitForConnection();
				connected = true;
			}
			catch (ObjectDisposedException)
			{
			}
			catch (IOException)
			{
			}
		}

		/// <summary>
		/// Writes one event record. Without a connected guest, or when the guest has gone, the
		/// event is dropped.
		/// </summary>
		public void SendControlEvent(ControlEvent controlEvent)
		{
			lock (pipeLock)
			{
				if (pipe == null || !connected)
				{
					return;
				}
				try
				{
					byte[] record = controlEvent.ToBytes();
					pipe.Write(record, 0, record.Length);
					pipe.Flush();
				}
				catch (IOException)
				{
					connected = false;
				}
				catch (ObjectDisposedException)
				{
					connected = false;
				}
			}
		}

		public void Stop()
		{
			lock (pipeLock)
			{
				connected = false;
				if (pipe != null)
				{
					pipe.Dispose();
					pipe = null;
				}
			}
		}

		public void Dispose()
		{
			Stop();
		}
	}
}
