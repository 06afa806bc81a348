/*
 * Holds references to three editor-assigned status icon images.
 */
using UnityEngine.UI;
using UnityEngine;

public class InformationIcons: MonoBehaviour {
    public Image snooker;
    public Image freeBall;
    public Image moveCueBall;
}
