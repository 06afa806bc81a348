/*
 * Lays a list of GameObject lines out along one screen axis, scrolls them by touch drag with
 * inertia, mouse wheel or an optional Scrollbar, and reports tapped or clicked lines to
 * OnLineClick listeners. Each Update recomputes the scroll range from the item count, item size,
 * border and window size, then runs the input step, which moves scrollFrac and scrollPixel, then
 * places every item from scrollPixel. Touch events arrive through the UiTouchBoss.IEvent callbacks
 * and are stored per finger in dragDic, which touchListInput reads on the next Update. setItemSize
 * must give a positive size before lines can be hit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using DalviLin;


namespace UiStuff {

	public class UiList :  MonoBehaviour, UiTouchBoss.IEvent {

		/// <summary>
		/// Implementers are called with the list, the line index and the pointer position, or
		/// Vector2.zero when the selection came from code or a mouse click.
		/// </summary>
		public interface OnLineClick {
			void onLineClick(UiList _list, int _index, Vector2 _pos);
		}

		public Scrollbar scrollBar;
		public int border;

		protected List<Item> itemList = null;


		private List<OnLineClick> onClickList = new List<OnLineClick>();
		
		/// <summary>
		/// scrollFrac holds the same position as a 0..1 fraction; the input step keeps scrollPixel
		/// equal to scrollFrac * maxScrollPixel, which lets the Scrollbar value and the pixel
		/// offset be swapped.
		/// </summary>
		private float scrollPixel = 0;
		private float maxScrollPixel;
		private float itemHeight;
		private float windowWidth;
		private bool desktop;

		/// <summary>
		/// One sample per dragged frame: the frame time and the scrollFrac reached, used to
		/// estimate the release speed.
		/// </summary>
		struct ScrollHistory {
			public float dTime;
			public float value;
		}

		private ScrollHistory[] scrollHistory;
		private int iScrollHistory;

		/// <summary>
		/// coastSpeed is in scroll fractions per second; coastTime counts down from inertiaTime to
		/// zero while the list coasts after a drag.
		/// </summary>
		private float coastSpeed;
		private float coastTime;
		public float inertiaTime = 1;
		public float mouseWheelSpeed = 1;

		/// <summary>
		/// Index into Vector2 for the scrolling axis: 1 scrolls along y, 0 along x; the other index
		/// gives the line width.
		/// </summary>
		public int scrollAxis = 1;
		/// <summary>
		/// Drag record for one finger: startPos is fixed when the drag starts, and isSelect stays
		/// true only while the finger has not moved past half a line.
		/// </summary>
		class MyTouch {
			internal UiTouchBoss.Finger finger;
			internal Vector2 startPos;
			internal bool isSelect;

			internal MyTouch(UiTouchBoss.Finger _finger) {
				finger = _finger;
				startPos = finger.pixelPos;
				isSelect = true;
			}
		}

		/// <summary>
		/// -1 means no line is selected.
		/// </summary>
		private int selectionIndex=-1;
		private bool wasDragging;

		private Dictionary<int, MyTouch> dragDic;
		private float scrollFrac;
		private int Y;
		private int X;

		private bool initted;

		private bool useTouch = true;

		public void setBackColor(Color _color) {
			Image im = GetComponent<Image>();
			if(im != null) {
				im.color = _color;
			}
		}

		public bool androidScrollbar = true;

		/// <summary>
		/// Hook run from Awake before init.
		/// </summary>
		public virtual void awake() {
			// if we are not on android (and this is not the desktop game
			// disable the scol bar stuff
			if(scrollBar != null && !androidScrollbar && !desktop) {
				scrollBar.gameObject.SetActive(false);
				scrollBar = null;
			}
		}

		private void OnEnable() {
			// New dictionary and history on each enable, so drags started before a disable are not
			// carried over.
			dragDic = new Dictionary<int, MyTouch>();
			scrollHistory = new ScrollHistory[4];
			UiTouchBoss.addReceiver(this);
		}

		private void OnDisable() {
			UiTouchBoss.subReceiver(this);
		}

		/// <summary>
		/// Takes ownership of _items: the old items are unparented but not destroyed, the
		/// scroll and coast state goes back to the top, and no line is selected.
		/// </summary>
		public void setList(List<Item> _items) {
			init();
			selectionIndex = -1;
			iScrollHistory = 0;
			coastSpeed = 0; wasDragging = false;
			scrollFrac = 0;
			scrollPixel = 0;
			if(scrollBar != null) {
				scrollBar.value = 0;
			}
			if(itemList != null) {
				foreach(Item i in itemList) {
					i.thing.transform.SetParent(null);
				}
			}
			itemList = _items;
			if(itemList != null) {
				foreach(Item i in itemList) {
					i.thing.transform.SetParent(gameObject.transform); 
				}
			}
		}

		/// <summary>
		/// Unparents the items without destroying them; the scroll state is left as it was.
		/// </summary>
		public void clearList() {
			if(itemList == null) {
				return;
			}

			foreach(Item i in itemList) {
				i.thing.transform.SetParent(null);
			}
			itemList = null;
		}

		public int getSelectionIndex() {
			return selectionIndex;
		}

		public void setSelectionIndex(int _selectionIndex) {
			// Out-of-range indexes are ignored; a valid one is stored and every listener is told,
			// with a zero position.
			if(_selectionIndex<0 || _selectionIndex >= itemList.Count) {
				return;
			}
			selectionIndex = _selectionIndex;
			foreach(OnLineClick l in onClickList) {
				l.onLineClick(this, selectionIndex, Vector2.zero);
			}
		}

		public void setItemSize(int _itemSize) {
			itemHeight = _itemSize;
		}

		/// <summary>
		/// Runs its body once; it also drops any item list, so setList calls it before storing new
		/// items.
		/// </summary>
		private void init() {
			if(!initted) {
				initted = true;
				Y = scrollAxis;
				X = 1-scrollAxis;
				itemList = null;
				if(scrollBar!=null) {
					if(!androidScrollbar) {
						scrollBar.gameObject.SetActive(false);
						scrollBar = null;
					} else {
						scrollBar.gameObject.SetActive(true);
					}
				}
			}
		}

		void Awake() {
			awake();
			init();
		}

		public bool isListener(OnLineClick _onClick) {
			return onClickList!=null && onClickList.Contains(_onClick);
		}

		public void addListener(OnLineClick _onClick) {
			onClickList.Add(_onClick);
		}

		public void subListener(OnLineClick _onClick) {
			onClickList.Remove(_onClick);
		}

		public void clearListeners() {
			if(onClickList == null) {
				Debug.Log("woops");
			}
			onClickList.Clear();
		}

		void Update() {
			if(itemList == null) {	
				return;
			}
			// if the orientation has changed
			Y = scrollAxis;	
			X = 1-scrollAxis;

			// For example 10 lines of 20 px with border 4 give 208 px; in a 150 px window
			// maxScrollPixel is 58, and a list shorter than the window gets 0.
			float listHeight = itemHeight * itemList.Count + 2*border;

            XRange2 r = Util.getRange(gameObject);
            Vector2 winSize = r.getSize();
            float windowHeight = winSize[Y];
			maxScrollPixel = listHeight - windowHeight;
			maxScrollPixel = Mathf.Max(maxScrollPixel, 0);

            windowWidth = winSize[X];

			updateInput();
			updatePositions();
		}

		// called after Update() and updateInput()
		void updatePositions() {
			Vector2 extents = Vector2.zero;
			Vector2 pos = Vector2.zero;
			extents[X] = windowWidth;
			extents[Y] = itemHeight;
			pos[X] = 0;
			pos[Y] = -scrollPixel;
			pos[Y] += border;

			for(int i = 0; i<itemList.Count; i++) {
				GameObject thing = itemList[i].thing;
				RectTransform rt = thing.GetComponent<RectTransform>();
				Vector2 tl = pos;
				Vector2 br = tl + extents;

				Util.setGuiAreaTL(rt, tl, br, false);

				pos[Y] += itemHeight;
			}
		}

		// called from Update() before updatePositions
		//		- looks at inputs
		//		- chnges scrollPixel
		void updateInput() {
			// The bar value is read in before input and written back after, so a user move of the
			// bar and a scroll by input both end up in it.
			if(scrollBar != null) { 
				scrollFrac = scrollBar.value;
			}
			if(useTouch) {
				touchListInput();
			} else {
				mouseListInput();
			}

			if(scrollBar != null) {
				scrollBar.value = scrollFrac;
			}
		}

		void mouseListInput() {
			scrollPixel = scrollFrac * maxScrollPixel;

			Vector2 pos = Input.mousePosition;
			Vector2 tl, br;

			Util.getRange(GetComponent<RectTransform>(), out tl, out br);
			bool overWindow = pos.x >= tl.x &&
								pos.x <= br.x &&
								pos.y >= tl.y &&
								pos.y <= br.y;

			if(maxScrollPixel!=0) {
				if(overWindow) {

					float ws = Input.GetAxis("Mouse ScrollWheel");
					// One wheel unit moves mouseWheelSpeed lines; the clamp keeps the offset
					// within 0..maxScrollPixel.
					float delta = ws * mouseWheelSpeed * itemHeight;

					scrollPixel -= delta;
					scrollPixel = Mathf.Clamp(scrollPixel, 0, maxScrollPixel);

					scrollFrac = scrollPixel / maxScrollPixel;
	
				}

			}

			int i = -1;
			if(overWindow) {
				// Distance from the window's top edge into the list, plus the scroll offset;
				// dividing by the line height gives the line under the mouse.
				float dist = scrollPixel + (br[Y] - pos[Y]);

				if(itemHeight > 0) {
					dist -= border;	// adjust for border
					int index = (int)(dist / itemHeight);
					if(index >= 0 && index<itemList.Count && Input.GetMouseButtonDown(0)) {
						i = index;
						foreach(OnLineClick l in onClickList) {
							l.onLineClick(this, i, Vector2.zero);
						}
					}
				}
				selectionIndex = i;
			} else {
				selectionIndex = -1;
			}

		}

		int getListLine(Vector2 pos) {
			Vector2 tl, br;
			Util.getRange(GetComponent<RectTransform>(), out tl, out br);
			float dist;
			// Along y the list runs down from the top edge br; along x it runs from the left edge
			// tl.
			if(Y == 1) {
				dist = scrollPixel + (br[Y] - pos[Y]);
			} else {
				dist = scrollPixel + (pos[Y] - tl[Y]);
			}
			if(itemHeight > 0) {
				dist -= border;	// adjust for border
				int index = (int)(dist / itemHeight);
				if(index >= 0 && index<itemList.Count) {
					return index;
				}
			}
			return -1;
		}

		// touchbooss
		public void tchOnTap(UiTouchBoss.Finger _finger) {

			if(!useTouch) {
				return;
			}

			Vector2 tl, br;
			Vector2 pos = _finger.pixelPos;
			Util.getRange(GetComponent<RectTransform>(), out tl, out br);
			if(isOverWindow(pos, tl, br)) {
				int index = getListLine(pos);
				if(index >= 0) {
					selectionIndex = index;
						foreach(OnLineClick l in onClickList) {
							l.onLineClick(this, selectionIndex, pos);
						}
				}
			}
		}

		// touchbooss
		public bool tchOnDragStart(UiTouchBoss.Finger _finger) {

			if(!useTouch) {
				return false;
			}
			Vector2 tl, br;
			Vector2 pos = _finger.pixelPos;
			Util.getRange(GetComponent<RectTransform>(), out tl, out br);
			if(isOverWindow(pos, tl, br)) {
				// takes this drag as part of scroll
				dragDic[_finger.id] = new MyTouch(_finger);
				// Returning true tells UiTouchBoss this list takes the drag.
				return true;
			}

			return false;
		}

		// touchbooss
		public void tchOnDragContinue(UiTouchBoss.Finger _finger) {
			MyTouch mt;
			if(dragDic.TryGetValue(_finger.id, out mt)) {
				mt.finger = _finger;
				// With 40 px lines, moving more than 20 px along the scroll axis turns the touch
				// into a scroll, and its end selects nothing.
				if(Mathf.Abs((_finger.pixelPos - mt.startPos)[Y])>itemHeight*0.5f) {
					mt.isSelect = false;
				}
			}
		}

		// touchbooss
		public void tchOnDragEnd(UiTouchBoss.Finger _finger) {
			if(!useTouch) {
				return;
			}
			MyTouch mt;

			if(dragDic.TryGetValue(_finger.id, out mt)) {

				// Only a touch that stayed within half a line of where it started counts as a pick
				// of the line under it.
				if(mt.isSelect) {
					Vector2 tl, br;
					Vector2 pos = _finger.pixelPos;
					Util.getRange(GetComponent<RectTransform>(), out tl, out br);
					float dist;
					if(Y == 1) {
						dist = scrollPixel + (br[Y] - pos[Y]);
					} else {
						dist = scrollPixel + (pos[Y] - tl[Y]);
					}
					if(itemHeight > 0) {
						dist -= border;	// adjust for border
						int index = (int)(dist / itemHeight);
						if(index >= 0 && index<itemList.Count) {
							selectionIndex = index;
							foreach(OnLineClick l in onClickList) {
								l.onLineClick(this, selectionIndex, pos);
							}
						}
					}
				}
				// Once the entry is removed, dragDic may be empty, which touchListInput reads as a
				// release and starts coasting.
				dragDic.Remove(_finger.id);
			}
		}

		// called from Update before updatePositions
		//		- looks at inputs
		//		- chnges scrollPixel
		void touchListInput() {

			if(!useTouch) {
				return;
			}

			bool scrolledViaScrollBar = false;
			if(scrollBar != null) {
				// A bar value that differs from the one this list last wrote means the user moved
				// the bar; finger drags are then ignored for this frame.
				if(scrollBar.value != lastScrollBarValue) {
					scrolledViaScrollBar = true;
					lastScrollBarValue = scrollBar.value;
				}
			}

			Vector2 tl, br;
			Util.getRange(GetComponent<RectTransform>(), out tl, out br);

			if(scrollBar != null) { 
				scrollFrac = scrollBar.value;
			}
			if(coastTime != 0) {
				if(maxScrollPixel == 0) {
					coastSpeed = 0;
				} else {
					coastTime -= Time.deltaTime;
					if(coastTime <= 0) {
						coastTime = 0;
					} else {
						// Speed falls linearly as coastTime runs out; with coastSpeed 0.5,
						// inertiaTime 1, half the time left and a 0.02 s frame, scrollFrac moves
						// 0.005.
						scrollFrac += (coastSpeed * Time.deltaTime) * (coastTime / inertiaTime); 
						scrollFrac = Mathf.Clamp01(scrollFrac);
						scrollPixel = scrollFrac * maxScrollPixel;
					}
				}
			}

			// Brings scrollPixel and scrollFrac back in step after a bar move or coasting; with no
			// range both stay at the top.
			if(maxScrollPixel != 0) {
				scrollPixel = scrollFrac * maxScrollPixel;
				scrollPixel = Mathf.Clamp(scrollPixel, 0, maxScrollPixel);
				scrollFrac = scrollPixel / maxScrollPixel;
			} else {
				scrollFrac = 0;
			}


			// if there are no fingers down
			bool overWindow = false;
			if(dragDic.Count == 0) {
				// First frame after the last finger lifts: the samples turn into a coast speed.
				if(wasDragging) {
					if(iScrollHistory > 0) {

						int dataPoints = iScrollHistory;	// iScrollHistory is exacter than length

						float totTime = 0;
						for(int i = 0; i<dataPoints; i++) {
							totTime += scrollHistory[i].dTime;
						}

						if(totTime != 0) {
							ScrollHistory first = scrollHistory[0];							
							ScrollHistory last = scrollHistory[iScrollHistory-1];							
							// For example samples 0.20, 0.22, 0.25 and 0.30 with 0.02 s each sum
							// to 0.08 s, giving (0.30 - 0.20) / 0.08 = 1.25 fractions per second.
							coastSpeed = (last.value - first.value) / totTime;
							coastTime = inertiaTime;
						} else {
							coastSpeed = 0;
						}
					}
					// the next drag keeps samples of its own
					iScrollHistory = 0;
				}
			} else {
				// Movements of all fingers on this list add up, so two fingers dragging together
				// scroll twice as far.
				if(!scrolledViaScrollBar) {
					Vector2 tot  = Vector2.zero;

					foreach(KeyValuePair<int, MyTouch> p in dragDic) {
						UiTouchBoss.Finger f = p.Value.finger;
						tot += (f.pixelPos - f.oldPixelPos);
						overWindow = overWindow || isOverWindow(f.pixelPos, tl, br);
					}	
					// Along y, moving a finger up raises scrollPixel; along x, moving it left
					// does.
					if(Y == 1) {	
						scrollPixel = Mathf.Clamp(scrollPixel+tot[Y], 0, maxScrollPixel);
					} else {	
						scrollPixel = Mathf.Clamp(scrollPixel-tot[Y], 0, maxScrollPixel);
					}

					if(maxScrollPixel>0) {
						scrollFrac = scrollPixel / maxScrollPixel;
					} else {
						scrollFrac = 0;
					}

					// At most four samples are kept: when full, the oldest is shifted out so the
					// speed comes from the last four dragged frames.
					int il = scrollHistory.Length;
					if(iScrollHistory == il) {
						// shift all up
						for(int i = 1; i<il; i++) {
							scrollHistory[i-1] = scrollHistory[i];
						}
						iScrollHistory--;
					}

					scrollHistory[iScrollHistory++] = new ScrollHistory {
						dTime = Time.deltaTime,							
						value = scrollFrac,
					};
				}
			}
			wasDragging = dragDic.Count>0;

			// desktop
			if(!wasDragging) {
				// Without a touch drag, the mouse wheel scrolls the list when the pointer is
				// inside the window.
				Vector2 pos = Input.mousePosition;
				overWindow = pos.x >= tl.x &&
									pos.x <= br.x &&
									pos.y >= tl.y &&
									pos.y <= br.y;
				if(maxScrollPixel!=0) {
					if(overWindow) {
						float ws = Input.GetAxis("Mouse ScrollWheel");
						float delta = ws * mouseWheelSpeed * itemHeight;
						scrollPixel -= delta;
						scrollPixel = Mathf.Clamp(scrollPixel, 0, maxScrollPixel);

						scrollFrac = scrollPixel / maxScrollPixel;
					}
				}
			}

			if(scrollBar != null) { 
				scrollBar.value = scrollFrac;
				// the list's own move of the bar is no move by the user
				lastScrollBarValue = scrollFrac;
			}
		}

		private float lastScrollBarValue;


		/// <summary>
		/// Inclusive on all four edges.
		/// </summary>
		private bool isOverWindow(Vector2 _pos, Vector2 min, Vector2 max) {
			return _pos.x >= min.x && _pos.x <= max.x && _pos.y >= min.y && _pos.y <= max.y;
		}

		/// <summary>
		/// Wraps the GameObject that updatePositions places each frame through its RectTransform.
		/// </summary>
		[System.Serializable]
		// these are assumed to be transforms with -0.5, -0.5 and 0.5, 0.5 in normalised anchor space
		public class Item {
			public GameObject thing;

			public Item(GameObject _thing) {
				thing = _thing;
			}

			public Item() {
			}
		}

	}
}
