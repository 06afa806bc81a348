// The start of the game outside Unity: it stands in for the Unity player. It builds the game's
// scene, then runs frames of 1/30 s on a 1280 x 720 screen at 96 dpi, reading one command a line
// from the script file named, or from standard input, until the input ends.
//
//     dotnet run --project example -- [--data DIR] [--scene controls] [SCRIPT]
//
// --data DIR is the folder the game keeps its profiles and options in; --scene controls loads,
// in place of the game, the scene of the library's controls that the game does not use.
using System;
using System.IO;
using UnityEngine;

namespace Example
{
	static class Program
	{
		static int Main(string[] _args)
		{
			string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".ballgame");
			string script = null;
			bool controls = false;
			for (int i = 0; i < _args.Length; i++)
			{
				if (_args[i] == "--data" && i + 1 < _args.Length) data = _args[++i];
				else if (_args[i] == "--scene" && i + 1 < _args.Length) controls = _args[++i] == "controls";
				else script = _args[i];
			}
			Time.deltaTime = 1f / 30f;
			Screen.width = 1280;
			Screen.height = 720;
			Screen.dpi = 96f;
			if (controls) ControlsScene.load(Path.GetFullPath(data));
			else GameScene.load(Path.GetFullPath(data));
			var commands = new Commands(Console.Out);
			using (TextReader input = script == null ? Console.In : File.OpenText(script))
			{
				string line;
				while ((line = input.ReadLine()) != null)
				{
					commands.run(line);
				}
			}
			return 0;
		}
	}
}
