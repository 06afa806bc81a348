/*
 * Scores every potted ball as one point and picks the next target group from the current one. An
 * open table takes the group of the ball just potted: stripes if it is a stripe, spots otherwise.
 * A group already chosen stays chosen, and any other list leads to the eight. A group with no
 * balls left on the table also turns into the eight.
 */
using UnityEngine;
using DalviLin;

namespace BallGame
{
    class BPlanPool:BPlan
    {
        internal BPlanPool(BSim _game,XDice _dice):base(_game,_dice)
        {
            mustRail = true;
        }

        protected override int ballScore(BBallType _type)
        {
            return 1;
        }

        protected override BBallType[] getNextTypes(BBallType[] _currentTypes,BSim _sim,BBallType _typePotted)
        {
            BBallType[] result = BBallList.other;

            // These are array comparisons, so == tests reference equality, and only the shared
            // BBallList instances themselves match.
            if (_currentTypes==BBallList.poolAny)
            {
                if (BSim.isBallOnList(_typePotted,BBallList.poolStripes))
                    result = BBallList.poolStripes;
                else
                    result = BBallList.poolSpots;
            }
            else
            if (_currentTypes==BBallList.poolSpots)
                result = BBallList.poolSpots;
            else
            if (_currentTypes==BBallList.poolStripes)
                result = BBallList.poolStripes;
            else
                result = BBallList.pool8Ball;

            // Example: a player on spots who has just potted the last spot gets poolSpots from the
            // branch above, but hasTypes finds no spots left, so the eight becomes the target.
            if (result==BBallList.poolSpots)
            {
                if (!_sim.hasTypes(BBallList.poolSpots))
                    result = BBallList.pool8Ball;
            }
            else
            if (result == BBallList.poolStripes)
            {
                if (!_sim.hasTypes(BBallList.poolStripes))
                    result = BBallList.pool8Ball;
            }

            return result;
        }
    }
}
