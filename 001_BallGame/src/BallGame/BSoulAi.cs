/*
 * Drives a computer player by building its input each frame in getInput from a small phase state
 * machine. It starts in guiInput while a popup is showing, pressing okay until the popup closes,
 * and otherwise in delay. After delay it asks a rules-specific plan for a shot, fires it in
 * liningUpShot, then waits for the balls to start and then to stop before returning to delay. The
 * counter phaseFrames counts getInput calls since the last setPhase, and needThinkingTime reports
 * true only during delay and getNextShot.
 */
namespace BallGame
{
    using DalviLin;
    using UnityEngine;
    class BSoulAi : BSoul
    {
        private enum Phase
        {
            liningUpShot,
            waitingForBallsToStop,
            waitingForShotToStart,
            getNextShot,
            guiInput,
            delay,
        }
        /// <summary>
        /// The aim direction, kept between shots and sent as the ball view direction every frame;
        /// it starts as the unit vector along +x.
        /// </summary>
        private Vector2 cueDirection = new Vector2(1f, 0f);
        private float cuePower;
        private Phase phase;
        private int phaseFrames;
        /// <summary>
        /// Static, so all AI players share one stopwatch.
        /// </summary>
        private static Util.Stopwatch stopwatch = new Util.Stopwatch();
        private const float angleAccuracy = 0.001f;  // radians
        internal BSoulAi(BController _controller) :
            base(_controller)
        {
        }
        internal override void start()
        {
            if (this.player.popup == null)
            {
                this.setPhase(Phase.delay);
            }
            else
            {
                this.setPhase(Phase.guiInput);
            }
        }
        internal override BInput getInput()
        {
            // Incremented before the phase logic, so the first call after a setPhase sees 1.
            this.phaseFrames++;
            BInput input = base.getInput();
            input.zoom = -4f;
            input.strikePosition = Vector2.zero;
            // These are cleared every frame, so the cue ball is zoomed on only during the single
            // getNextShot frame.
            input.zoomBall = null;
            switch (this.phase)
            {
                case Phase.guiInput:
                    {
                        if (this.player.popup == null)
                        {
                            this.setPhase(Phase.delay);
                        }
                        else
                        {
                            // simulate the player pressing the GUI button to move on
                            input.requestorOkay = true;
                        }
                        break;
                    }
                case Phase.delay:
                    {
                        // Uses an exact match, so delay ends on the third call after it is entered
                        // (counter values 1, 2, 3).
                        if (this.phaseFrames == 3)
                        {
                            this.setPhase(Phase.getNextShot);
                        }
                        break;
                    }
                case Phase.getNextShot:
                    {
                        input.zoomBall = this.controller.game.cueBall;
                        this.getNextShot();
                        break;
                    }
                case Phase.waitingForBallsToStop:
                    {
                        if (this.controller.game.areBallsMoving() == false)
                        {
                            this.setPhase(Phase.delay);
                        }
                        break;
                    }
                case Phase.waitingForShotToStart:
                    {
                        // Shooting does not move the balls at once, so this phase waits for motion
                        // before it starts checking for the balls to stop.
                        if (this.controller.game.areBallsMoving())
                        {
                            this.setPhase(Phase.waitingForBallsToStop);
                        }
                        break;
                    }
                case Phase.liningUpShot:
                    {
                        this.controller.game.setCamera(0);
                        input.power = this.cuePower;
                        input.shoot = true;
                        this.setPhase(Phase.waitingForShotToStart);
                        break;
                    }
            }
            // This is sent every frame, whatever the phase, along with the current cue direction.
            input.ballViewTilt = 0.08726646f;  // 5 degrees
            if (this.cueDirection.magnitude == 0)
            {
                Util.logger("Badness");
            }
            input.ballViewDirection = this.cueDirection;
            return input;
        }
        internal override bool needThinkingTime()
        {
            return this.phase == Phase.getNextShot || this.phase == Phase.delay;
        }
        private void setPhase(Phase _phase)
        {
            Util.logger("setPhase: " + _phase);
            this.phase = _phase;
            this.phaseFrames = 0;
        }
        private void getNextShot()
        {
            // The phase is set first, so the shot computed below is fired on the next frame.
            this.setPhase(Phase.liningUpShot);
            this.cueDirection = new Vector2(1f, 0f);

            BPlan plan;
            int rules = this.controller.game.getDescGame().rules;
            // Any other rules value uses the base plan.
            switch (rules)
            {
                case BRules.pool:
                    plan = new BPlanPool(this.controller.game.sim, controller.dice);
                    break;
                case BRules.snooker:
                    plan = new BPlanSnooker(this.controller.game.sim, controller.dice);
                    break;
                case BRules.nineBall:
                    plan = new BPlanNineBall(this.controller.game.sim, this.controller.dice);
                    break;
                default:
                    plan = new BPlan();
                    break;
            }
            stopwatch.click(true);
            // The plan gets the ball types the controller reports as next and the player's skill
            // level, and returns a direction and a power.
            BPlan.CueInput input = plan.getShot(this.controller.getNextBallTypes(), this.player.desc.skillLevel);
            this.cueDirection = input.direction;
            this.cuePower = input.power;
            // Caps only the top of the power, so 1.3 becomes 1.0 and 0.4 stays 0.4.
            this.cuePower = Mathf.Min(this.cuePower, 1.0f);
        }
        private float getAngle(Vector2 dir)
        {
            // Atan2(y, x) gives the angle from the +x axis, for example (0, 1) gives π/2, and
            // fixAngleRad then adjusts the result.
            return XMaths.fixAngleRad(Mathf.Atan2(dir.y, dir.x));
        }
    }
}
