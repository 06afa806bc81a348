/*
 * Holds references to the in-game HUD, from shot and power controls to player HUDs and message
 * panels. Its small helpers show or hide all of its children, switch the line button off, pass
 * ball icons on, and report whether a point counts as the play area.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuiGame : MonoBehaviour {

	public ShotInfoDisplay	shotInfoDisplay;

	public RectTransform	tweakPanel;

	public Text				debugText;

	public BallRack			ballRack;

	public RectTransform	basicPanel;
	public Slider			basicPowerSlider;

	public RectTransform	CpuThinkingMessage;

	public Requestor		requestor;
	public Slider			powerSlider;
	public RenderHudPlayer[]huds;
	public ButtonImageSwapper lineButton;
	public ButtonImageSwapper billboardButton;
	public ButtonImageSwapper spinToolToggle;
	public ButtonImageSwapper tiltLockButton;
	public ButtonImageSwapper showTrailsToggle;

	public RectTransform	cameraFocus;
	public InformationIcons	informationIcons;

	public RectTransform	toolBar;

	public RectTransform	messagePanel;
	public Text				messageText;

	[HideInInspector]
	public BallIcons		ballIcons;

	private void Update() {
	}

	public void enableParts(bool _enable) {
		foreach(Transform tran in gameObject.transform) {
			tran.gameObject.SetActive(_enable);
		}
	}

	public void reset() {
		lineButton.setOn(false);
	}

	/// <summary>
	/// Stores the icons and hands the same set to the ball rack and to every player HUD.
	/// </summary>
	public void setBallIcons(BallIcons _ballIcons) {
		ballIcons = _ballIcons;
		ballRack.setBallIcons(ballIcons);
		foreach(RenderHudPlayer hud in huds) {
			hud.setBallIcons(ballIcons);
		}
	}

	/// <summary>
	/// Play area means Util.isOverGui reports true for cameraFocus; isOverGui() below returns the
	/// opposite answer.
	/// </summary>
	public bool isOverPlayArea() {
		return Util.isOverGui(cameraFocus.gameObject);
	}

	public bool isOverGui() {
		return !isOverPlayArea();
	}

	internal void updateTranslation() {
	}

	internal void enableTweakPanel(bool guiSpin) {
		tweakPanel.gameObject.SetActive(guiSpin);
	}
}
