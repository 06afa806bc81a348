namespace BallGame
{
	/// <summary>
	/// The rules of an imported table, the same numbers as BRules.
	/// </summary>
	public enum BTableRules
	{
		SNOOKER = BRules.snooker,
		POOL = BRules.pool,
		NINE_BALL = BRules.nineBall
	}

	/// <summary>
	/// Kinds of view, numbered as BGame's camera slots.
	/// </summary>
	public enum BViewType
	{
		stereo = 2
	}

	/// <summary>
	/// The information icons shown during a game.
	/// </summary>
	public enum BGameIcons
	{
		freeBall,
		snookerModeSwitch,
		moveCueBall
	}
}
