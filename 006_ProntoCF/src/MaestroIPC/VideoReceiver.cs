using System;
using System.Diagnostics;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.IO.Pipes;
using System.Threading;

namespace MaestroIPC
{
	/// <summary>
	/// Receives the guest's LCD frames. The frame buffer (RGB565, 1280 bytes a row, 480 rows) is
	/// a file msffb + process id in the temp folder that both sides map. The guest writes a
	/// byte on the signal pipe (msfsignal + id) when a frame is ready; VideoUpdate is raised and
	/// then a byte on the ack pipe (msfack + id) tells the guest it may draw again.
	/// </summary>
	public class VideoReceiver : IDisposable
	{
		public const int FrameBufferSize = 1280 * 480;

		private MemoryMappedFile frameFile;
		private MemoryMappedViewAccessor frameView;
		private IntPtr scan0 = IntPtr.Zero;
		private string frameFileName;
		private NamedPipeServerStream signalPipe;
		private NamedPipeServerStream ackPipe;
		private Thread thread;

		/// <summary>
		/// Occurs on the receiver thread when a new frame is in the buffer.
		/// </summary>
		public event EventHandler VideoUpdate;

		/// <summary>
		/// The start of the frame buffer; zero before the first Start. The buffer stays mapped
		/// until Dispose, so the last frame can still be read after Stop.
		/// </summary>
		public IntPtr Scan0
		{
			get { return scan0; }
		}

		public void Start()
		{
			Stop();
			int id = Process.GetCurrentProcess().Id;
			if (frameFile == null)
			{
				frameFileName = Path.Combine(Path.GetTempPath(), "msffb" + id);
				using (FileStream file = new FileStream(frameFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
				{
					file.SetLength(FrameBufferSize);
				}
				frameFile = MemoryMappedFile.CreateFromFile(frameFileName, FileMode.Open, null, FrameBufferSize, MemoryMappedFileAccess.ReadWrite);
				frameView = frameFile.CreateViewAccessor(0, FrameBufferSize);
				unsafe
				{
					byte* pointer = null;
					frameView.SafeMemoryMappedViewHandle.AcquirePointer(ref pointer);
					scan0 = new IntPtr(pointer);
				}
			}
			signalPipe = new NamedPipeServerStream("msfsignal" + id, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
			ackPipe = new NamedPipeServerStream("msfack" + id, PipeDirection.Out, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
			thread = new Thread(new ThreadStart(Receive));
			thread.IsBackground = true;
			thread.Name = "VideoReceiver";
			thread.Start();
		}

		private void Receive()
		{
			NamedPipeServerStream signal = signalPipe;
			NamedPipeServerStream ack = ackPipe;
			try
			{
				signal.WaitForConnection();
				ack.WaitForConnection();
				while (signal.ReadByte() >= 0)
				{
					if (VideoUpdate != null)
					{
						VideoUpdate(this, EventArgs.Empty);
					}
					ack.WriteByte(1);
					ack.Flush();
				}
			}
			catch (IOException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
		}

		/// <summary>
		/// Closes the pipes and waits for the receiver thread to end.
		/// </summary>
		public void Stop()
		{
			if (signalPipe != null)
			{
				signalPipe.Dispose();
				ackPipe.Dispose();
				signalPipe = null;
				ackPipe = null;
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
			if (frameView != null)
			{
				frameView.SafeMemoryMappedViewHandle.ReleasePointer();
				frameView.Dispose();
				frameFile.Dispose();
				frameView = null;
				frameFile = null;
				scan0 = IntPtr.Zero;
				File.Delete(frameFileName);
			}
		}
	}
}
