/*
 * Serializable holder of the icon size and three text sizes.
 */
using UnityEngine;


namespace UiStuff {
	[System.Serializable]
	public class UiSizes {
		public float iconSize = 0.1f;
		public float textList = 0.1f;
		public float textTitle = 0.2f;
		public float textSmall = 0.05f;
	}
}
