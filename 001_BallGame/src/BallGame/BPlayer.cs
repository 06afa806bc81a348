/*
 * Holds per-player state. The base class carries name, score, break, popup and flags used by every
 * game, and the subclasses add foul and run counters for nine-ball and pool, and best break and
 * fouls for snooker.
 */
using UnityEngine;
using DalviLin;

namespace BallGame
{
    public class BPlayer
    {
        public string            name="?";
        /// <summary>
        /// A non-null popup blocks shooting in the base referee's canShootCueBall until the popup
        /// is answered.
        /// </summary>
        public BPopupInfo        popup;
        public int               score;
        public int               _break;
        /// <summary>
        /// The nine-ball referee sets this true only for the player whose turn it is.
        /// </summary>
        public bool              moving;
        public bool              snookered;
        public BDescPlayer       desc;
        internal BSoul           soul;

        internal BPlayer(string _name)
        {
            name = _name;
        }
    }

    class BPlayerNineBall:BPlayer
    {
        internal int             fouls;
        internal int             bestRun;
        internal int             currentRun;

        /// <summary>
        /// Starts as an open table; the nine-ball referee replaces it with the one ball when it is
        /// built.
        /// </summary>
        internal BBallType[]     targetBalls = BBallList.poolAny;

        internal BPlayerNineBall(string _name):base(_name)
        {
        }
    }

    class BPlayerPool:BPlayer
    {
        internal int             fouls;
        internal int             bestRun;

        internal BBallType[]     targetBalls = BBallList.poolAny;

        internal BPlayerPool(string _name):base(_name)
        {
        }
    }

    public class BPlayerSnooker:BPlayer
    {
        public int               bestBreak;
        public int               fouls;

        internal BPlayerSnooker(string _name):base(_name)
        {   
        }
    }
}
