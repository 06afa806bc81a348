namespace DalviLin
{
    // a seeded source of random numbers: the same seed gives the same numbers
    public class XDice
    {
        System.Random random;

        public XDice(int _seed)
        {
            random = new System.Random(_seed);
        }

        /// <summary>
        /// A whole number from _lo to _hi, both included.
        /// </summary>
        public int range(int _lo, int _hi)
        {
            return random.Next(_lo, _hi + 1);
        }

        public float range(float _lo, float _hi)
        {
            return _lo + (_hi - _lo) * (float)random.NextDouble();
        }
    }
}
