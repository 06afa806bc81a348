/*
 * Runs a menu with three states. In the active state it shows one clone of a template item per
 * entry, returns to a demo state after an idle timeout, and records which clone a mouse release
 * lands in. In the demo state the items are hidden until a click or Escape. The waitRelease state
 * then waits for the button to come up before returning to active, so the release that ends the
 * demo is never read as a selection. setItems must run before Update, which walks the clone list.
 * Callers poll getSelection for the chosen item's id.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuFrontEnd : MonoBehaviour {

  /// <summary>
  /// active accepts clicks, demo hides the menu, and waitRelease absorbs the button release that
  /// ended the demo.
  /// </summary>
  enum Mode {
    active,
    demo,
    waitRelease
  }

  public GameObject menuItem;
  public GameObject topSpacer;
  public GameObject botSpacer;
  public GameObject logo;
  public UnityEngine.UI.Text title;
  public GameObject titleBox;

  /// <summary>
  /// Holds the clones made by setItems; it stays null until the first setItems call.
  /// </summary>
  List<GameObject> items = null;
  List<Item> itemList;
  /// <summary>
  /// Index into itemList of the clicked row, or -1 when nothing has been chosen since the last
  /// setItems.
  /// </summary>
  int selection = -1;
  /// <summary>
  /// Seconds without mouse movement, key press or button hold while active.
  /// </summary>
  float idleTime = 0.0f;
  Vector2 lastMousePos;
  string titleTxt;
  Mode mode;

  public class Item {
    public Item(string _text, int _id) {
      text = _text; id = _id;
    }
    public string text;
    public int id;
  }

  /// <summary>
  /// Minimum mouse travel, in screen pixels, that counts as activity.
  /// </summary>
  public float movingMouse = 3.0f;

  void Update() {
    switch (mode) {
    case Mode.active:
      // go back into a demo after 'options.timeOut' seconds of inactivity.
      if (titleTxt != null) {
        titleBox.SetActive(true);
        logo.SetActive(false);
        title.text = titleTxt;
      } else {
        titleBox.SetActive(false);
        logo.SetActive(true);
      }
      bool noActivity = true;
      Vector2 thisMousePos = Input.mousePosition;
      // lastMousePos only moves when the threshold is passed, so slow drift adds up: three frames
      // of 1.5 pixels reach 4.5 > 3 and reset the idle clock.
      float movement = (thisMousePos - lastMousePos).magnitude;
      if (movement > movingMouse) {
        noActivity = false;
        lastMousePos = thisMousePos;
      }
      if (Input.anyKeyDown || Input.GetMouseButton(0)) {
        noActivity = false;
      }
      if (noActivity) {
        idleTime += Time.deltaTime;
      } else {
        idleTime = 0;
      }
      // Timeout index 0 means 0 seconds and turns the timeout off.
      bool timeOut = Main.options.enableTimeout() && idleTime >=  Main.options.getTimeout();
      if (timeOut) {
        mode = Mode.demo;
      } else {
        // Selection is taken on release; if rects overlap, the last matching row in the loop wins,
        // and it persists until setItems clears it.
        if (Input.GetMouseButtonUp(0)) {
          for (int i = 0; i < items.Count; i++) {
            Vector2 mousePos = Input.mousePosition;
            UnityEngine.UI.Text text = items[i].GetComponentInChildren<UnityEngine.UI.Text>();
            Transform container = text.gameObject.transform.parent;
            RectTransform rect = container.gameObject.GetComponent<RectTransform>();
            Vector2 range0, range1;
            Util.getRange(rect, out range0, out range1);
            if (mousePos.x >= range0.x &&
                mousePos.x <= range1.x &&
                mousePos.y >= range0.y &&
                mousePos.y <= range1.y) {
              selection = i;
            } 
          }
        }
      }
      break;
    case Mode.demo:
      titleBox.SetActive(false);
      logo.SetActive(true);
      if (Input.GetMouseButton(0) || Input.GetKeyDown(KeyCode.Escape)) {
        mode = Mode.waitRelease;
      }
      break;
    case Mode.waitRelease: 
      titleBox.SetActive(false);
      logo.SetActive(true);
      // The switch back happens in the release frame itself, so the active branch never sees that
      // frame's GetMouseButtonUp.
      if (Input.GetMouseButton(0) == false) {
        mode = Mode.active; 
        idleTime = 0.0f; 
        lastMousePos = Input.mousePosition;
      }
      break;
    }

    // Clones are visible only while active.
    foreach (GameObject item in items) {
      item.SetActive(mode == Mode.active);
    }
  }

  public int getSelection() {
    // Maps the row index back to the id the caller supplied.
    return selection >= 0 ? itemList[selection].id : -1;
  }

  public void  setItems(List<Item> _items, string _title) {
    mode = Mode.active;
    titleTxt = _title;
    if (_title == null) {
      titleBox.SetActive(false);
      logo.SetActive(true);
    } else {
      titleBox.SetActive(true);
      logo.SetActive(false);
      title.text = _title;
    }
    itemList = _items;
    // Enables the whole tree, then hides the template so that only clones show.
    Util.enableTree(base.gameObject, true);
    menuItem.SetActive(false);
    idleTime = 0.0f;
    lastMousePos = Input.mousePosition;
    selection = -1;
    if (items == null) { 
      items = new List<GameObject>();
    } else {
      // Old clones are destroyed at once rather than at frame end, so they are gone before new
      // ones are parented.
      foreach (GameObject pad in items) {
        DestroyImmediate(pad);
      }
      items.Clear();
    }
    // SetParent appends as the last child, so detaching both spacers and re-adding the top one,
    // then the clones, then the bottom spacer, orders them top spacer, items, bottom spacer (when
    // the template shares the spacers' parent).
    Transform parent = topSpacer.transform.parent;
    topSpacer.transform.SetParent(null);
    botSpacer.transform.SetParent(null);
    topSpacer.transform.SetParent(parent);
    for (int i = 0; i < _items.Count; i++) {
      GameObject item = GameObject.Instantiate(menuItem);
      item.SetActive(true);
      items.Add(item);
      UnityEngine.UI.Text[] texts = item.GetComponentsInChildren<UnityEngine.UI.Text>(true);
      if (texts.Length == 0) {
        Util.logger("ERROR: couldnt find text");
      }
      UnityEngine.UI.Text text = texts[0]; 
      text.text = itemList[i].text;
      item.transform.SetParent(menuItem.transform.parent);
      // Re-parenting keeps world scale by default, so the local scale is reset to 1.
      item.transform.localScale = new Vector3(1, 1, 1);
    }
    botSpacer.transform.SetParent(parent);
  }
}
