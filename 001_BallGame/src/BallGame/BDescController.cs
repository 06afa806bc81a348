using System.Collections.Generic;

namespace BallGame
{
	/// <summary>
	/// Describes a match: the table and rules, and the two players.
	/// </summary>
	public class BDescController
	{
		public BDescGame game;
		public List<BDescPlayer> playerList;
	}
}
