namespace BallGame
{
	/// <summary>
	/// The kind of a ball; an imported ball object is named after one of these.
	/// </summary>
	public enum BBallType
	{
		/// <summary>
		/// Every value, other included, gets a billboard in GameScene, in the order declared here.
		/// </summary>
		cue,
		red,
		yellow,
		green,
		brown,
		blue,
		pink,
		black,
		pool1,
		pool2,
		pool3,
		pool4,
		pool5,
		pool6,
		pool7,
		/// <summary>
		/// The 8 is in no group but pool8Ball, so poolAny, poolSpots and poolStripes never match
		/// it.
		/// </summary>
		pool8,
		pool9,
		pool10,
		pool11,
		pool12,
		pool13,
		pool14,
		pool15,
		other
	}

	/// <summary>
	/// The groups of ball types the rules talk about. Each is one shared array, and callers compare
	/// them by reference.
	/// </summary>
	public class BBallList
	{
		/// <summary>
		/// The fields are readonly but the arrays are not: writing into one changes the group for
		/// every caller, and a copy with equal contents fails a reference compare.
		/// </summary>
		public static readonly BBallType[] other = { BBallType.other };
		/// <summary>
		/// Red and cue are not counted as colours here.
		/// </summary>
		public static readonly BBallType[] anyColor = { BBallType.yellow, BBallType.green, BBallType.brown, BBallType.blue, BBallType.pink, BBallType.black };
		public static readonly BBallType[] reds = { BBallType.red };
		public static readonly BBallType[] yellows = { BBallType.yellow };
		public static readonly BBallType[] greens = { BBallType.green };
		public static readonly BBallType[] browns = { BBallType.brown };
		public static readonly BBallType[] blues = { BBallType.blue };
		public static readonly BBallType[] pinks = { BBallType.pink };
		public static readonly BBallType[] blacks = { BBallType.black };

		/// <summary>
		/// Every pool object ball but the 8.
		/// </summary>
		public static readonly BBallType[] poolAny = { BBallType.pool1, BBallType.pool2, BBallType.pool3, BBallType.pool4, BBallType.pool5, BBallType.pool6, BBallType.pool7,
			BBallType.pool9, BBallType.pool10, BBallType.pool11, BBallType.pool12, BBallType.pool13, BBallType.pool14, BBallType.pool15 };
		/// <summary>
		/// poolSpots then poolStripes hold the same balls as poolAny, in the same order.
		/// </summary>
		public static readonly BBallType[] poolSpots = { BBallType.pool1, BBallType.pool2, BBallType.pool3, BBallType.pool4, BBallType.pool5, BBallType.pool6, BBallType.pool7 };
		public static readonly BBallType[] poolStripes = { BBallType.pool9, BBallType.pool10, BBallType.pool11, BBallType.pool12, BBallType.pool13, BBallType.pool14, BBallType.pool15 };

		public static readonly BBallType[] pool1Ball = { BBallType.pool1 };
		public static readonly BBallType[] pool2Ball = { BBallType.pool2 };
		public static readonly BBallType[] pool3Ball = { BBallType.pool3 };
		public static readonly BBallType[] pool4Ball = { BBallType.pool4 };
		public static readonly BBallType[] pool5Ball = { BBallType.pool5 };
		public static readonly BBallType[] pool6Ball = { BBallType.pool6 };
		public static readonly BBallType[] pool7Ball = { BBallType.pool7 };
		public static readonly BBallType[] pool8Ball = { BBallType.pool8 };
		public static readonly BBallType[] pool9Ball = { BBallType.pool9 };
		public static readonly BBallType[] pool10Ball = { BBallType.pool10 };
		public static readonly BBallType[] pool11Ball = { BBallType.pool11 };
		public static readonly BBallType[] pool12Ball = { BBallType.pool12 };
		public static readonly BBallType[] pool13Ball = { BBallType.pool13 };
		public static readonly BBallType[] pool14Ball = { BBallType.pool14 };
		public static readonly BBallType[] pool15Ball = { BBallType.pool15 };
	}
}
