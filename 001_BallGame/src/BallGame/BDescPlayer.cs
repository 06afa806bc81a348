/*
 * Holds one player's name, AI flag, skill level and id as plain fields.
 */
using UnityEngine;

namespace BallGame
{
	public class BDescPlayer
	{
		public string name;
		public bool ai;
		public int skillLevel;
		public int id;
	}
}
