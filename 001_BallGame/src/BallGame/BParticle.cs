/*
 * Plain data holders for the ball game: trail particles with a width and colour, a rendered ball's
 * current and previous transforms and motion flags, a score line with its target ball types,
 * screen proportions, and the velocity and spin of a cue shot.
 */
namespace BallGame
{
    using DalviLin;
    using UnityEngine;

    public class BParticle
    {
        public bool alive;
        public bool joinNext;
        public Vector3 perp;
        public Vector3 pos;
        public float width;
        public Color color;
    }

    public class BRenderBall
    {
        public bool dead;
        public BDescBall desc;
        public bool onTable;
        /// <summary>
        /// Two separate XTransform instances are created per ball, so writing to one never changes
        /// the other.
        /// </summary>
        public XTransform transform = new XTransform();
        public XTransform lastTransform = new XTransform();
        public BBall ball;
        public Vector2 vel;
        public bool spinning;
        public bool moving;
        internal System.Collections.Generic.List<BParticle> particles = new System.Collections.Generic.List<BParticle>();

        public int getParticleCount()
        {
            return 0;
        }

        public BParticle getParticle(int _index)
        {
            return null;
        }
    }

    public class BScoreLine
    {
        public bool active;
        public string text;
        public BBallType[] targetBalls;
    }

    public class BScreen
    {
        public float innerFraction = 0.5f;
        public Vector2 size = new Vector2(1f, 1f);
    }

    public class BSimCueInput
    {
        public float spinAngle;
        public float spinStrength;
        public Vector2 vel;

        public BSimCueInput()
        {
        }

        /// <summary>
        /// Copy constructor; it sets the same three fields as copyFrom.
        /// </summary>
        public BSimCueInput(BSimCueInput other)
        {
            this.copyFrom(other);
        }

        /// <summary>
        /// Copies every field of the input. Vector2 is a Unity value type, so this object's vel
        /// does not alias the source's vel, and later changes to either are independent. A null
        /// argument throws on the first read.
        /// </summary>
        public void copyFrom(BSimCueInput other)
        {
            this.vel = other.vel;
            this.spinStrength = other.spinStrength;
            this.spinAngle = other.spinAngle;
        }
    }
}
