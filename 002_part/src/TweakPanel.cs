using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The spin controls: the dial sets where the cue strikes the ball, the slider how much spin it
/// puts on; a shot with spin on it is a masse shot.
/// </summary>
public class TweakPanel : MonoBehaviour {
    public DirectionTool directionTool;
    public Slider spinSlider;

    public int getShotType() {
        return spinSlider.value > 0f ? BallGame.BShotType.masse : BallGame.BShotType.straight;
    }
}
