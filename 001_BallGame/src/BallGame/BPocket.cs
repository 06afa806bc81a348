/*
 * Pairs a pocket's description with a list of balls.
 */
using System.Collections.Generic;
using UnityEngine;
using DalviLin;

namespace BallGame
{
    public class BPocket
    {
        internal BDescPocket     desc;
        internal List<BBall>     ballList = new List<BBall>();
    }
}
