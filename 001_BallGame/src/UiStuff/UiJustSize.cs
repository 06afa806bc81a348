/*
 * Each LateUpdate resizes this object to a square of the shared icon size.
 */
using UnityEngine;
using UiStuff;

namespace UiStuff{
public class UiJustSize : MonoBehaviour {
	//---
	void LateUpdate () {
		var size = UiTree.sizes.iconSize;
		Util.setGuiSize(gameObject, new Vector2(size, size));
	}
	//---
}
}
