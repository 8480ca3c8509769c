using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;

namespace MaestroIPC
{
	/// <summary>
	/// Server end of the debug pipe (psdebug + process id): the guest writes its ProntoScript
	/// trace text there, and each piece read is raised as MessageReceived with PSDebugEventArgs.
	/// </summary>
	public class PSDebugReceiver : IDisposable
	{
		private NamedPipeServerStream pipe;
		private Thread thread;

		/// <summary>
		/// Occurs on the receiver thread for every piece of text from the guest.
		/// </summary>
		public event EventHandler MessageReceived;

		public void Start()
		{
			Stop();
			pipe = new NamedPipeServerStream("psdebug" + Process.GetCurrentProcess().Id,
				PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
			thread = new Thread(new ThreadStart(Receive));
			thread.IsBackground = true;
			thread.Name = "PSDebugReceiver";
			thread.Start();
		}

		private void Receive()
		{
			NamedPipeServerStream reading = pipe;
			// A decoder keeps a UTF-8 sequence that is split over two reads together.
			Decoder decoder = Encoding.UTF8.GetDecoder();
			byte[] buffer = new byte[4096];
			char[] chars = new char[4096];
			try
			{
				reading.WaitForConnection();
				int count;
				while ((count = reading.Read(buffer, 0, buffer.Length)) > 0)
				{
					int charCount = decoder.GetChars(buffer, 0, count, chars, 0);
					if (charCount > 0 && MessageReceived != null)
					{
						MessageReceived(this, new PSDebugEventArgs(new string(chars, 0, charCount)));
					}
				}
			}
			catch (IOException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
		}

		public void Stop()
		{
			if (pipe != null)
			{
				pipe.Dispose();
				pipe = null;
			}
			if (thread != null)
			{
				if (thread != Thread.CurrentThread)
				{
					thread.Join(2000);
				}
				thread = null;
			}
		}

		public void Dispose()
		{
			Stop();
		}
	}

	/// <summary>
	/// Text the guest sent on the debug pipe.
	/// </summary>
	public class PSDebugEventArgs : EventArgs
	{
		private string message;

		public PSDebugEventArgs(string message)
		{
			this.message = message;
		}

		public string Message
		{
			get { return message; }
		}
	}
}
