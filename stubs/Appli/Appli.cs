// Stand-in for the guest engine bin\Appli.exe, the simulated device that the simulator front end
// starts (not available). It takes the front end's arguments
//   -c product -p debugpipe -r controlpipe -v signalpipe -a ackpipe -m framebuffer [-E f]... [-D f]... cffile
// connects to the front end's channels, draws one blank (white) frame and then reads the input
// events; each event, and the start line, is written to the debug pipe while System.print()
// output is switched on (PSDebug mask bit 1), and to standard output. It ends when the control
// pipe closes.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.IO.Pipes;
using System.Text;

namespace Appli
{
	static class Program
	{
		const int FrameBufferSize = 1280 * 480;

		static Stream debugPipe;
		static int debugMask = 1;

		static int Main(string[] args)
		{
			Dictionary<string, string> options = new Dictionary<string, string>();
			List<string> features = new List<string>();
			string cfFile = null;
			for (int i = 0; i < args.Length; i++)
			{
				if ((args[i] == "-E" || args[i] == "-D") && i + 1 < args.Length)
				{
					features.Add(args[i] + " " + args[++i]);
				}
				else if (args[i].StartsWith("-") && args[i].Length == 2 && i + 1 < args.Length)
				{
					options[args[i]] = args[++i];
				}
				else
				{
					cfFile = args[i];
				}
			}
			foreach (string key in new string[] { "-c", "-p", "-r", "-v", "-a", "-m" })
			{
				if (!options.ContainsKey(key))
				{
					Console.Error.WriteLine("Appli: missing " + key);
					return 2;
				}
			}

			NamedPipeClientStream control = Connect(options["-r"], PipeDirection.In);
			NamedPipeClientStream signal = Connect(options["-v"], PipeDirection.Out);
			NamedPipeClientStream ack = Connect(options["-a"], PipeDirection.In);
			debugPipe = Connect(options["-p"], PipeDirection.Out);

			string frameFile = Path.Combine(Path.GetTempPath(), options["-m"]);
			using (MemoryMappedFile map = MemoryMappedFile.CreateFromFile(frameFile, FileMode.Open, null, FrameBufferSize, MemoryMappedFileAccess.ReadWrite))
			using (MemoryMappedViewAccessor view = map.CreateViewAccessor(0, FrameBufferSize))
			{
				byte[] white = new byte[FrameBufferSize];
				for (int i = 0; i < white.Length; i++)
				{
					white[i] = 0xFF;
				}
				view.WriteArray(0, white, 0, white.Length);
				view.Flush();
			}
			signal.WriteByte(1);
			signal.Flush();
			ack.ReadByte();

			Print("Appli: " + options["-c"] + ", " + string.Join(" ", features.ToArray())
				+ ", config \"" + cfFile + "\"");

			byte[] record = new byte[16];
			while (ReadRecord(control, record))
			{
				uint type = BitConverter.ToUInt32(record, 0);
				uint a = BitConverter.ToUInt32(record, 4);
				uint b = BitConverter.ToUInt32(record, 8);
				uint c = BitConverter.ToUInt32(record, 12);
				switch (type)
				{
					case 1:
						Print("motion " + a + "," + b);
						break;
					case 2:
						Print("touch " + (a != 0 ? "press " : "release ") + b + "," + c);
						break;
					case 3:
						Print("key " + (a != 0 ? "press " : "release ") + b);
						break;
					case 4:
						Print("rotation " + (int) a);
						break;
					case 5:
						debugMask = (int) a;
						Print("psdebug mask " + a);
						break;
					default:
						Print("unknown event " + type);
						break;
				}
			}
			return 0;
		}

		/// <summary>
		/// Takes a pipe name as \\.\pipe\name (or as it arrives after the command line has eaten
		/// the backslashes) and connects to it.
		/// </summary>
		static NamedPipeClientStream Connect(string pipeName, PipeDirection direction)
		{
			string name = pipeName.Replace("\\", "");
			if (name.StartsWith(".pipe"))
			{
				name = name.Substring(".pipe".Length);
			}
			NamedPipeClientStream pipe = new NamedPipeClientStream(".", name, direction);
			pipe.Connect(10000);
			return pipe;
		}

		static bool ReadRecord(Stream stream, byte[] record)
		{
			int done = 0;
			while (done < record.Length)
			{
				int count = stream.Read(record, done, record.Length - done);
				if (count <= 0)
				{
					return false;
				}
				done += count;
			}
			return true;
		}

		static void Print(string line)
		{
			Console.WriteLine(line);
			if ((debugMask & 1) != 0)
			{
				try
				{
					byte[] bytes = Encoding.UTF8.GetBytes(line + "\n");
					debugPipe.Write(bytes, 0, bytes.Length);
					debugPipe.Flush();
				}
				catch (IOException)
				{
				}
			}
		}
	}
}
