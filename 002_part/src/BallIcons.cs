using UnityEngine;

[System.Serializable]
public class BallIcons {
    public Sprite other;
    public Sprite red;
    public Sprite green;
    public Sprite blue;
    public Sprite brown;
    public Sprite pink;
    public Sprite yellow;
    public Sprite black;
    public Sprite free;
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
    /// Compares array references, not contents, so only the shared BBallList instances match; any
    /// other array, including an equal copy, falls through to red.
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

        return red;
    }

    /// <summary>
    /// Any type not listed here, including one added to BBallType later, shows the "other" sprite.
    /// </summary>
    internal Sprite get(BallGame.BBallType nextBall) {
        switch( nextBall ) {
            case BallGame.BBallType.BLACK: return black;
            case BallGame.BBallType.RED: return red;
            case BallGame.BBallType.PINK: return pink;
            case BallGame.BBallType.BLUE: return blue;
            case BallGame.BBallType.GREEN: return green;
            case BallGame.BBallType.YELLOW: return yellow;
            case BallGame.BBallType.BROWN: return brown;
            case BallGame.BBallType.CUE: return cue;
            case BallGame.BBallType.POOL1: return one;
            case BallGame.BBallType.POOL2: return two;
            case BallGame.BBallType.POOL3: return three;
            case BallGame.BBallType.POOL4: return four;
            case BallGame.BBallType.POOL5: return five;
            case BallGame.BBallType.POOL6: return six;
            case BallGame.BBallType.POOL7: return seven;
            case BallGame.BBallType.POOL8: return eight;
            case BallGame.BBallType.POOL9: return nine;
            case BallGame.BBallType.POOL10: return ten;
            case BallGame.BBallType.POOL11: return eleven;
            case BallGame.BBallType.POOL12: return twelve;
            case BallGame.BBallType.POOL13: return thirteen;
            case BallGame.BBallType.POOL14: return fourteen;
            case BallGame.BBallType.POOL15: return fifteen;
        }

        return other;
    }
}
