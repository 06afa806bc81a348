namespace UiStuff {
	/// <summary>
	/// The sizes in pixels that the controls are drawn at, worked out each frame by the game.
	/// </summary>
	public class UiTree {
		public static UiSizes sizes = new UiSizes();
	}
}
