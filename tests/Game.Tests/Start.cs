using System.IO;
using Example;
using Xunit;

// the game's scene is one for the whole process, as in the Unity player
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>
	/// Starts the game as the example does, in a folder of its own, and runs typed commands.
	/// </summary>
	class Start
	{
		internal readonly global::Main main;
		internal readonly string data;
		readonly StringWriter output = new StringWriter();
		readonly Commands commands;

		internal Start(string _data = null)
		{
			data = _data ?? Directory.CreateTempSubdirectory().FullName;
			main = GameScene.load(data);
			commands = new Commands(output);
		}

		// runs the commands and gives what they printed
		internal string run(params string[] _lines)
		{
			output.GetStringBuilder().Clear();
			foreach (string line in _lines) commands.run(line);
			return output.ToString();
		}

		internal string show()
		{
			return run("show");
		}

		// a start on a new folder, the first profile made
		internal static Start withProfile()
		{
			var start = new Start();
			start.run("type longName Alice Smith", "type shortName Ali", "click OK", "wait 3");
			return start;
		}
	}
}
