using UnityEngine;

/// <summary>
/// Helpers shared by the engine and the game.
/// </summary>
public static class Util
{
	public static bool logMessages = false;

	public static void logger(string _message)
	{
		if (logMessages)
		{
			Debug.Log(_message);
		}
	}

	/// <summary>
	/// Where sample _i of _n lies, from 0 to 1; a single sample sits in the middle.
	/// </summary>
	public static float getLoopFraction(int _i, int _n)
	{
		return _n <= 1 ? 0.5f : (float)_i / (_n - 1);
	}

	/// <summary>
	/// Measures time in milliseconds.
	/// </summary>
	public class Stopwatch
	{
		System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();

		/// <summary>
		/// The milliseconds since the last reset; with _reset, starts counting again.
		/// </summary>
		public float click(bool _reset)
		{
			float elapsed = (float)watch.Elapsed.TotalMilliseconds;
			if (_reset)
			{
				watch.Restart();
			}
			return elapsed;
		}
	}
}
