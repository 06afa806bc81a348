/*
 * Integer rule-set codes: none is -1, and count is the three real codes.
 */
using UnityEngine;
using DalviLin;

namespace BallGame
{
    public class BRules
    {
        public const int none=-1;
        public const int snooker=0;
        public const int pool=1;
        public const int nineBall=2;
        public const int count=3;
    }
}
