using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One player's line of the heads-up display: the short name, the score line and the balls to
/// play; the player at the table is marked.
/// </summary>
public class RenderHudPlayer : MonoBehaviour {
    public Text nameText;
    public Text scoreText;
    public Image targetImage;
    public Color activeColor = Color.red;
    public Color waitingColor = Color.white;

    BallIcons ballIcons;

    public void setBallIcons(BallIcons _ballIcons) {
        ballIcons = _ballIcons;
    }

    public void set(string _shortName, BallGame.BScoreLine _line, bool _leftSide) {
        nameText.text = _shortName;
        nameText.color = _line.active ? activeColor : waitingColor;
        scoreText.text = _line.text;
        TextAnchor anchor = _leftSide ? TextAnchor.UpperLeft : TextAnchor.UpperRight;
        nameText.alignment = anchor;
        scoreText.alignment = anchor;
        targetImage.sprite = ballIcons.get(_line.targetBalls);
    }
}
