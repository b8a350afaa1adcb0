using System;
using System.IO;
using Castle;
using CyleTia;
using UnityEngine;

namespace Boot
{
	// dotnet run --project boot -- <scene> [--script FILE] [--guide FILE] [--case FILE]: builds the scene and runs the
	// commands of the script (or standard input), one a line: frames N | click X Y | move X Y | drag X1 Y1 X2 Y2 | key NAME |
	// type TEXT | dump | quit. --guide / --case name the model file that the guide / case module loads instead of project.xml's.
	public static class Program
	{
		// Frames stepped after each command, so that replies and animations arrive.
		public const int FramesPerCommand = 10;

		public static int Main(string[] args)
		{
			if (args.Length == 0 || Array.IndexOf(Scenes.Names, args[0]) < 0)
			{
				Console.Error.WriteLine("usage: boot <" + string.Join("|", Scenes.Names) + "> [--script FILE] [--guide FILE] [--case FILE]");
				return 2;
			}
			TextReader input = Console.In;
			for (int i = 1; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--script")
					input = new StreamReader(args[i + 1]);
				else
					LoadInstead(args[i] == "--guide" ? Module.ModuleType.GuideModule : Module.ModuleType.CaseModule, args[i + 1]);
			}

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

		// The project's module of that type (project.xml's guide or case) loads the model file given instead, as a module of
		// the file's version: a name ending in _v2 or _v3 (guide_v2.xml, SummariesCase_v3.xml) gives the _v2 or _v3 type that
		// follows the type in Module.ModuleType, as ProjectController.loadProject reads a user's guide_v2.xml or case_v2.xml.
		public static void LoadInstead(Module.ModuleType type, string file)
		{
			Module module = ProjectController.ResourceProject.getModuleByType(type);
			string name = Path.GetFileNameWithoutExtension(file);
			module.Type = name.EndsWith("_v2") ? type + 1 : name.EndsWith("_v3") ? type + 2 : type;
			module.PathToModelXML = file;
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
				case "move":
					// the mouse moves without a press (OnMouseOver / OnMouseExit of the colliders under it)
					string[] m = arg.Split(' ');
					Host.MouseMove(float.Parse(m[0]), float.Parse(m[1]));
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

		// Steps frames that last at least their game time (Host.FrameStep), as a Unity frame does: the wall clock that the
		// program's threads wait by keeps pace with the game clock, and replies over HTTP reach the program.
		static void Step(int frames)
		{
			for (int i = 0; i < frames && !Host.QuitRequested; i++)
			{
				DateTime end = DateTime.UtcNow.AddSeconds(Host.FrameStep);
				Host.Step();
				System.Threading.Thread.Sleep(Math.Max(0, (int)(end - DateTime.UtcNow).TotalMilliseconds));
			}
		}
	}
}
