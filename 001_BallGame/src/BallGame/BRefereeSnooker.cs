/*
 * Referees two-player snooker. nextBall holds the list of balls that are on. During a shot, the
 * hit and pocket handlers raise penalty, keeping the highest foul value, add legal pots to
 * scoreThisGo, and keep the first message set. onStopMoving then respots balls, awards points or
 * the penalty, advances nextBall through reds, colours and the final colour sequence, requests a
 * swap, and detects game over. The coin-toss popup and the switchPlayers request work the same way
 * as the pool referee's.
 */
using UnityEngine;
using DalviLin;
using System.Collections.Generic;
using System;

namespace BallGame
{
    internal class BRefereeSnooker : BReferee
    {
        internal BRefereeSnooker(BRefereeSnooker _from, BGame _game) { }

        internal BRefereeSnooker(BController _controller) : base(_controller)
        {
            // The D area; without manual movement, cue-ball placement is limited to it.
            deeArea = game.getDescGame().findArea("areaDee");
            // Reds are on for the first shot.
            nextBall = BBallList.reds;

            // choose a player at random
            iPlayer = _controller.dice.range(0, 1);

            // ensure players are maintaining the right state
            for (int i = 0; i < controller.playerList.Count; ++i)
            {
                controller.playerList[i].moving = (i == iPlayer);
                // Both players hold the same popup; either button clears it only for the current
                // player and requests a swap.
                controller.playerList[i].popup = coinTossPopup;
            }

            BPlayer player = controller.playerList[iPlayer];
            coinTossPopup.text = player.name + " " + Words.get("TO_BREAK");
            player.soul.start();

            swapPlayers = false;
        }

        internal override BScoreLine getScoreLine(int index)
        {
            BScoreLine line = base.getScoreLine(index);
            BPlayerSnooker player = controller.playerList[index] as BPlayerSnooker;
            // Formats as score followed by the break in brackets. For example, a score of 34 with
            // a break of 12 gives "34(12)".
            line.text = "" + player.score + "(" + player._break + ")";

            return line;
        }

        #region coin toss popup
        internal override void onRequestorOkay()
        {
            BPlayer player = getCurrentPlayer();
            if (player.popup == coinTossPopup)
            {
                player.popup = null;
                swapPlayers = true;
            }
        }
        internal override void onRequestorCancel()
        {
            BPlayer player = getCurrentPlayer();
            if (player.popup == coinTossPopup)
            {
                player.popup = null;
                swapPlayers = true;
            }
        }
        #endregion

        internal override BBallType[] getNextBallTypes()
        {
            return nextBall;
        }

        internal override bool isGameOver()
        {
            return gameOver;
        }

        internal override bool canMoveBall(BBallType _type)
        {
            // onD starts true from its field initialiser, so the cue ball can be placed for the
            // break.
            return base.canMoveBall(_type) || (onD && _type == BBallType.cue);            
        }

		internal override bool isValidBallPosition(Vector2 v, BSphere mover)
        {
            if (!base.isValidBallPosition(v, mover))
            {
                return false;
            }
            if (controller.manualBallMovement)
            {
                return true;
            }
            return isInArea(v, deeArea);
        }

        public override List<BSphere> getPockettedBalls()
        {
            return pocketedBalls;
        }

        /// <summary>
        /// Resets the per-shot records before the balls move. onHitBall, onPocketBall and
        /// onStopMoving read them afterwards.
        /// </summary>
        internal override void onShoot()
        {
            pocketedBalls.Clear();

            onD = false;

            penalty = 0;

            noBallsHit = true;

            firstPocket = true;

            firstBallHit = null;

            scoreThisGo = 0;

            // Fixed before the shot. Colours come back when reds remain or when the colour after a
            // red, possibly the last red, is being played. Reds potted during the shot therefore
            // do not change the decision.
            mustRespotColors = game.sim.areRedsOnTable() || nextBall == BBallList.anyColor;

            // A null message lets the first foul of the shot choose the text; later fouls leave it
            // unchanged.
            message = null;
        }
        #region event handling

        internal override bool usingGui()
        {
            BPlayer player = getCurrentPlayer();
            return (player.popup != null);
        }

        public override bool onHitCushion(BEvent _event)
        {
            return false;
        }

        public override bool onHitBall(BEvent _event)
        {
            base.onHitBall(_event);

            BSphere firstHit = null;
            bool b = false;
            
            // Takes whichever ball of the pair is not the cue. A collision between two object
            // balls sets neither, so it is ignored.
            if (_event.ball0.type == BBallType.cue)
            {
                b = true;
                firstHit = _event.ball1;
            }
            else if (_event.ball1.type == BBallType.cue)
            {
                b = true;
                firstHit = _event.ball0;
            }

            // Only the cue's first contact is judged; noBallsHit then stays false until the next
            // onShoot.
            if (b && noBallsHit == true)
            {
                firstBallHit = firstHit;
                noBallsHit = false;
                if (!BSim.isBallOnList(firstHit.type, nextBall))
                {
                    // The penalty is the value of the wrong ball, at least 4, and never lower than
                    // a penalty already set this shot. For example, hitting the pink first while
                    // reds are on gives 6, and hitting a red while a colour is on gives 4.
                    penalty = Mathf.Max(penalty, ballScore(firstHit.type));
                    penalty = Mathf.Max(penalty, 4);
                    if (message == null)
                    {
                        message = "FOUL_HIT_WRONG_BALL";
                    }
                }
            }
            return false;
        }

        public override bool onHitPocket(BEvent _event)
        {
            BDescPocket descPocket = game.getPocketList()[_event.index];
            // The event index selects the pocket from the game's pocket list.
            onPocketBall(descPocket, _event.ball0);
            return false;
        }

        internal void onPocketBall(BDescPocket _pocket, BSphere _ball)
        {
            pocketedBalls.Add(_ball);            

            // effect colour depends on wether the ball is on the list
            BBallType type = _ball.type;
            BEffectPocket.Type colour = BEffectPocket.Type.badPocket;
            // Only picks the pocket effect; scoring and fouls are decided below.
            foreach (BBallType s in nextBall)
            {
                if (type == s)
                {
                    colour = BEffectPocket.Type.goodPocket;
                }
            }
            addPocketEvent(colour, _pocket);

            // ballScore gives 0 for the cue ball, so potting it alone costs the minimum of 4.
            int score = ballScore(_ball.type);

            {
                // After the first pot of a shot, only further reds score. Any colour is a foul,
                // even one on the list: with anyColor on, potting green and then yellow gives a
                // penalty of 4.
                if (firstPocket == false)
                {
                    // second and subsequent hits - simple rules
                    if (BSim.isBallOnList(type, nextBall))
                    {
                        if (type != BBallType.red) 
                        {
                            penalty = Mathf.Max(penalty, score);
                            penalty = Mathf.Max(penalty, 4);
                            if (message == null)
                            {
                                message = "FOUL_POTTED_WRONG_BALL";
                            }
                        }
                        else
                        {
                            // red - add score!
                            scoreThisGo += score;
                        }
                    }
                    else
                    {
                        penalty = Mathf.Max(penalty, score);
                        penalty = Mathf.Max(penalty, 4);
                        if (message == null)
                        {
                            message = "FOUL_POTTED_WRONG_BALL";
                        }
                    }
                }
                else
                {
                    // first hit
                    if (BSim.isBallOnList(_ball.type, nextBall))
                    {
                        // The first pot scores if it is a red, or a colour of the same type as the
                        // ball the cue struck first. Any other colour on the list is a foul.
                        if (type == BBallType.red)
                        {
                            scoreThisGo += score;
                        }
                        else if (type == firstBallHit.type)
                        {
                            scoreThisGo += score;
                        }
                        else
                        {
                            penalty = Mathf.Max(penalty, score);
                            penalty = Mathf.Max(penalty, 4);
                            if (message == null)
                            {
                                message = "FOUL_POTTED_WRONG_BALL";
                            }
                        }
                    }
                    else
                    {
                        penalty = Mathf.Max(penalty, score);
                        penalty = Mathf.Max(penalty, 4);
                        if (message == null)
                        {
                            message = "FOUL_POTTED_WRONG_BALL";
                        }
                    }
                }
                // Set after every pot, so only the first ball potted in a shot uses the branch
                // below.
                firstPocket = false;
            }
        }
        #endregion

        #region private
        /// <summary>
        /// Each name is followed by ", ", so the result ends with that separator, and an empty list
        /// gives an empty string.
        /// </summary>
        private string getName(BBallType[] _typeList)
        {
            string r = string.Empty;
            foreach (BBallType type in _typeList)
            {
                r += getName(type) + ", ";
            }
            return r;
        }
        private string getName(BBallType _type)
        {
            return _type.ToString();
        }
        /// <summary>
        /// Standard snooker values. The cue and any other type score 0, which is why every penalty
        /// is also raised to at least 4.
        /// </summary>
        internal int ballScore(BBallType _type)
        {
            switch (_type)
            {
                case BBallType.black:
                    return 7;
                case BBallType.pink:
                    return 6;
                case BBallType.blue:
                    return 5;
                case BBallType.brown:
                    return 4;
                case BBallType.green:
                    return 3;
                case BBallType.yellow:
                    return 2;
                case BBallType.red:
                    return 1;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// A point is occupied when any table ball's centre is within two radii of it, including
        /// exactly touching.
        /// </summary>
        private bool positionFree(Vector2 _pos)
        {
            BGame game = this.game;
            foreach (BSphere sphere in game.sim.tableBalls)
            {
                if ((sphere.pos - _pos).magnitude <= (2 * game.getDescGame().ballRadius))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The ball first tries its own slot. If that is taken, it tries colour spots from the
        /// highest value down, 7 (black) to 2 (yellow), and takes the first free one. Red slots
        /// score 1 and are never used. Failing that, it steps from its own slot in negative y by a
        /// tenth of a radius until a free point is found. The chosen position is then passed to the
        /// simulation.
        /// </summary>
        private void respot(BSphere _ball)
        {
            if (positionFree(_ball.slot.p))
            {
                _ball.pos = _ball.slot.p;
            }
            else
            {
                bool placed = false;
                for (int score = 7; score >= 2; --score)
                {
                    foreach (BSlot slot in game.getDescGame().slotList)
                    {
                        if (ballScore(slot.descBall.type) == score && positionFree(slot.p))
                        {
                            _ball.pos = slot.p;
                            placed = true;
                            break;
                        }
                    }
                    if (placed)
                    {
                        break;
                    }
                }
                if (!placed)
                {
                    // use respot cellotaped
                    Vector2 p = _ball.slot.p;
                    float s = game.getDescGame().ballRadius * 0.1f;
                    while (!positionFree(p))
                    {
                        p.y -= s;
                    }
                    _ball.pos = p;
                }
            }

            game.sim.respot(_ball.index, _ball.pos);
        }
        #endregion



        internal override bool switchPlayers()
        {
            if (!swapPlayers)
            {
                return false;
            }
            swapPlayers = false;

            ++playerSwaps;

            // swap players
            controller.playerList[iPlayer].popup = null;
            // Toggles between 0 and 1, which assumes two players.
            iPlayer = 1 - iPlayer;
            for (int i = 0; i < controller.playerList.Count; ++i)
            {
                controller.playerList[i].moving = (i == iPlayer);
            }

            game.setCamera(0);
            return true;
        }

        /// <summary>
        /// Finds the lowest-valued ball type on the table, ignoring the cue. The strict comparison
        /// keeps the first ball found on a tie. With only the cue left, the result is other.
        /// </summary>
        private BBallType getLowestValueBallType()
        {
            BBallType lowestType = BBallType.other;
            int lowestScore = int.MaxValue;
            foreach (BSphere ball in game.sim.tableBalls)
            {
                if (ball.type == BBallType.cue)
                {
                    continue;
                }
                int score = ballScore(ball.type);
                if (score < lowestScore)
                {
                    lowestScore = score;
                    lowestType = ball.type;
                }
            }
            return lowestType;
        }

        internal override BPlayer getWinner()
        {
            return winner;
        }

        /// <summary>
        /// Maps the lowest ball on the table to its single-type list. While any red remains this
        /// gives reds, which is why a foul puts reds back on.
        /// </summary>
        private BBallType[] getLowestBallList()
        {
            switch (getLowestValueBallType())
            {
                case BBallType.black:
                    return BBallList.blacks;
                case BBallType.blue:
                    return BBallList.blues;
                case BBallType.brown:
                    return BBallList.browns;
                case BBallType.green:
                    return BBallList.greens;
                case BBallType.pink:
                    return BBallList.pinks;
                case BBallType.red:
                    return BBallList.reds;
                case BBallType.yellow:
                    return BBallList.yellows;
                default:
                    return BBallList.other;
            }
        }

        internal override BMetricHead getMetricHead()
        {
            BMetricHead head = base.getMetricHead();
            var list = new List<BPlayerSnooker>();
            // The `as` casts assume two players of type BPlayerSnooker; any other type would make
            // the field reads below throw.
            list.Add(controller.playerList[0] as BPlayerSnooker);
            list.Add(controller.playerList[1] as BPlayerSnooker);

            BMetric metric;

            metric = new BMetric();
            head.metrics.Add(metric);
            metric.name = "SCORE";
            metric.values[0] = list[0].score;
            metric.values[1] = list[1].score;

            metric = new BMetric();
            head.metrics.Add(metric);
            metric.name = "BEST_BREAK";
            metric.values[0] = list[0].bestBreak;
            metric.values[1] = list[1].bestBreak;

            metric = new BMetric();
            head.metrics.Add(metric);
            metric.name = "FOULS";
            metric.values[0] = list[0].fouls;
            metric.values[1] = list[1].fouls;

            return head;
        }

        internal override void onStopMoving()
        {
            BGame game = this.game;
            BPlayerSnooker player = controller.playerList[iPlayer] as BPlayerSnooker;
            BPlayerSnooker other = controller.playerList[1 - iPlayer] as BPlayerSnooker;
            
            // If the cue touched nothing, the penalty is at least 4, and any higher penalty from
            // potting stays.
            if (noBallsHit == true)
            {
                penalty = Mathf.Max(4, penalty);
                if (message == null)
                {
                    message = "FOUL_FAILED_TO_HIT_BALL";
                }
            }

            // respot the cue ball, and the colours when required
            foreach (BSphere ball in pocketedBalls)
            {
                switch (ball.type)
                {
                    case BBallType.red:
                        break;

                    case BBallType.cue:
                        respot(ball);
                        onD = true;
                        break;
                    default:
                        // a colour potted on a foul comes back as well, even in the final colours
                        if (mustRespotColors || penalty != 0)
                        {
                            respot(ball);
                        }
                        break;
                }
            }

            // calculate score
            if (penalty != 0)
            {
                // penalty
                other.score += penalty;
                // The opponent gains the penalty, and any points the shooter potted in this shot
                // are discarded. The next ball on is the lowest on the table, which is reds while
                // any red remains.
                nextBall = getLowestBallList();
                swapPlayers = true;
            }
            else if (scoreThisGo == 0)
            {
                // missed
                nextBall = game.sim.areRedsOnTable() ? BBallList.reds : getLowestBallList();
                // Nothing legal was potted: reds if any remain, otherwise the lowest colour.
                swapPlayers = true;
            }
            else
            {
                // add score
                player._break += scoreThisGo;
                // Legal points count towards both the running break and the match score.
                player.score += scoreThisGo;

                // change order...
                if (game.sim.areRedsOnTable())
                {
                    if (nextBall == BBallList.reds)
                    {
                        // Alternation: after a red comes any colour, and after a colour comes a
                        // red while reds remain. For example, after the last red is potted,
                        // nextBall becomes anyColor. That colour is respotted because
                        // mustRespotColors was set, and the following shot moves to the lowest
                        // colour, yellow.
                        nextBall = BBallList.anyColor;
                    }
                    else
                    {
                        nextBall = BBallList.reds;
                    }
                }
                else
                {
                    if (nextBall == BBallList.reds)
                    {
                        nextBall = BBallList.anyColor;
                    }
                    else
                    {
                        // Once no reds remain and a colour has been potted, the colours are taken
                        // in order of value, lowest first.
                        nextBall = getLowestBallList();
                    }
                }
            }

            // check game over
            if (game.sim.tableBalls.Count <= 1) // only cue left
            {
                // The game ends when at most the cue ball is left. The highest score wins, and on
                // a tie the strict comparison keeps the player earlier in the list.
                gameOver = true;
                winner = null;
                foreach (BPlayer candidate in controller.playerList)
                {
                    if (winner == null || candidate.score > winner.score)
                    {
                        winner = candidate;
                    }
                }
            }

            if (penalty != 0)
            {
                player.fouls++;
            }
            // This runs after every shot. The opponent's break is overwritten with this shot's
            // penalty, or 0 on a clean shot. A player who takes over after a swap therefore starts
            // their break from the penalty they were just awarded.
            other._break = penalty;
            if (player.bestBreak < player._break)
            {
                // bestBreak feeds the BEST_BREAK metric in getMetricHead.
                player.bestBreak = player._break;
            }

            // display any message
            if (message != null)
            {
                controller.setMessage(Words.get(message));
            }
        }

        /// <summary>
        /// Starts true so the cue ball can be placed in the D for the break.
        /// </summary>
        private bool onD = true;
        private bool noBallsHit = true;
        /// <summary>
        /// True until the first pot of a shot, selecting the first-pot rules in onPocketBall.
        /// </summary>
        private bool firstPocket = true;
        private List<BSphere> pocketedBalls = new List<BSphere>();
        private BShape deeArea;
        private int scoreThisGo;
        private bool gameOver;
        private BBallType[] nextBall;
        private BSphere firstBallHit;
        private bool mustRespotColors;
        /// <summary>
        /// Highest foul value found this shot. Any non-zero value makes the shot a foul in
        /// onStopMoving.
        /// </summary>
        private int penalty;
        private int playerSwaps;
        private BPlayer winner;
        private bool swapPlayers;
        private string message;
    }
}
