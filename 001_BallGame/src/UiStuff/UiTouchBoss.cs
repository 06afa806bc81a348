using System.Collections.Generic;
using UnityEngine;

namespace UiStuff {
	/// <summary>
	/// Turns the pointer into fingers for the receivers: a press released where it began is a tap,
	/// given to every receiver; a press that moves is a drag, owned by the first receiver whose
	/// tchOnDragStart returns true. The mouse is finger 0.
	/// </summary>
	public static class UiTouchBoss {

		public interface IEvent {
			void tchOnTap(Finger _finger);
			bool tchOnDragStart(Finger _finger);
			void tchOnDragContinue(Finger _finger);
			void tchOnDragEnd(Finger _finger);
		}

		/// <summary>
		/// One touch, the same object from press to release.
		/// </summary>
		public class Finger {
			public int id;
			public Vector2 pixelPos;
			public Vector2 oldPixelPos;
		}

		// pixels a finger moves before its touch is a drag
		const float dragDistance = 8f;

		static List<IEvent> receivers = new List<IEvent>();
		static Finger finger;
		static Vector2 startPos;
		static bool dragging;
		static IEvent owner;

		public static void addReceiver(IEvent _receiver) {
			if(!receivers.Contains(_receiver)) {
				receivers.Add(_receiver);
			}
		}

		public static void subReceiver(IEvent _receiver) {
			receivers.Remove(_receiver);
			if(owner == _receiver) {
				owner = null;
			}
		}

		public static void update() {
			Vector2 mouse = Input.mousePosition;
			if(Input.GetMouseButtonDown(0)) {
				finger = new Finger();
				finger.pixelPos = finger.oldPixelPos = startPos = mouse;
				dragging = false;
				owner = null;
				return;
			}
			if(finger == null) {
				return;
			}
			finger.oldPixelPos = finger.pixelPos;
			finger.pixelPos = mouse;
			if(Input.GetMouseButton(0)) {
				if(dragging) {
					if(owner != null) {
						owner.tchOnDragContinue(finger);
					}
				} else if((mouse - startPos).magnitude > dragDistance) {
					dragging = true;
					foreach(IEvent r in receivers.ToArray()) {
						if(r.tchOnDragStart(finger)) {
							owner = r;
							break;
						}
					}
				}
				return;
			}
			if(dragging) {
				if(owner != null) {
					owner.tchOnDragEnd(finger);
				}
			} else {
				foreach(IEvent r in receivers.ToArray()) {
					r.tchOnTap(finger);
				}
			}
			finger = null;
			owner = null;
		}
	}
}
