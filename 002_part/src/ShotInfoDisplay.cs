using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the shot being lined up: its power, the spin on it and its kind.
/// </summary>
public class ShotInfoDisplay : MonoBehaviour {
    public Slider power;
    public Slider spin;
    public DirectionTool spinDirection;
    public Image typeImage;
    /// <summary>
    /// One picture per BShotType.
    /// </summary>
    public Sprite[] typeSprites;

    void Start() {
        power.interactable = false;
        spin.interactable = false;
        spinDirection.setEnableInput(false);
    }

    public void setPower(float _power) {
        power.value = _power;
    }

    public void setSpin(float _strength, float _angle) {
        spin.value = _strength;
        spinDirection.setAngle(_angle);
    }

    public void setType(int _type) {
        typeImage.sprite = typeSprites[_type];
    }
}
