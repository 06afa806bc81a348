/*
 * Each LateUpdate copies one shared UiTree.sizes text size, chosen by the size enum and truncated
 * to int, into the Text on this object; Size.none or a missing Text leaves it unchanged.
 */
using UnityEngine;


namespace UiStuff {
	public class UiTextSizer : MonoBehaviour {

		public enum Size {
			none,
			title,
			list,
			small,
		}

		public Size size;
		private UnityEngine.UI.Text text;

		void Awake () {
		}

		void LateUpdate() {
			if(size == Size.none) {
				return;
			}
			text = GetComponent<UnityEngine.UI.Text>();
			if(text == null) {
				return;
			}
			int tSize = 0;
			switch(size) {
				case Size.title: tSize = (int)UiTree.sizes.textTitle; break;
				case Size.list: tSize = (int)UiTree.sizes.textList; break;
				case Size.small: tSize = (int)UiTree.sizes.textSmall; break;
			}
			// Writes only when the size differs.
			if(text.fontSize != tSize) {
				text.fontSize = tSize;				
			}
		}
	}
}
