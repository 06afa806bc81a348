/*
 * Shows an XmlDoc as a scrolling page inside a mode, with a generated table-of-contents page the
 * user can switch to. setDoc or loadFile renders the document and its index into two RDoc objects,
 * and showPage keeps one of them active as currentPage. Each update fits the camera to displayArea
 * and merges scroll input into docY from three sources: the scrollbar, finger drags registered
 * through the UiTouchBoss callbacks, and the mouse wheel. It then clamps docY, writes it back to
 * the scrollbar and moves the orthographic camera. Tapping an index entry uses the parallel
 * linkFrom and linkTo lists to jump to the linked item on the content page.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using DalviLin;

public class ModeDoc : Mode, UiStuff.UiTouchBoss.IEvent {
	/// <summary>
	/// Finger scroll states: idle waits for a finger, drag follows fingers, and coast keeps moving
	/// after release at a speed that fades to zero.
	/// </summary>
	private enum DragState {idle, drag, coast};
    /// <summary>
    /// One scroll sample: value is docY after a drag frame and dt is that frame's Time.deltaTime.
    /// </summary>
    private struct DragHistory
    {
        public float value;
        public float dt;
    }

	[System.Serializable]
	public class Theme {
		/// <summary>
		/// Key passed to ColorPreferences.get for the backdrop colour.
		/// </summary>
		public string bodyBack;
	}


	// ---------- objects ----------------
	public Button done;
	public Button fontUp;
	public Button fontDown;
	public Button indexToggle;
	public RDoc rDocPrefab;
	public GameObject	titleFrame;
	public Scrollbar	scrollBar;
	public RectTransform displayArea;
	public GameObject	backdrop;
	public Theme theme;
	public GameObject rootUi;
	public Camera			myCamera;
	// caches
	XmlDoc content;
	RDoc rContent;
	XmlDoc index;
	RDoc rIndex;
	// state
	RDoc currentPage;
	bool initted;
	bool finished;
	// scroll
	Dictionary<int, UiStuff.UiTouchBoss.Finger> dragDic;
    /// <summary>
    /// Newest sample at index 0 and the one before it at 1; nDragHistory counts how many are
    /// filled.
    /// </summary>
    DragHistory[] dragHistory = new DragHistory[2];
	DragState	dragState;
	int			nDragHistory;
	/// <summary>
	/// Scroll offset in world units: 0 shows the top of the page, and more negative values move the
	/// camera down, limited by the page height less the visible height.
	/// </summary>
	float		docY;
	int			fontSize;
	/// <summary>
	/// Counts down from dragCoastTime while coasting; its fraction of dragCoastTime scales the
	/// coast speed.
	/// </summary>
	float		dragCoastCounter;
	public float dragCoastTime = 1f;
	float		dragSpeed;
	public float scrollSpeed = 1f;
	// links
	List<XmlDoc.Item> linkTo = new List<XmlDoc.Item>();
	/// <summary>
	/// Parallel lists filled by getIndex: the contents entry at linkFrom[k] leads to the source
	/// item at linkTo[k].
	/// </summary>
	List<XmlDoc.Item> linkFrom = new List<XmlDoc.Item>();



	//-------------------------------------------------
	//
	//			initialisation
	//
	//-------------------------------------------------

    void OnEnable()
    {
        dragDic = new Dictionary<int, UiStuff.UiTouchBoss.Finger>();
        UiStuff.UiTouchBoss.addReceiver(this);
    }

    void OnDisable()
    {
        UiStuff.UiTouchBoss.subReceiver(this);
    }

    public void tchOnTap(UiStuff.UiTouchBoss.Finger _finger)
    {
		// A tap outside the document area only stops a coast, the same as a drag started outside
		// it.
		if (isOverWindow(_finger.pixelPos) == false) {
			if ( dragState == DragState.coast) {
				dragState = DragState.idle;
			}
			return;
		}
		// Taps only act on the index page; on the content page they do nothing.
		if ( currentPage == rIndex) {
			Ray r = myCamera.ScreenPointToRay(_finger.pixelPos);
			// first hit ray to page plane
			Vector2 p = r.origin;
			float  y;
			int	index = -1;
			int n = linkFrom.Count;
			// Picks the first entry whose following entry lies below the tap, or else the last
			// entry; e.g. entries at y 0, -1, -2 and a tap at y -1.5 give index 1. An entry whose
			// next y can't be found is passed over.
			for ( int i=0;i<n;i++) {
                if (i == n - 1)
                {
                    index = i;
                    break;
                }
                XmlDoc.Item I1 = linkFrom[i+1];
				if ( rIndex.tryGetItemY(out y, I1) && y < p.y) {
					index = i;
					break;
				}
			}
			// now leap back to content page
			showPage(rContent);
			// and move to destination
			XmlDoc.Item I = linkTo[index];
			scrollToItem(I);
			return;
		}
	}

	void scrollToItem( XmlDoc.Item item) {
		float y;
		// Does nothing when the current page can't place the item.
		if ( currentPage.tryGetItemY( out y, item) == false) {
			return;
		}
		setScrollY(y);
	}

	void setScrollY( float y) {
		float width = myCamera.pixelWidth;
		float height = myCamera.pixelHeight;
		// The visible height in world units is the line width times height/width; e.g. line width
		// 10 in an 800x600 view shows 7.5, so a page 20 high scrolls over [-12.5, 0]. A page
		// shorter than the view gets min 0 and a span of 0.
		float h = height/width*rContent.getLineWidth();
		float max = 0f;
		float min = -rContent.getDocHeight() + h;
		min = Mathf.Min(min, max);
		// set scroll
		docY = Mathf.Clamp( y, min, max);
		// set scrollbar
		float span = max - min;
		float s = (span != 0f) ? (docY - min)/(max - min) : 0f;
		// The bar runs the other way: docY 0 gives value 0 and docY at min gives value 1.
		scrollBar.value = 1f - s;
	}

	public bool tchOnDragStart(UiStuff.UiTouchBoss.Finger _finger)
    {
		// Returning true claims the drag; the finger stays in dragDic until tchOnDragEnd and is
		// read each frame by updateFingerScroll.
		if ( isOverWindow( _finger.pixelPos)) {
			dragDic[_finger.id] = _finger;
			return true;
		}
		if ( dragState == DragState.coast) {
			dragState = DragState.idle;
		}
		return false;
	}

	public void tchOnDragContinue(UiStuff.UiTouchBoss.Finger _finger)
    {
    }

    public void tchOnDragEnd(UiStuff.UiTouchBoss.Finger _finger)
    {
        if (dragDic.ContainsKey(_finger.id))
        {
            dragDic.Remove(_finger.id);
        }
    }



    public override void awake () {
		base.awake();
		init();
	}

	void init() {
		if ( initted) {
			return;
		}
		initted = true;
	}

	public override void enter () {
		base.enter();
		if ( scrollBar != null) {
			scrollBar.value = 0f;
		}
		nDragHistory = 0;
		dragState = DragState.idle;
		docY = 0;
		rootUi.SetActive( true);
		finished = false;
	}

	public override void exit () {
		base.exit();
		rootUi.SetActive( false);
		// update reads rContent, so after exit a new setDoc or loadFile must follow the next enter
		// before update runs.
		if ( rContent != null) {
			Destroy(rContent.gameObject);
			rContent = null;
		}
		if ( rIndex != null) {
			Destroy(rIndex.gameObject);
			rIndex = null;
		}
		index = null;
		content = null;
	}

	public override bool isFinished () {
		return	
			finished ||
			base.isFinished();
	}

	bool isOverWindow (Vector2 pos) {
		// Tests a pixel position against the screen range of displayArea.
		XRange2 r = Util.getRange( displayArea);
		return r.contains(pos);
	}

	// ---------- update --------------
	void setCameraArea ( RectTransform rt) {
		Vector2 min, max;
		Util.getRange(rt, out min, out max);
		Rect r = new Rect( min.x, min.y, max.x - min.x, max.y - min.y);
		// Limits camera rendering to the pixel rectangle covered by rt.
		myCamera.pixelRect = r;
	}

	void updateFingerScroll() {
		switch (dragState) {
		case DragState.idle:
			{
				// Any held finger moves idle to drag, starting a new history.
				if (dragDic.Count > 0) {
					dragState = DragState.drag;
					nDragHistory = 0;
				}
			}
			break;

		case DragState.drag:
			{
				if ( dragDic.Count == 0) {
					// Coasting needs two samples; a release after a single drag frame just stops.
					if ( nDragHistory > 1) {
						dragCoastCounter = dragCoastTime;
						dragState = DragState.coast;
                        // Oldest minus newest over the newest frame's dt; e.g. docY going from -3
                        // to -3.5 in 0.02 s gives 25, and the coast step subtracts it so docY
                        // keeps falling.
                        dragSpeed = dragHistory[nDragHistory - 1].value - dragHistory[0].value;
						// convert speed in world units/second
						float dt = 0f;
						for ( int i=0;i<nDragHistory-1;i++) {
							dt += dragHistory[i].dt;
						}
						if ( dt > 0f) {
							dragSpeed /= dt;
						}
						else {
							dragSpeed = 0f;
						}
					}
					else {
						dragState = DragState.idle;
					}
				}
				else {
					// work out fingers in pixels ( as opposed to screen normalized)
					Vector2 drag = Vector2.zero;
					// Sums the pixel movement of all held fingers this frame, so two fingers
					// moving together scroll twice as far.
					foreach (KeyValuePair<int, UiStuff.UiTouchBoss.Finger> kvp in dragDic) {
						UiStuff.UiTouchBoss.Finger finger = kvp.Value;
						drag += finger.pixelPos - finger.oldPixelPos;
					}

					// convert pixels to worldsSpace
					float pixelsHigh = myCamera.pixelHeight;
					float worldHigh = myCamera.orthographicSize*2f;
					// orthographicSize*2 is the view height in world units, so this scales pixels
					// to world units.
					Vector2 worldDrag = worldHigh/pixelsHigh*drag;

					// scroll
					docY -= worldDrag.y;

                    // Shifts the history one slot older before writing the newest sample at 0.
                    for (int i = 0; i < nDragHistory; i++)
                    {
                        int j = i + 1;
                        if (j < dragHistory.Length)
                        {
                            dragHistory[j] = dragHistory[i];
                        }
                    }
                    dragHistory[0].value = docY;
                    dragHistory[0].dt = Time.deltaTime;
                    nDragHistory = Mathf.Min(nDragHistory + 1, dragHistory.Length);

				}
			}
			break;

		case DragState.coast:
			//----------------------------------------------- coast
			{
				// A new finger interrupts the coast and starts a fresh drag.
				if (dragDic.Count > 0) {
					dragState = DragState.drag;
					nDragHistory = 0;
				}
				else if ( dragSpeed == 0f) {
					dragState = DragState.idle;
				}
				else {
					// The speed falls linearly from full to zero over dragCoastTime.
					docY -= dragSpeed*(dragCoastCounter/dragCoastTime)*Time.deltaTime;

					dragCoastCounter -= Time.deltaTime;
					if ( dragCoastCounter <= 0f) {
						dragState = DragState.idle;
					}
				}
			}

			break;
		}


		// limit scroll
		float width = myCamera.pixelWidth;
		float height = myCamera.pixelHeight;
		// Same limits as setScrollY, but taken from currentPage.
		float h = height/width*currentPage.getLineWidth();
		float max = 0f;
		float min = -currentPage.getDocHeight() + h;
		min = Mathf.Min(min, max);
		// set scroll
		docY = Mathf.Clamp( docY, min, max);
		// set scrollbar
		float span = max - min;
		float s = (span != 0f) ? (docY - min)/(max - min) : 0f;
		scrollBar.value = 1f - s;
	}

	public override void update () {
		base.update();
		// Done every frame so the camera follows any change to displayArea.
		setCameraArea( displayArea);
		// setup windows
		float width = myCamera.pixelWidth;
		float height = myCamera.pixelHeight;
		float h = height/width*rContent.getLineWidth();
		float max = 0f;
		float min = -rContent.getDocHeight() + h;
		min = Mathf.Min(min, max);
		// apply scroll bar
		if ( scrollBar != null) {
			// Reading the bar first lets a user's change to it move the page; otherwise the value
			// written at the end of the last frame maps back to the same docY.
			docY = (1f - scrollBar.value)*(max - min) + min;
		}
		updateFingerScroll();
		
		// scrollwheel
		float scrollWheel = Input.GetAxis("Mouse ScrollWheel")*rContent.getBaseLineHeight()*10f;
		docY += scrollWheel;
		docY = Mathf.Clamp( docY, min, max);
		// set scrollbar
		float span = max - min;
		float s = (span != 0f) ? (docY - min)/(max - min) : 0f;
		scrollBar.value = 1f - s;
		// set doc render camera
		myCamera.orthographic = true;
		// Half the visible height, so the view spans exactly the page's line width.
		myCamera.orthographicSize = rContent.getLineWidth()*(height/width)*0.5f;
		
		DalviLin.XTransform X = new DalviLin.XTransform();
		// Centres the camera on the line and puts the top of the view at docY.
		X.p.Set( rContent.getLineWidth()*0.5f,
						-rContent.getLineWidth()*(height/width)*0.5f + docY,
						-10f);
		X.copyTo(myCamera.transform);

		// size backdrop
		float halfWidth = myCamera.orthographicSize;
		float halfHeight = halfWidth*myCamera.aspect;
		if ( backdrop != null) {
			// halfWidth holds the half view height here, so the scale covers the full view width
			// in x and height in y, placed at the camera's x and y with z 5.
			backdrop.transform.localScale = new Vector3( halfHeight*2f, halfWidth*2f, 1f);
			backdrop.transform.rotation = Quaternion.identity;
			Vector3 p = myCamera.transform.position;
			p.z = 5;
			backdrop.transform.position = p;
		}
	}

	public override void refreshColors () {
		base.refreshColors();
		Color col = ColorPreferences.get(theme.bodyBack);
		// Keeps the preference colour but at 70% opacity.
		col = new Color( col.r, col.g, col.b, 0.7f);
		if ( backdrop != null) {
			MeshRenderer mr = backdrop.GetComponent<MeshRenderer>();
			mr.material.color = col;
		}
	}
	
	//-------------------------------------------------
	//
	//						Start
	//
	//-------------------------------------------------

	public override void start() {
		base.start();
		if ( done != null) {
			Util.addButtonListener(done, onDone);
		}
		if ( fontDown != null) {
			Util.addButtonListener(fontDown, onFontDown);
		}
		if ( fontUp != null) {
			Util.addButtonListener(fontUp, onFontUp);
		}
		if ( indexToggle != null) {
			Util.addButtonListener(indexToggle, onIndexToggle);
		}
	}


	//-------------------------------------------------
	//
	//						Doc
	//
	//-------------------------------------------------
	public void setDoc( XmlDoc _doc) {
		// The pages of an earlier document go, as at exit.
		if ( rContent != null) {
			Destroy(rContent.gameObject);
		}
		if ( rIndex != null) {
			Destroy(rIndex.gameObject);
			rIndex = null;
		}
		// Clearing currentPage makes showPage switch to the new page instead of returning early or
		// deactivating a page that is being destroyed.
		currentPage = null;
		content = _doc;
		rContent = getRenderDoc(content);
		showPage(rContent);
		// get index
		index = getIndex(content);
		if ( index != null) {
			rIndex = getRenderDoc(index);
		}
		if ( indexToggle != null) {
			indexToggle.gameObject.SetActive( index != null);
		}
	}

	public void loadFile(string _fileName) {
		setDoc(XmlDoc.loadFile(_fileName));
	}

	RDoc getRenderDoc( XmlDoc from) {
		// render
		GameObject g = GameObject.Instantiate(rDocPrefab.gameObject);
		// Kept under this object and inactive until showPage turns it on.
		g.transform.SetParent(transform);
		g.SetActive(false);
		RDoc r =  g.GetComponent<RDoc>();
		r.setFontSize(fontSize);
		r.setSource(from);
		return r;
	}

	/// <summary>
	/// Get table of contents version of doc
	/// </summary>
	/// <param name="from"></param>
	XmlDoc getIndex (XmlDoc from) {
		XmlDoc	r = new XmlDoc();
		r.document = new XmlDoc.Document();
		r.document.titleBar = new XmlDoc.TitleBar();
		r.document.titleBar.text = Words.get("INDEX") + ": " + from.document.titleBar.text;

		r.document.body = new XmlDoc.Body();
		r.document.border = new XmlDoc.Border(0.5f);
		XmlDoc.Contents contents = new XmlDoc.Contents();
		r.document.body.items.Add(contents);
		linkTo.Clear();
		linkFrom.Clear();

		int depth = 0;
		// Depth items set the indent for the entries after them, and Index items and Title items
		// with isIndex become entries; everything else is skipped. An entry at depth 2 gets a left
		// border of 2.
		foreach ( XmlDoc.Item I in from.document.body.items) {

			XmlDoc.Depth D = I as XmlDoc.Depth;
			if ( D != null) {
				depth = D.value;
				continue;
			}
			string text = null;
		    XmlDoc.Index index = I as XmlDoc.Index;
			if ( index != null) {
				linkTo.Add(index);
				text = index.text;
			}
			else {
		    	XmlDoc.Title t = I as XmlDoc.Title;
				if ( t != null && t.isIndex) {
					linkTo.Add(t);
					text = t.text;
				}
				else {
					continue;
				}
			}
			XmlDoc.ContentsEntry e = new XmlDoc.ContentsEntry();
			linkFrom.Add(e);
			contents.entries.Add(e);
			XmlDoc.Body b = new XmlDoc.Body();
			e.body = b;
			XmlDoc.TextString ts = new XmlDoc.TextString();
			ts.text = text;

			XmlDoc.Border rr = new XmlDoc.Border();
			rr.left = 1f*depth;
			rr.bottom = 0.25f;
			b.border = rr;
			b.items.Add(ts);
		}
		// No linkable items gives no index page.
		if ( linkTo.Count <= 0) {
			return null;
		}
		return r;
	}

    public override void enableGui(bool _enable)
    {
        base.enableGui(_enable);
		rootUi.SetActive(_enable);
	}

	public void setFontSize( int _size) {
		fontSize = _size;
	}
	public int getFontSize() {
		return fontSize;
	}

	void showPage( RDoc _doc) {
		// Showing the current page again does nothing, so its font and title are not reapplied.
		if ( currentPage == _doc) {
			return;
		}
		if ( currentPage != null) {
			currentPage.gameObject.SetActive(false);
		}
		currentPage = _doc;
		currentPage.gameObject.SetActive(true);
		currentPage.setFontSize( fontSize);
		Text t = titleFrame.GetComponentInChildren<Text>();
		// The title bar shows the shown page's own title, so the index page shows its INDEX
		// heading.
		t.text = currentPage.getSource().document.titleBar.text;
	}

	//-------------------------------------------------
	//
	//						Callbacks
	//
	//-------------------------------------------------

	public void onIndexToggle() {
		if ( rIndex == null) {
			return;
		}
		// Switches between the two pages; a switch to the index starts it at the top.
		showPage( (currentPage == rContent) ? rIndex : rContent);
		if ( currentPage == rIndex) {
			setScrollY(0f);
		}
	}

	public void onFontUp() {
		fontSize++;
		redraw();
	}

	public void onFontDown() {
		fontSize--;
		redraw();
	}

	void redraw() {
		// Rebuilds both pages with the new fontSize and shows the same kind of page as before;
		// currentPage is set directly, so showPage's title update is not run.
		bool	contentsPage = (rContent == currentPage);
		// re-instantiate own pages
		if ( rContent != null) {
			Destroy(rContent.gameObject);
			GameObject g = GameObject.Instantiate(rDocPrefab.gameObject);
			rContent =  g.GetComponent<RDoc>();
			rContent.setFontSize(fontSize);
			rContent.setSource(content);
		}
		if ( rIndex != null) {
			Destroy(rIndex.gameObject);
			GameObject g = GameObject.Instantiate(rDocPrefab.gameObject);
			rIndex =  g.GetComponent<RDoc>();
			rIndex.setFontSize(fontSize);
			rIndex.setSource(index);
		}
		if ( rIndex != null) {
			rIndex.gameObject.SetActive(!contentsPage);
		}
		rContent.gameObject.SetActive(contentsPage);
		currentPage = (!contentsPage) ? rIndex : rContent;
	}

	public void onDone() {
		// Read by isFinished to end the mode.
		finished = true;
	}

}
