/*
 * Latches a one-shot continue signal from a full left click (press, then release) or from Escape.
 * Call enter() to clear it, then poll update() every frame.
 */
using UnityEngine;

public struct AnyTouch {
    bool mouseDown;
    bool activated;

    public void enter() {
        mouseDown = false;
        activated = false;
    }

    public bool update() {
        if( !mouseDown ) {
            if( Input.GetMouseButtonDown(0)) {
                mouseDown = true;
            }
        } else {
            // A release counts only after update() has seen a press, so a click already held down
            // when enter() ran cannot trigger it.
            if( Input.GetMouseButtonUp(0)) {
                activated = true;
            }
        }
        if( Input.GetKeyDown( KeyCode.Escape ) ) {
            activated = true;
        }

        return activated;
    }
}
