/*
 * Snooker rules for the planner: which ball group must be hit next, what each ball scores, and the
 * table state after a simulated pot. getNextTypes follows the snooker order: a red, then any
 * colour, then reds again while reds remain. After that the colours run yellow to black, then
 * other. getSimAfterPot works on a copy, so a colour taken while any colour is on is put back on
 * its slot rather than pocketed.
 */
using DalviLin;

namespace BallGame
{
    internal class BPlanSnooker : BPlan
    {
        internal BPlanSnooker(BSim _game, XDice _dice) :
        base(_game, _dice)
        {
        }

        /// <summary>
        /// Returns the lowest-valued group still on the table, checking red first and then yellow
        /// up to black. Returns null when none of these remain.
        /// </summary>
        protected override BBallType[] getOpponentTypes(BSim _sim)
        {
            if (_sim.hasType(BBallType.red)) return BBallList.reds;
            if (_sim.hasType(BBallType.yellow)) return BBallList.yellows;
            if (_sim.hasType(BBallType.green)) return BBallList.greens;
            if (_sim.hasType(BBallType.brown)) return BBallList.browns;
            if (_sim.hasType(BBallType.blue)) return BBallList.blues;
            if (_sim.hasType(BBallType.pink)) return BBallList.pinks;
            if (_sim.hasType(BBallType.black)) return BBallList.blacks;
            return null;
        }

        /// <summary>
        /// Uses the usual snooker values; any other type scores 0.
        /// </summary>
        protected override int ballScore(BBallType _type)
        {
            switch (_type)
            {
                case BBallType.black: return 7;
                case BBallType.pink: return 6;
                case BBallType.blue: return 5;
                case BBallType.brown: return 4;
                case BBallType.green: return 3;
                case BBallType.yellow: return 2;
                case BBallType.red: return 1;
            }
            return 0;
        }

        protected override BSim getSimAfterPot(BBallType[] nextTypes, BSim _sim, BSphere ballToPot)
        {
            // Works on a copy so the caller's sim stays unchanged, and finds the ball in that copy
            // by its index.
            BSim sim = new BSim(_sim);
            BSphere ball = sim.masterBalls[ballToPot.index];
            // This compares list references, so it needs the shared BBallList.anyColor instance.
            if (nextTypes == BBallList.anyColor)
            {
                ball.pos = ball.slot.p;
            }
            else
            {
                sim.pocketBall(ball);
            }
            return sim;
        }

        protected override BBallType[] getNextTypes(BBallType[] _currentTypes, BSim _sim, BBallType _typePotted)
        {
            // Default result, used after black and for any list not matched below.
            BBallType[] nextTyps = BBallList.other;
            if (_currentTypes == BBallList.anyColor)
            {
                // After a colour, play returns to reds if any are left. Once the last red and its
                // colour are gone, the clearance starts at yellow.
                if (_sim.hasReds()) nextTyps = BBallList.reds;
                else nextTyps = BBallList.yellows;
            }
            else if (_currentTypes == BBallList.reds)
            {
                nextTyps = BBallList.anyColor;
            }
            else if (_currentTypes == BBallList.blacks)
            {
                nextTyps = BBallList.other;
            }
            else if (_currentTypes == BBallList.pinks)
            {
                nextTyps = BBallList.blacks;
            }
            else if (_currentTypes == BBallList.blues)
            {
                nextTyps = BBallList.pinks;
            }
            else if (_currentTypes == BBallList.browns)
            {
                nextTyps = BBallList.blues;
            }
            else if (_currentTypes == BBallList.greens)
            {
                nextTyps = BBallList.browns;
            }
            else if (_currentTypes == BBallList.yellows)
            {
                nextTyps = BBallList.greens;
            }

            return nextTyps;
        }

    }
}
