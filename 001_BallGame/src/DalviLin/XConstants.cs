namespace DalviLin
{
    public class XConstants
    {
        public const float PI = 3.14159265f;
        /// <summary>
        /// Folded at compile time, so it stays a const like PI.
        /// </summary>
        public const float HALF_PI = PI * 0.5f;
    }
}
