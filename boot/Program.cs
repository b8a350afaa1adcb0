using System;
using System.IO;
using Castle;
using UnityEngine;

namespace Boot
{
	// dotnet run --project boot -- <scene> [--script FILE]: builds the scene and runs the commands of the script
	// (or standard input), one a line: frames N | click X Y | drag X1 Y1 X2 Y2 | key NAME | type TEXT | dump | quit.
	public static class Program
	{
		// Frames stepped after each command, so that replies and animations arrive.
		public const int FramesPerCommand = 10;

		public static int Main(string[] args)
		{
			if (args.Length == 0 || Array.IndexOf(Scenes.Names, args[0]) < 0)
			{
				Console.Error.WriteLine("usage: boot <" + string.Join("|", Scenes.Names) + "> [--script FILE]");
				return 2;
			}
			TextReader input = Console.In;
			if (args.Length > 2 && args[1] == "--script")
				input = new StreamReader(args[2]);

			Host.SetScreenSize(1024, 768);
			Host.DataPath = Path.Combine(AppContext.BaseDirectory, "Data");
			cuiWindowManager_Unity mgr = Scenes.Build(args[0]);
			string line;
			while (!Host.QuitRequested && (line = input.ReadLine()) != null)
			{
				if (!Run(mgr, line, Console.Out))
					break;
			}
			return 0;
		}

		// Runs one command and the frames after it; false on quit.
		public static bool Run(cuiWindowManager_Unity mgr, string line, TextWriter output)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				return true;
			string[] words = line.Split(new char[] { ' ' }, 2);
			string arg = words.Length > 1 ? words[1] : "";
			output.WriteLine("> " + line);
			switch (words[0])
			{
				case "frames":
					Step(int.Parse(arg));
					return true;
				case "click":
					string[] xy = arg.Split(' ');
					Host.Click(float.Parse(xy[0]), float.Parse(xy[1]));
					break;
				case "drag":
					// press, move in four steps, release at the second point
					string[] d = arg.Split(' ');
					float x0 = float.Parse(d[0]), y0 = float.Parse(d[1]), x1 = float.Parse(d[2]), y1 = float.Parse(d[3]);
					Host.MouseDown(x0, y0);
					Step(1);
					for (int i = 1; i <= 4; i++)
					{
						Host.MouseMove(x0 + (x1 - x0) * i / 4, y0 + (y1 - y0) * i / 4);
						Step(1);
					}
					Host.MouseUp(x1, y1);
					break;
				case "key":
					Host.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg));
					break;
				case "type":
					Host.TypeText(arg);
					break;
				case "dump":
					output.Write(Scenes.Dump(mgr));
					return true;
				case "quit":
					return false;
				default:
					output.WriteLine("unknown command: " + words[0]);
					return true;
			}
			Step(FramesPerCommand);
			return !Host.QuitRequested;
		}

		// Steps frames with a short sleep, so that replies over HTTP reach the program.
		static void Step(int frames)
		{
			for (int i = 0; i < frames && !Host.QuitRequested; i++)
			{
				Host.Step();
				System.Threading.Thread.Sleep(5);
			}
		}
	}
}
