/*
 * End-of-game screen. On enter it shows root and titles the screen with the winner, or with game
 * abandoned. It clones the left player's objects once to make the right column, fills both
 * players' columns with metric values beside a key column of translated metric names, and finishes
 * on a click or Escape. setMetricHead must be called before enter.
 */
using UnityEngine;
using UnityEngine.UI;

public class FStateEndGame : FState {
    public GameObject root;
    public Text title;
    public GameObject leftPlayer;
    public GameObject leftName;
    public Text keyTable;
    BallGame.BMetricHead metricHead;
    GameObject rightPlayer;
    GameObject rightName;

    AnyTouch anyTouch;

    public override void awake() {
        base.awake();
    }

    public override void exit() {
        base.exit();
        Util.enableTree(root,false);
    }

    internal void setMetricHead(BallGame.BMetricHead _metricHead) {
        metricHead = _metricHead;
    }

    public override void enter() {
        base.enter();

        // Clears the touch latch, so a click begun before this screen cannot close it.
        anyTouch.enter();

        Util.enableTree(root,true);

        // make right player to match left player
        if( rightPlayer == null ) {
            // The right-hand objects are cloned on the first enter only and reused afterwards.
            rightPlayer = Object.Instantiate(leftPlayer);
            rightPlayer.transform.SetParent(leftPlayer.transform.parent);

            rightName = Object.Instantiate(leftName);
            rightName.transform.SetParent(leftName.transform.parent);
        }

        finished = false;
        // A negative winnerId means no winner. Otherwise it indexes main.profiles, and its name
        // replaces "#1" in the translated format.
        if( metricHead.winnerId >= 0 ) {
            string format = Words.get("VICTORY_FOR");
            title.text = format.Replace("#1",main.profiles[metricHead.winnerId].name);
        } else {
            title.text = Words.get("GAME_ABANDONED");
        }

        // make player names
        for( int i=0; i<2; ++i ) {
            var go = (( i==0 ) ? leftName : rightName);
            var text = go.GetComponentInChildren<Text>();
            // playerId[0] is the left column and playerId[1] the right.
            text.text = main.profiles[metricHead.playerId[i]].name;
        }

        // make keyTable
        string keyTableText = string.Empty;
        // make text table
        string[] content = new string[]{ string.Empty, string.Empty };
        // Each metric adds one line to every column, so the rows line up. Values 3 and 5 give "3
        // \n" on the left, " 5\n" on the right and the translated name plus "\n" in the key.
        foreach( BallGame.BMetric metric in metricHead.metrics ) {
            for( int i=0; i<2; ++i ) {
                if( i== 0 ) {
                    content[i] += string.Empty + metric.values[i] + " ";
                } else {
                    content[i] += " " + metric.values[i];
                }
                content[i] += "\n";
            }

            keyTableText += Words.get(metric.name);
            keyTableText += "\n";
        }

        // set player text
        for( int i=0; i<2; ++i ) {
            var go = (( i==0 ) ? leftPlayer : rightPlayer);
            var text = go.GetComponentInChildren<Text>();
            text.text = content[i];
            // The left column is right-aligned and the right one left-aligned, so the numbers sit
            // close to the centre.
            text.alignment = (i==0) ? TextAnchor.UpperRight : TextAnchor.UpperLeft;
        }

        keyTable.text = keyTableText;
    }

    public override void update() {
        base.update();

        if( anyTouch.update() ) {
            finished = true;
        }
    }
}
