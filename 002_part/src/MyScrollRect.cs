/*
 * Each frame places the view's first child from the scrollbar value. Vertically it slides the
 * child by the part that does not fit in the view. Horizontally it centres a narrower child.
 */
using UnityEngine;

public class MyScrollRect : MonoBehaviour {

  public UnityEngine.UI.Scrollbar scrollbar;

  void Start () {
  }
	
	// Update is called once per frame
	void Update () {

    Transform contentT = gameObject.transform.GetChild(0);
    if (contentT == null) {
      return;
    }
    RectTransform contentR = contentT.gameObject.GetComponent<RectTransform>();
    if (contentR == null) {
      return;
    }

    float height0 = contentR.rect.height;
    float width0 = contentR.rect.width;

    RectTransform viewR = gameObject.GetComponent<RectTransform>();
    float height1 = viewR.rect.height;
    float width1 = viewR.rect.width;

    float hOverflow = height0 - height1;
    hOverflow = Mathf.Max(hOverflow, 0.0f);
    // Value 1 shows the top. With content 500 high in a view 300 high, the overflow is 200, and a
    // value of 0.25 gives y = 150.
    float y = (1.0f - scrollbar.value) * hOverflow;

    // Half the spare width centres the content; wider content clamps to 0 and stays left-aligned.
    float wOverflow = (width1 - width0) * .5f;
    wOverflow = Mathf.Max(wOverflow, 0.0f);

    Vector2 pos0 = new Vector2(wOverflow, -y);
    Vector2 pos1 = pos0 + new Vector2(width0, height0);
    Util.setGuiAreaTL(contentR, pos0, pos1, false);
  }
}
