// Stands in for Unity's UnityEngine.Debug: a log line goes to standard output.
namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			System.Console.WriteLine(message);
		}
	}
}
