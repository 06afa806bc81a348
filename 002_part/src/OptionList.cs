/*
 * Steps through a list of strings with two buttons. It shows "key: item" in a label and either
 * wraps or clamps at the ends. init must be called before a click, getItem or limitRange, because
 * they all read setup.
 */
using System.Collections.Generic;
using UnityEngine;

public class OptionList : MonoBehaviour {

    public class Setup {
      public string key;
      public List<string> items = new List<string>();
      public string startItem;
      public bool clamp;
    }

    public UnityEngine.UI.Button upList;
    public UnityEngine.UI.Button downList;
    public UnityEngine.UI.Text label;

    Setup setup;
    int itemIndex;

    void Start () {
      upList.onClick.RemoveAllListeners();
      upList.onClick.AddListener(onPlus);
      downList.onClick.RemoveAllListeners();
      downList.onClick.AddListener(onMinus);
    }
	
    // Update is called once per frame
    void Update () {
		
	}

    public int getItemIndex() {
      return itemIndex;
    }
    
    public string getItem() {
      return setup.items[itemIndex];
    }
    
    /// <summary>
    /// An unknown or null startItem falls back to the first item.
    /// </summary>
    public void init(Setup _setup) {
      setup = _setup;
      itemIndex = -1;
      for (int i = 0; i < setup.items.Count; i++) {
        if (setup.items[i] == _setup.startItem) {
          itemIndex = i;
          break;
        }
      }
      if (itemIndex == -1) {
        itemIndex = 0;
      }
      refresh();
    }

    /// <summary>
    /// With 4 items, clamping keeps -1 at 0 and 4 at 3, while wrapping turns -1 into 3 and 4 into
    /// 0; wrapping is exact for inputs down to -Count.
    /// </summary>
    public int limitRange(int x) {
      if (setup.clamp) {
        return Mathf.Clamp(x, 0, setup.items.Count - 1);
      } else {
        return (x + setup.items.Count) % setup.items.Count;
      }
    }

    public void onPlus() {
      itemIndex = limitRange(itemIndex + 1);
      refresh();
    }

    public void onMinus() {
      itemIndex = limitRange(itemIndex - 1);
      refresh();
    }

    void refresh() {
      label.text = " " + setup.key + ": " + getItem();
    }
}
