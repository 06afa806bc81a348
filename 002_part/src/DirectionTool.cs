/*
 * A dial that the pointer rotates. A left press inside the circle set by the rect's width starts a
 * drag. The dial then turns by the change in pointer angle around its centre, and the angle is
 * applied to the rotation every frame. Angles given or read from outside are offset from the
 * stored one by a half turn.
 */
using UnityEngine;
using UnityEngine.UI;
using DalviLin;

public class DirectionTool : MonoBehaviour {
    bool dragging;
    float startTouchAngle;
    float startAngle;
    float angle;
    bool grayOut;
    private bool enableInput = true;
    public Color disableColor = Color.gray;

    float getAngleFromPosition( Vector2 pos ) {
        var rt = gameObject.GetComponent<RectTransform>();
        Vector2 A;
        Vector2 B;
        Util.getRange(rt,out A,out B);
        Vector2 center = (A+B)*0.5f;
        Vector2 diff = pos-center;
        return Mathf.Atan2(diff.y,diff.x);
    }
	
	// Update is called once per frame
	void Update () {
        RectTransform rt = this.GetComponent<RectTransform>();

        Image image = this.GetComponent<Image>();
        // The gray tint is set separately from input enabling.
        image.color = ((grayOut) ? disableColor : Color.white);

        if( enableInput ) {
            Vector2 mousePointer = Input.mousePosition;

            Vector2 A;
            Vector2 B;
            Util.getRange(rt,out A,out B);

            // check distance via center
            float maxRadius = rt.rect.width*0.5f;
            Vector2 center = (B+A) * 0.5f;
            Vector2 to = mousePointer - center;

            bool overObject = to.magnitude < maxRadius;

            if( dragging ) {
                // Letting go of the button ends the drag.
                if( ! Input.GetMouseButton(0) ) {
                    dragging = false;
                } else {
                    float touchAngle = getAngleFromPosition( mousePointer );
                    // The drag is relative. If it started at 30 degrees with the dial at 100 and
                    // the pointer is now at 50, the dial goes to 120.
                    float diffAngle = touchAngle - startTouchAngle;
                    diffAngle = XMaths.fixAngleRad( diffAngle );
                    angle = XMaths.fixAngleRad( startAngle + diffAngle );
                }
            } else {
                if( Input.GetMouseButtonDown(0) && overObject ) {
                    dragging = true;
                    startTouchAngle = XMaths.fixAngleRad(getAngleFromPosition( mousePointer));
                    startAngle = angle;
                }
            }
        }

        // The rotation is applied even when input is disabled, so setAngle still shows.
        rt.rotation = Quaternion.AngleAxis(angle*Mathf.Rad2Deg,Vector3.forward);
	}

    internal void setEnableInput( bool _enableInput ) {
        enableInput = _enableInput;
    }
    internal void setGrayedOut( bool _grayOut) {
        grayOut = _grayOut;
    }

    /// <summary>
    /// Stores the angle plus a half turn. getAngle takes it off, so setAngle(a) followed by
    /// getAngle() gives back a until a drag changes it.
    /// </summary>
    internal void setAngle(float _angle) {
        angle = _angle + Mathf.PI;
    }

    public float getAngle() {
        return angle - Mathf.PI;
    }
}
