/*
 * Base class for the front-end states. It adds a finished flag that is cleared on enter and ORed
 * into Mode's own finished test, plus a helper that writes to the first Text found under an
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

public class FState : Mode {
    [HideInInspector]
    public Main main;
    protected bool finished;

    public override void enter() {
        base.enter();
        finished = false;
    }

    public override bool isFinished() {
        return base.isFinished() || finished;
    }

    protected void setText( GameObject go, string s ) {
        // Passing true also searches inactive children, so text on hidden objects can be set.
        var texts = go.GetComponentsInChildren<Text>(true);
        if( texts.Length > 0 ) {
            texts[0].text = s;
        } else {
            Debug.Log("ERROR: Missing text component");
        }
    }
}
