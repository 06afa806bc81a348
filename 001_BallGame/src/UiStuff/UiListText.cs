/*
 * Turns a list of TextItem names and colours into list lines by cloning textPrefab once per item,
 * then hands the clones to the base list. resList and sourceList are kept in the same order as the
 * base items, so an index from the base selection also finds the source name and the clone to
 * refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using DalviLin;

namespace UiStuff {
	public class UiListText : UiList {

		public class TextItem {
			public string name;
			public Color color = Color.white;

			public TextItem() {
			}
			public TextItem(string _name, Color _color) {
				name = _name;
				color = _color;
			}
		}

		public Text textPrefab;

		private List<GameObject> resList;

		private List<TextItem> sourceList;


		public string getSelectionText() {
			int index = getSelectionIndex();
			return (index<0 ? null : sourceList[index].name);
		}

		public void refreshItem(int index) {
			Text t = resList[index].GetComponent<Text>();
			if(t!=null) {
				// The leading space matches the text setList writes.
				t.text = " " + sourceList[index].name;
				t.color = sourceList[index].color;
			}
		}
		public void refreshColors() {
			for(int i=0;i<resList.Count; i++) {
				Text t = resList[i].GetComponent<Text>();
				t.color = sourceList[i].color;
			}
		}

		public void setSelectionString(string s) {
			for(int i=0; i<sourceList.Count; i++) {
				if(s == sourceList[i].name) {
					setSelectionIndex(i);
					break;
				}
			}
		}

		public void setList(List<TextItem> _textItems) {
			// Old clones are unparented by clearList and then destroyed at once, so no line of the
			// old list stays in the new one.
			sourceList = _textItems;
			textPrefab.gameObject.SetActive(false);
			clearList();
			if(resList != null) {
				foreach(GameObject go in resList) {
					DestroyImmediate(go);
				}
				resList.Clear();
			} else {
				resList = new List<GameObject>();
			}

			List<Item> items = new List<Item>();
			foreach(TextItem t in _textItems) {
				Item item = new Item();
				GameObject res = Instantiate(textPrefab.gameObject);
				res.name = "# " + t.name;
				res.SetActive(true);
				item.thing = res;
				// Kept so the next setList or setFontSize can reach every clone.
				resList.Add(res);		// so we don't have to loose this again later
				Text txt = item.thing.GetComponent<Text>();
				txt.text = " " + t.name;
				txt.color = t.color;

				items.Add(item);
			}

			base.setList(items);
		}

		public void setFontSize(int _fontSize) {
			if(resList != null) {
				foreach(GameObject go in resList) {
					Text t = go.GetComponent<Text>();
					t.fontSize = _fontSize;
				}
			}
			// Line height is 1.2 times the font size in integer maths, for example 25 gives 30.
			setItemSize(_fontSize * 12 / 10);
		}

	}
}
