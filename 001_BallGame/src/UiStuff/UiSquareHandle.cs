using UnityEngine;

using DalviLin;

namespace UiStuff {
	public class UiSquareHandle : MonoBehaviour {

		// Update is called once per frame
		void Update () {
			// Sizes a scrollbar handle from the bar's aspect ratio, scaled by the handle's current
			// thickness over the bar's thickness.
			var bar = GetComponent<UnityEngine.UI.Scrollbar>();

			XRange2 r = Util.getRange(bar.gameObject);
			Vector2 size = r.getSize();

			Transform handle = transform.GetChild(0);

			r = Util.getRange(handle.gameObject);
			Vector2 handleSize = r.getSize();

			switch(bar.direction) {
			case UnityEngine.UI.Scrollbar.Direction.LeftToRight:
			case UnityEngine.UI.Scrollbar.Direction.RightToLeft:
				if(size.x>0) {
					// Example: a 200x20 bar gives a size of 0.1; the checks avoid dividing by zero
					// on a bar with no area.
					bar.size = size.y/size.x;
					if(size.y>0) {		// non-zero handle size
						bar.size *= handleSize.y/size.y;
					}
				}
				break;
			default:	// top to bottom and bottom to top
				if(size.y>0) {
					bar.size = size.x/size.y;
					if(size.x>0) {		// non-zero handle size
						bar.size *= handleSize.x/size.x;
					}
				}
				break;
			}
		}
	}
}
