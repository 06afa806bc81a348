/*
 * Scores every potted ball as one point. The next target is the lowest-numbered ball still on the
 * table: the one-to-nine lists are walked in order, and the first list that matches any table ball
 * is returned. When no listed ball remains, it falls back to the other list.
 */
using UnityEngine;
using DalviLin;

namespace BallGame
{
    class BPlanNineBall:BPlan
    {
        internal BPlanNineBall(BSim _game,XDice _dice):base(_game,_dice)
        {
            mustRail = true;
        }

        protected override int ballScore(BBallType _type)
        {
            return 1;
        }

        protected override BBallType[] getNextTypes(BBallType[] _currentTypes,BSim _sim,BBallType _typePotted)
        {
            BBallType [][] typelist = new BBallType[][]{
                BBallList.pool1Ball,
                BBallList.pool2Ball,
                BBallList.pool3Ball,
                BBallList.pool4Ball,
                BBallList.pool5Ball,
                BBallList.pool6Ball,
                BBallList.pool7Ball,
                BBallList.pool8Ball,
                BBallList.pool9Ball};
            // The outer loop order sets the priority, so for example the three list wins whenever
            // a three is on the table, even if the four through nine are there too.
            foreach (BBallType[] list in typelist)
            {
                foreach (BSphere b in _sim.tableBalls)
                    if (BSim.isBallOnList(b.type, list))
                        return list;
            }
            return BBallList.other;
        }
    }
}
