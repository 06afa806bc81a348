using UnityEngine;

/// <summary>
/// A name box of the tournament bracket; the local player's name stands out.
/// </summary>
public class RenderNameEntry : MonoBehaviour {
    public TextMesh text;
    public GameObject box;
    public Color localPlayerColor = Color.red;
    public Color playerColor = Color.white;

    public void set(string _name, FStateShowTournamentTable.TableSizes _sizes, bool _isLocalPlayer) {
        text.text = _name;
        text.color = _isLocalPlayer ? localPlayerColor : playerColor;
        box.transform.localScale = new Vector3(_sizes.nameWidth, _sizes.nameHeight, 1f);
        box.transform.localPosition = new Vector3(_sizes.nameWidth * 0.5f, _sizes.nameHeight * 0.5f, 0f);
    }
}
