/*
 * Holds references to the front-end menu, options, game select and tournament UI. enableParts
 * shows or hides every direct child of this object, and getDemoArea reports where demoBox lies.
 */
using UnityEngine;
using UnityEngine.UI;
using DalviLin;
using UiStuff;

public class GuiFront : MonoBehaviour {

	public RectTransform	options;
	public OptionList		optionTemplate;

	public GameObject		newPlayerProfile;
	public GameObject		aboutRoot;
	public Text				aboutMessage;

	public GameObject		tournamentRoot;

	public GameObject rootMenu;
	public MenuFrontEnd menuFrontEnd;

	public GameObject demoBox;

	public GameObject		rootGameSelect;
	public UiListText		gameList;

	public Button			playButton;
	public Image			tableImage;

	private void Update() {
	}

	public void enableParts(bool _enable) {
		foreach(Transform tran in gameObject.transform) {
			tran.gameObject.SetActive(_enable);
		}
	}

	/// <summary>
	/// Returns demoBox's bounds with x relative to the screen centre and y as the top edge relative
	/// to the centre, the same form the tournament table's getDisplayArea uses.
	/// </summary>
	internal Rect getDemoArea() {
		RectTransform rt = demoBox.GetComponent<RectTransform>();
		Vector3[] worldCor = new Vector3[4];
		rt.GetWorldCorners(worldCor);

		XRange3 cornerRange = new XRange3();
		foreach(Vector3 wc in worldCor) {
			cornerRange.update(wc);
		}

		float windW		= Screen.width;
		float windH		= Screen.height;

		Vector3 cs = cornerRange.getSize();

		return new Rect(
			cornerRange.lo.x - windW * 0.5f,
			cornerRange.lo.y - windH * 0.5f + cs.y,
			cs.x,
			cs.y);
	}

}
