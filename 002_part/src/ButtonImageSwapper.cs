/*
 * Makes a UI Button act as an on/off toggle by swapping its image between two sprites. The on
 * state is whether the current sprite is onSprite. The object needs a Button component.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonImageSwapper : MonoBehaviour {
    public Sprite onSprite;
    public Sprite offSprite;
    Sprite currentSprite;

    void Awake() {
        // If setOn ran before Awake, that state is kept. Otherwise the button starts off.
        if( currentSprite == null )
            setOn(false);
        // add a trigger

        var button = gameObject.GetComponent<Button>();
        // Clearing the listeners first stops a second Awake-time registration from toggling twice
        // per click.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener( ()=>handleButton() );
    }

    void handleButton() {
        // Flips between the sprites. If the current sprite is neither of them, it becomes
        // onSprite.
        currentSprite = (currentSprite == onSprite) ? offSprite : onSprite;
        var button = gameObject.GetComponent<Button>();
        button.image.sprite = currentSprite;
    }

	// Use this for initialization
	void Start () {
	
	}
	
    public bool isOn() {
        return currentSprite == onSprite;
    }

    public void setOn( bool flag ) {
        currentSprite = (flag) ? onSprite : offSprite;
        var button = gameObject.GetComponent<Button>();
        button.image.sprite = currentSprite;
    }

}
