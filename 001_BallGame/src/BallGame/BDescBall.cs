using System;
using UnityEngine;

namespace BallGame
{
	/// <summary>
	/// Describes one ball: its type, and the colours it is drawn with.
	/// </summary>
	public class BDescBall
	{
		public BBallType type;
		public Color color;
		public Color trailColor;

		public BDescBall(BBallType _type)
		{
			type = _type;
			color = getColor(_type);
			trailColor = new Color(color.r, color.g, color.b, 0.5f);
		}

		/// <summary>
		/// Maps a ball object's name, the name of its BBallType, to the type; other for an unknown name.
		/// </summary>
		public static BBallType getBallType(string _name)
		{
			if (_name != null && Enum.IsDefined(typeof(BBallType), _name))
			{
				return (BBallType)Enum.Parse(typeof(BBallType), _name);
			}
			return BBallType.other;
		}

		static Color getColor(BBallType _type)
		{
			switch (_type)
			{
				case BBallType.cue: return new Color(1f, 1f, 0.95f);
				case BBallType.red: return new Color(0.8f, 0f, 0f);
				case BBallType.black:
				case BBallType.pool8: return new Color(0.05f, 0.05f, 0.05f);
				case BBallType.yellow:
				case BBallType.pool1:
				case BBallType.pool9: return new Color(1f, 0.85f, 0f);
				case BBallType.blue:
				case BBallType.pool2:
				case BBallType.pool10: return new Color(0f, 0.2f, 0.8f);
				case BBallType.pool3:
				case BBallType.pool11: return new Color(0.9f, 0.1f, 0.1f);
				case BBallType.pool4:
				case BBallType.pool12: return new Color(0.4f, 0.1f, 0.6f);
				case BBallType.pool5:
				case BBallType.pool13: return new Color(1f, 0.5f, 0f);
				case BBallType.green:
				case BBallType.pool6:
				case BBallType.pool14: return new Color(0f, 0.5f, 0.2f);
				case BBallType.brown:
				case BBallType.pool7:
				case BBallType.pool15: return new Color(0.5f, 0.25f, 0.1f);
				case BBallType.pink: return new Color(1f, 0.5f, 0.7f);
			}
			return Color.gray;
		}
	}
}
