using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using DalviLin;

namespace UiStuff {
	/// <summary>
	/// Pop-up menu. Each submenu is a clone of this object, parented under it; only the top menu
	/// reads input and passes it down the chain.
	/// </summary>
	public class UiMenu : MonoBehaviour {

		public Text textTemplate;

		public class Item {
			public bool enabled;
			public string text;
			public int id;
			public List<Item> children = new List<Item>();

			/// <summary>
			/// Null children means a leaf; a non-null list, even an empty one, opens a submenu when
			/// hovered.
			/// </summary>
			public Item(string _text, int _id, List<Item> _children = null) {
				enabled = true;
				text = _text;
				id = _id;
				children = _children;
			}
		}
		private Vector2 relPos;
		private List<Item> menuItems;
		private List<GameObject> items;
		private int selection;

		private bool finished = false;
		private GameObject childMenu = null;
		private int itemId;

		float itemHeight = 10;
		float menuWidth = 100;

		void Awake() {
			textTemplate.gameObject.SetActive(false);
		}

		void updateInput() {
			UiMenu childMenuComponent = (childMenu == null ? null : childMenu.GetComponent<UiMenu>());

			// first look down at the children, if there are children
			if(childMenuComponent != null) {
				// The deepest submenu is handled first so its result is ready before its parent
				// checks it.
				childMenuComponent.updateInput();
			}

			// now handle my own selection
			XRange2 iconRange = Util.getRange(gameObject);	// my transform
			float menuHeight = itemHeight * items.Count;
			menuHeight += (itemHeight*0.5f);	// for the bottom and top margin

			if(!finished) {
				// if my child menu is finished, check if it's selected anything
				if(childMenuComponent != null && childMenuComponent.isFinished()) {
					// A submenu closed with Escape sets selection to -1 and is not taken as a
					// choice.
					if(childMenuComponent.selection >= 0) {
						itemId = childMenuComponent.itemId;
						finished = true;
						Destroy(childMenu);
						childMenu = null;
					}
				}

				if(!finished) {	
					// now look at our inputs
					Vector2 pos = Input.mousePosition;
					if(!iconRange.contains(pos)) {
					} else {
						float relY = (iconRange.hi.y-pos.y);
						int newSelection = (int)(relY / itemHeight);
						
						if(newSelection < 0 || newSelection >= items.Count) {
							newSelection = -1;
						}

						// Only a change of hover rebuilds the submenu, so one is not recreated
						// every frame.
						if(newSelection != selection) {
							// kill off my child menu
							if(childMenu != null) {
								Destroy(childMenu);
								childMenu = null;
							}

							if(newSelection >= 0) {
								Item item = menuItems[newSelection];

								if(item.children != null) {
									// no child, so we are creating one
									childMenu = Instantiate(gameObject);
									childMenu.transform.SetParent(transform);

									UiMenu m = childMenu.GetComponent<UiMenu>();

									Vector2 cpos = relPos;
									cpos.x = 0;
									cpos.y = 0;

									m.startWithItems(item.children, cpos);
								} 
							}
						}
						selection = newSelection;
					}

					if(Input.GetMouseButtonUp(0)) {
						// Releasing outside the menu finishes it with id -1.
						itemId = (selection >= 0 && iconRange.contains(pos) ? menuItems[selection].id : -1);
						finished = true;
					}
					if(Input.GetKeyDown(KeyCode.Escape)) {
						finished = true;
						selection = -1;
					}
				}
			}
		}

		void Update() {
			float menuHeight = itemHeight * items.Count;
			menuHeight += (itemHeight*0.5f);	// for the bottom and top margin

			Vector2 tl = new Vector2(relPos.x-menuWidth, relPos.y);
			Vector2 br = new Vector2(tl.x+menuWidth, menuHeight+relPos.y);

			// a kluge to position *within*
			Util.setGuiAreaTL(GetComponent<RectTransform>(), tl, br, false);


			tl.x = 0;	// we are drawing these things relative to ourselves
			tl.y = 0;
			br.x = menuWidth;
			br.y = itemHeight;
			for(int i = 0; i<items.Count; i++) {
				RectTransform t = items[i].GetComponent<RectTransform>();

				items[i].GetComponent<Text>().fontSize = (int)itemHeight;
				br.y = tl.y + itemHeight;	// !! asumes the anchors are ok
				Util.setGuiAreaTL(t, tl, br, false);
				tl.y = br.y;
			}
			// A submenu's parent is another menu, so only the top menu drives updateInput.
			bool isTopMenu = (transform.parent.gameObject.GetComponent<UiMenu>() == null);
			if(isTopMenu) {
				updateInput();
			}
		}

		public void setItemHeight(float height) {
			itemHeight = height;
			// Width is the widest item text plus one line height of padding.
			menuWidth = 0;  // hack: but Mathf.Max won't work because of the negatives
			foreach(GameObject go in items) {
				Text txt = go.GetComponent<Text>();
				menuWidth = Mathf.Max(menuWidth, txt.preferredWidth);
			}
			menuWidth += height;

			if(childMenu != null) {
				childMenu.GetComponent<UiMenu>().setItemHeight(height);
			}
		}

		public bool isFinished() {
			return finished;
		}
		
		public void startWithItems(List<Item> _menuItems, Vector2 _relPos) {
			relPos = _relPos;
			menuItems = _menuItems;
			finished = false;
			selection = -1;
			itemId = -1;

			List<GameObject> oldItems = new List<GameObject>();
			foreach(Transform t in transform) {
				GameObject go = t.gameObject;
				// The hidden template is a child as well; it is kept, since it is cloned for each
				// item.
				if(go != textTemplate.gameObject) {
					oldItems.Add(go);
				}
			}

			if(items == null) {
				items = new List<GameObject>();
			}

			foreach(GameObject go in oldItems) {
				Destroy(go);
			}
			items.Clear();
			
			foreach(Item mi in menuItems) {
				string txt = mi.text;
				GameObject res = Instantiate(textTemplate.gameObject);

				res.SetActive(true);
				items.Add(res);
				res.transform.SetParent(gameObject.transform); // created as children of me, so I can tell them to go away

				Text t = res.GetComponent<Text>();
				t.text = " " + txt;
			}
		}

		public int getItemIndex() {
			return itemId;
		}
	}
}
