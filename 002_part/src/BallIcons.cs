/*
 * Maps ball kinds to sprites set in the inspector. It has two lookups. One takes the set of balls
 * that may be hit next and matches it against the shared BallGame.BBallList arrays. The other
 * takes a single ball type. Their fallbacks differ: the set lookup falls back to red and the
 * single lookup falls back to other.
 */
using UnityEngine;

[System.Serializable]
public class BallIcons {
    /// <summary>
    /// Fallback for single-type lookups with no case of their own, and the icon shown for the
    /// poolAny set.
    /// </summary>
    public Sprite other;
    public Sprite red;
    public Sprite green;
    public Sprite blue;
    public Sprite brown;
    public Sprite pink;
    public Sprite yellow;
    public Sprite black;
    public Sprite free;
    /// <summary>
    /// Shown when the next ball may be any colour (BBallList.anyColor).
    /// </summary>
    public Sprite rainbow;
    public Sprite cue;

    // pool stuff
    public Sprite stripe;
    public Sprite spot;
    public Sprite eight;
    public Sprite one;
    public Sprite two;
    public Sprite three;
    public Sprite four;
    public Sprite five;
    public Sprite six;
    public Sprite seven;
    public Sprite nine;
    public Sprite ten;
    public Sprite eleven;
    public Sprite twelve;
    public Sprite thirteen;
    public Sprite fourteen;
    public Sprite fifteen;

    /// <summary>
    /// The == tests compare array references, not contents. Only the exact static arrays in
    /// BBallList match, so a newly built array holding the same types goes through every test and
    /// gets the red sprite.
    /// </summary>
    internal Sprite get(BallGame.BBallType[] nextBall) {
        if( nextBall == BallGame.BBallList.anyColor ) {
            return rainbow;
        } else if( nextBall == BallGame.BBallList.blacks ) {
            return black;
        } else if( nextBall == BallGame.BBallList.yellows ) {
            return yellow;
        } else if( nextBall == BallGame.BBallList.greens ) {
            return green;
        } else if( nextBall == BallGame.BBallList.blues ) {
            return blue;
        } else if( nextBall == BallGame.BBallList.browns ) {
            return brown;
        } else if( nextBall == BallGame.BBallList.pinks ) {
            return pink;
        } else if( nextBall == BallGame.BBallList.poolSpots ) {
            return spot;
        } else if( nextBall == BallGame.BBallList.poolStripes ) {
            return stripe;
        } else if( nextBall == BallGame.BBallList.pool8Ball ) {
            return eight;
        } else if( nextBall == BallGame.BBallList.poolAny ) {
            return other;
        } else if( nextBall == BallGame.BBallList.pool1Ball ) {
            return one;
        } else if( nextBall == BallGame.BBallList.pool2Ball ) {
            return two;
        } else if( nextBall == BallGame.BBallList.pool3Ball ) {
            return three;
        } else if( nextBall == BallGame.BBallList.pool4Ball ) {
            return four;
        } else if( nextBall == BallGame.BBallList.pool5Ball ) {
            return five;
        } else if( nextBall == BallGame.BBallList.pool6Ball ) {
            return six;
        } else if( nextBall == BallGame.BBallList.pool7Ball ) {
            return seven;
        } else if( nextBall == BallGame.BBallList.pool9Ball ) {
            return nine;
        } else if( nextBall == BallGame.BBallList.pool10Ball ) {
            return ten;
        } else if( nextBall == BallGame.BBallList.pool11Ball ) {
            return eleven;
        } else if( nextBall == BallGame.BBallList.pool12Ball ) {
            return twelve;
        } else if( nextBall == BallGame.BBallList.pool13Ball ) {
            return thirteen;
        } else if( nextBall == BallGame.BBallList.pool14Ball ) {
            return fourteen;
        } else if( nextBall == BallGame.BBallList.pool15Ball ) {
            return fifteen;
        }

        // Any array not matched above, null included, gets the red sprite.
        return red;
    }

    /// <summary>
    /// Single types covered here are the snooker colours, the cue ball and pool balls 1 to 15. Red
    /// is an explicit case here, unlike in the array lookup.
    /// </summary>
    internal Sprite get(BallGame.BBallType nextBall) {
        switch( nextBall ) {
            case BallGame.BBallType.black: return black;
            case BallGame.BBallType.red: return red;
            case BallGame.BBallType.pink: return pink;
            case BallGame.BBallType.blue: return blue;
            case BallGame.BBallType.green: return green;
            case BallGame.BBallType.yellow: return yellow;
            case BallGame.BBallType.brown: return brown;
            case BallGame.BBallType.cue: return cue;
            case BallGame.BBallType.pool1: return one;
            case BallGame.BBallType.pool2: return two;
            case BallGame.BBallType.pool3: return three;
            case BallGame.BBallType.pool4: return four;
            case BallGame.BBallType.pool5: return five;
            case BallGame.BBallType.pool6: return six;
            case BallGame.BBallType.pool7: return seven;
            case BallGame.BBallType.pool8: return eight;
            case BallGame.BBallType.pool9: return nine;
            case BallGame.BBallType.pool10: return ten;
            case BallGame.BBallType.pool11: return eleven;
            case BallGame.BBallType.pool12: return twelve;
            case BallGame.BBallType.pool13: return thirteen;
            case BallGame.BBallType.pool14: return fourteen;
            case BallGame.BBallType.pool15: return fifteen;
        }

        // Any type with no case above gets the other sprite rather than red.
        return other;
    }
}
