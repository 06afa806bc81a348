/*
 * Describes one sound to play: its kind (cue ball, ball on ball or ball into pocket), a volume
 * that defaults to 1, and a priority that the constructor sets to zero.
 */
namespace BallGame
{
    public class BSoundEvent
    {
        public enum Type
        {
            cueBall,
            ballBall,
            ballPocket,
        }
        public Type type;
        public int priority;
        public float volume;
        public BSoundEvent(Type _type, float _volume = 1f)
        {
            this.type = _type;
            this.volume = _volume;
            this.priority = 0;
        }
    }
}
