/*
 * Referees two-player eight-ball pool. The constructor picks the breaking player at random and
 * gives both players a coin-toss popup. During a shot, onShoot clears the per-shot state, and the
 * hit, cushion and pocket handlers record the first contact, the balls that touched a rail and the
 * balls potted, in order. onStopMoving then judges the shot from those records. It sets foul, the
 * run, each player's target group, the winner and the swapPlayers request. A later switchPlayers
 * call carries out that request, and the popup handlers can request a swap too.
 */
using UnityEngine;
using DalviLin;
using System.Collections.Generic;
using System;

/// <summary>
/// BRefereePool - implements BReferee
/// </summary>
/// 

namespace BallGame
{
    internal class BRefereePool : BReferee
    {
        internal BRefereePool() { }

        internal BRefereePool(BReferee _from, BGame _game) { }

        // prototype constructor
        internal BRefereePool(BController _controller) : base(_controller)
        {
            // The head area found in the game description; isValidBallPosition keeps the cue ball
            // inside it when placing unless manual ball movement is enabled.
            headArea = game.getDescGame().findArea("areaHead");

            // choose a player at random
            iPlayer = _controller.dice.range(0, 1);

            // ensure players are maintaining the right state
            for (int i = 0; i < _controller.playerList.Count; ++i)
            {
                // Exactly one player is flagged as moving; switchPlayers uses the same expression
                // after toggling iPlayer.
                _controller.playerList[i].moving = (i == iPlayer);
                // Both players get the same popup object. Either button in onRequestorOkay or
                // onRequestorCancel clears it only for the current player and requests a swap, so
                // the other player still holds it after the swap.
                _controller.playerList[i].popup = coinTossPopup;
            }

            BPlayer player = controller.playerList[iPlayer];
            coinTossPopup.text = player.name + " " + Words.get("TO_BREAK");
            player.soul.start();
            // onD lets canMoveBall allow the cue ball to be placed for the break. onShoot clears
            // it, and onStopMoving sets it again when the cue ball is potted.
            onD = true;

            freeBall = false;

            // Given to the opponent in onStopMoving when the break rails no ball. Both buttons
            // only clear it.
            rerackPopup = new BPopupInfo();
            rerackPopup.title = string.Empty;
            rerackPopup.text = Words.get("RERACK");
            rerackPopup.okay = true;
            rerackPopup.cancel = true;
        }

        internal override BScoreLine getScoreLine(int index)
        {
            BScoreLine line = base.getScoreLine(index);
            // Only the current player's line shows the run, as a number converted to text; the
            // other line is blank. switchPlayers resets run to 0, so the figure is the current
            // visit's potted count.
            if (iPlayer == index)
            {
                line.text = string.Empty + run;
            }
            else
            {
                line.text = string.Empty;
            }

            return line;
        }

        internal override BMetricHead getMetricHead()
        {
            BMetricHead head = base.getMetricHead();
            var list = new List<BPlayerPool>();
            // The `as` casts assume two players of type BPlayerPool. Any other type gives null
            // here, and the field reads below would then throw.
            list.Add(controller.playerList[0] as BPlayerPool);
            list.Add(controller.playerList[1] as BPlayerPool);

            BMetric metric;

            metric = new BMetric();
            head.metrics.Add(metric);
            metric.name = "BEST_RUN";
            metric.values[0] = list[0].bestRun;
            metric.values[1] = list[1].bestRun;

            metric = new BMetric();
            head.metrics.Add(metric);
            metric.name = "FOULS";
            metric.values[0] = list[0].fouls;
            metric.values[1] = list[1].fouls;

            return head;
        }

        public override List<BSphere> getPockettedBalls()
        {
            return pocketedBalls;
        }

        internal override void onShoot()
        {
            // Resets every per-shot record before the balls move. Setting firstBallHit to true
            // arms onHitBall's first-contact check. railedBalls is cleared every shot but is only
            // inspected while breakShot is still set.
            pocketedBalls.Clear();
            railedBalls.Clear();

            foul = false;
            firstBallHit = true;
            onD = false;
        }

        internal override bool isGameOver()
        {
            return (winner != null);
        }

        internal override BPlayer getWinner()
        {
            return winner;
        }

        internal override bool canMoveBall(BBallType _type)
        {
            // Adds cue-ball placement to whatever the base referee allows, only while onD is set.
            return base.canMoveBall(_type) || (onD && _type == BBallType.cue);
        }

        #region events
        public override bool onHitCushion(BEvent _event)
        {
            // Each ball is recorded at most once however often it strikes a cushion. The count
            // only matters for the break check in onStopMoving.
            BSphere ball = _event.ball0;
            if (!railedBalls.Contains(ball))
            {
                railedBalls.Add(ball);
            }
            return false;
        }

        public override bool onHitBall(BEvent _event)
        {
            base.onHitBall(_event);

            // Only the first collision after onShoot is judged. For example, if the player's
            // targets are spots and the cue first strikes a stripe, foul is set here and
            // onStopMoving reports FOUL_HIT_WRONG_BALL.
            if (firstBallHit)
            {
                BPlayerPool player = getCurrentPlayer() as BPlayerPool;
                firstBallHit = false;

                BSphere firstHit;
                // Takes ball1 when ball0 is the cue, otherwise ball0. This presumes the shot's
                // first collision involves the cue ball.
                if (_event.ball0.type == BBallType.cue)
                {
                    firstHit = _event.ball1;
                }
                else
                {
                    firstHit = _event.ball0;
                }

                if (!BSim.isBallOnList(firstHit.type, player.targetBalls))
                {
                    foul = true;
                }
            }
            return false;
        }

        public override bool onHitPocket(BEvent _event)
        {
            // The event index selects the pocket from the game's pocket list.
            BDescPocket descPocket = game.getPocketList()[_event.index];
            onPocketBall(descPocket, _event.ball0);
            return false;
        }

        internal void onPocketBall(BDescPocket _pocket, BSphere _ball)
        {
            // Balls are appended in the order they drop. The adjacent stripes-versus-spots check
            // in onStopMoving depends on this order.
            pocketedBalls.Add(_ball);

            // effect colour depends on wether the ball is on the list
            BPlayerPool player = getCurrentPlayer() as BPlayerPool;
            // This only picks the pocket effect; whether potting the ball is a foul is decided
            // later in onStopMoving.
            BEffectPocket.Type type = BEffectPocket.Type.badPocket;
            foreach (BBallType s in player.targetBalls)
            {
                if (s == _ball.type)
                {
                    type = BEffectPocket.Type.goodPocket;
                    break;
                }
            }
            addPocketEvent(type, _pocket);
        }
        
        private bool isBallPocketed(BBallType _type)
        {
            foreach (BSphere s in pocketedBalls)
            {
                if (s.type == _type)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion    
        internal override bool switchPlayers()
        {
            // Returns false and does nothing unless onStopMoving or a popup button requested a
            // swap. The request is consumed, so each request swaps players at most once.
            if (!swapPlayers)
            {
                return false;
            }
            swapPlayers = false;

            // swap players
            controller.playerList[iPlayer].popup = null;
            // Toggles between 0 and 1, which assumes two players.
            iPlayer = 1 - iPlayer;
            for (int i = 0; i < controller.playerList.Count; ++i)
            {
                controller.playerList[i].moving = (i == iPlayer);
            }

            run = 0;
            game.setCamera(0);
            return true;
        }

        internal override bool isValidBallPosition(Vector2 v, BSphere mover)
        {
            // The base rules are checked first. Without manual movement, placement is then limited
            // to the head area.
            if (!base.isValidBallPosition(v, mover))
            {
                return false;
            }
            if (controller.manualBallMovement)
            {
                return true;
            }
            return isInArea(v, headArea);
        }

        internal override bool isFreeBall()
        {
            return freeBall;
        }

        /// <summary>
        /// Judges the finished shot in a fixed order. First comes a first-contact foul, then no
        /// contact at all, then a potted cue ball, then potting outside the target group. After
        /// that it decides the shot's outcome, respots the cue ball, re-evaluates whether the 8 is
        /// on for each player, and checks the break. Because message is overwritten at several
        /// points, only the last message set is shown.
        /// </summary>
        internal override void onStopMoving()
        {
            BPlayerPool player = getCurrentPlayer() as BPlayerPool;
            BPlayerPool other = controller.playerList[1 - iPlayer] as BPlayerPool;

            string message = null;              

            if (foul)
            {
                message = "FOUL_HIT_WRONG_BALL";
            }
            // still armed: the cue ball hit no ball at all
            else if (firstBallHit)
            {
                message = "FOUL_FAILED_TO_HIT_BALL";
                foul = true;
            }
            else
            {
                if (isBallPocketed(BBallType.cue))
                {
                    foul = true;
                    message = "FOUL_POTTED_WRONG_BALL";
                    controller.setMessage(Words.get("FOUL_POTTED_WRONG_BALL"));
                }
                else
                {
                    foreach (BSphere s in pocketedBalls)
                    {
                        if (!BSim.isBallOnList(s.type, player.targetBalls))
                        {
                            message = "FOUL_POTTED_WRONG_BALL";
                            foul = true;
                        }
                    }
                }
            }

            if (foul)
            {
                // Fouls feed the FOULS metric in getMetricHead.
                ++player.fouls;
                // Potting the 8 on any foul gives the game to the opponent, whatever the player's
                // group.
                if (isBallPocketed(BBallType.pool8))
                {
                    // player has lost - potted the 8
                    winner = controller.playerList[1 - iPlayer];
                }
                else
                {
                    // After a foul the opponent takes over; the freeBall set at the end of this
                    // method applies to their next shot.
                    swapPlayers = true;
                }
            }
            else
            {
                // no foul, we made a good shot!

                if (isBallPocketed(BBallType.pool8))
                {
                    // 8-ball!
                    if (player.targetBalls == BBallList.pool8Ball)
                    {
                        // A legal 8 only wins when it is the sole ball potted. For example,
                        // potting the 8 and a stripe together makes the opponent the winner.
                        if (pocketedBalls.Count == 1)
                        {
                            ++run;
                            player.bestRun = Mathf.Max(run, player.bestRun);
                            winner = player;
                        }
                        else
                        {
                            winner = controller.playerList[1 - iPlayer];
                        }
                    }
                    else
                    {
                        // Potting the 8 before it is on loses the game.
                        winner = controller.playerList[1 - iPlayer];
                    }
                }
                else
                {
                    // no foul, and not 8 ball...

                    if (player.targetBalls == BBallList.poolAny)
                    {
                        // any ball was on

                        if (pocketedBalls.Count == 0)
                        {
                            // didn't pot anything...
                            if (!freeBall)
                            {
                                // freeBall is set after the opponent's foul. It lets one
                                // non-potting shot pass without losing the turn, then it is
                                // cleared.
                                swapPlayers = true;
                            }
                            freeBall = false;
                        }
                        else
                        {
                            // check that all potted balls were the same
                            // if it isn't then it is a foul...
                            for (int i = 0; i < (pocketedBalls.Count - 1); ++i)
                            {
                                // Adjacent comparison: a stripe beside a spot in the list makes a
                                // foul. The cue ball was already ruled out above.
                                if (BSim.isBallOnList(pocketedBalls[i].type, BBallList.poolStripes) != BSim.isBallOnList(pocketedBalls[i + 1].type, BBallList.poolStripes))
                                {
                                    // With a single potted ball the loop never runs, so one ball
                                    // of either group is always accepted here.
                                    message = "FOUL_POTTED_WRONG_BALL";
                                    foul = true;
                                }
                            }

                            if (foul)
                            {
                                swapPlayers = true;
                            }
                            else
                            {
                                // run counts balls potted during this visit, and bestRun keeps the
                                // highest run seen.
                                run += pocketedBalls.Count;
                                player.bestRun = Mathf.Max(run, player.bestRun);

                                // select spots or stripes depending on pocketed ball.
                                BBallType type = pocketedBalls[0].type;
                                BPlayerPool otherPlayer = controller.playerList[1 - iPlayer] as BPlayerPool;
                                // The first potted ball decides the groups. The check above
                                // guarantees that any other balls potted with it are in the same
                                // group. The opponent gets the other group.
                                if (BSim.isBallOnList(type, BBallList.poolStripes))
                                {
                                    player.targetBalls = BBallList.poolStripes;
                                    otherPlayer.targetBalls = BBallList.poolSpots;
                                }
                                else
                                {
                                    player.targetBalls = BBallList.poolSpots;
                                    otherPlayer.targetBalls = BBallList.poolStripes;
                                }
                            }
                        }
                    }
                    else if (player.targetBalls == BBallList.pool8Ball)
                    {
                        // 8-ball IS ON

                        // didn't pot anything...
                        if (!freeBall)
                        {
                            // The 8 is on but was not potted, so this is a miss, handled with the
                            // same freeBall rule.
                            swapPlayers = true;
                        }
                        freeBall = false;
                    }
                    else
                    {
                        // specific balls were on - stripes or spots

                        // check that all potted balls match the list
                        // if it doesn't then it is a foul...
                        foreach (BSphere s in pocketedBalls)
                        {
                            // Any ball outside the group makes the shot a foul, even if the
                            // player's own balls were potted with it.
                            if (!BSim.isBallOnList(s.type, player.targetBalls))
                            {
                                message = "FOUL_POTTED_WRONG_BALL";
                                foul = true;
                            }
                        }

                        if (foul)
                        {
                            swapPlayers = true;
                        }
                        else
                        {
                            if (pocketedBalls.Count == 0)
                            {
                                // didn't pot anything...
                                if (!freeBall)
                                {
                                    swapPlayers = true;
                                }
                                freeBall = false;
                            }
                            else
                            {
                                run += pocketedBalls.Count;
                                player.bestRun = Mathf.Max(run, player.bestRun);
                            }
                        }
                    }
                }
            }

            // move cue ball if it was potted
            BSphere cueBall = game.sim.getCueBall();
            // A potted cue ball goes back to its slot position. onD then lets the next shooter
            // place it within the head area.
            if (isBallPocketed(BBallType.cue))
            {
                onD = true;
                game.sim.respot(cueBall.index, cueBall.slot.p);
            }

            // decide if 8-ball is on or off now, for each player, as either may have lost the
            // last ball of a group
            foreach (BPlayerPool each in controller.playerList)
            if (each.targetBalls != BBallList.pool8Ball)
            {
                // Reassigns the local player; nothing after this loop reads it.
                player = each;

                // A count of 2 means the cue ball and one other ball remain, so the 8 becomes the
                // target for every player not already on it, including a player still on poolAny.
                if (game.sim.tableBalls.Count == 2)
                {
                    // there's only 1 ball left (+ the cue), so 8-ball is on!
                    player.targetBalls = BBallList.pool8Ball;
                }
                else
                {
                    // stripes/spots have been selected...
                    if (player.targetBalls == BBallList.poolSpots || player.targetBalls == BBallList.poolStripes)
                    {
                        // check if any of the remaining balls are on this player's team...
                        bool balldFinished = true;
                        // Scans the table for any ball of the player's group; if none is left, the
                        // player moves on to the 8.
                        foreach (BSphere ball in game.sim.tableBalls)
                        {
                            if (BSim.isBallOnList(ball.type, player.targetBalls))
                            {
                                // a ball of the player's team is still on the table
                                balldFinished = false;
                                break;
                            }
                        }
                        if (balldFinished)
                        {
                            player.targetBalls = BBallList.pool8Ball;
                        }
                    }
                }
            }

            // has the break failed?
            if (breakShot && railedBalls.Count == 0)
            {
                // A break that sends no ball to a rail counts as a foul, and the opponent is
                // offered a rerack. This runs after the outcome above, so it does not add to fouls
                // or set swapPlayers. It does replace any earlier message and, through the check
                // at the end, grants freeBall.
                foul = true;
                message = "FOUL_FAILED_TO_RAIL_BALL";

                other.popup = rerackPopup;
            }
            // Cleared after the first shot's judgement, so only the opening shot is tested this
            // way.
            breakShot = false;
                    

            // display any message
            if (message != null)
            {
                controller.setMessage(Words.get(message));
            }

            if (foul)
            {
                // Grants the next shooter a free ball, which is consumed by their next shot that
                // pots nothing.
                freeBall = true;
            }
        }

        internal override BBallType[] getNextBallTypes()
        {
            var player = getCurrentPlayer() as BPlayerPool;
            return player.targetBalls;
        }

        internal override void setupBalls()
        {
            // Shuffles the rack positions and slots; it uses findBall, so every ball it names must
            // be on the table.
            shuffleBalls();
        }

        private BSphere findBall(BBallType _type)
        {
            // Returns the first table ball of the given type, or null if none is found.
            foreach (BSphere b in game.sim.tableBalls)
            {
                if (_type == b.type)
                {
                    return b;
                }
            }
            return null;
        }

        internal override bool usingGui()
        {
            BPlayer player = getCurrentPlayer();
            // The GUI is active while the current player has a popup, from either the coin toss or
            // the rerack.
            return (player.popup != null);
        }

        internal override void onRequestorOkay()
        {
            BPlayer player = getCurrentPlayer();
            // Either button on the coin-toss popup clears it and requests a swap. On the rerack
            // popup, either button only clears it.
            if (player.popup == coinTossPopup)
            {
                swapPlayers = true;
                player.popup = null;
            }
            else if (player.popup == rerackPopup)
            {
                player.popup = null;
            }
        }
        internal override void onRequestorCancel()
        {
            BPlayer player = getCurrentPlayer();
            if (player.popup == coinTossPopup)
            {
                swapPlayers = true;
                player.popup = null;
            }
            else if (player.popup == rerackPopup)
            {
                player.popup = null;
            }
        }

        private void swapBallPositions(BSphere b0, BSphere b1)
        {
            // Swaps both the position and the slot, so a later respot sends each ball to its new
            // slot and not to its old one.
            var tmp = b0.pos;
            b0.pos = b1.pos;
            b1.pos = tmp;

            var slot = b0.slot;
            b0.slot = b1.slot;
            b1.slot = slot;
        }

        private BSphere randomBall(BBallType[] list)
        {
            // The upper bound Length - 1 is also used for indices in shuffleBalls.
            var t = list[controller.dice.range(0, list.Length - 1)];
            return findBall(t);
        }

        /// <summary>
        /// First the 8 and the 5 swap places. Then the 15 and the 11 swap with a randomly chosen
        /// stripe and spot; if the chosen ball is the 15 or 11 itself, that swap changes nothing.
        /// All remaining balls, except the 8, the cue and the two chosen balls, are then mixed by
        /// 1000 random pairwise swaps. The balls excluded from that mixing keep the positions set
        /// here.
        /// </summary>
        private void shuffleBalls()
        {
            var otherBalls = new List<BSphere>();

            var b8 = findBall(BBallType.pool8);
            var b5 = findBall(BBallType.pool5);
            swapBallPositions(b8, b5);

            var b15 = findBall(BBallType.pool15);
            var b11 = findBall(BBallType.pool11);
            var s = randomBall(BBallList.poolStripes);
            var sp = randomBall(BBallList.poolSpots);
            swapBallPositions(b15, s);
            swapBallPositions(b11, sp);

            var cueBall = game.sim.getCueBall();

            foreach (var b in game.sim.masterBalls)
            {
                if (b == s || b == sp || b == b8 || b == cueBall)
                {
                    continue;
                }
                otherBalls.Add(b);
            }

            for (int i = 0; i < 1000; ++i)
            {
                // i0 and i1 can be equal, in which case the swap changes nothing.
                int i0 = controller.dice.range(0, otherBalls.Count - 1);
                int i1 = controller.dice.range(0, otherBalls.Count - 1);
                swapBallPositions(otherBalls[i0], otherBalls[i1]);
            }
        }

        private BShape headArea;
        private BPlayer winner;
        /// <summary>
        /// True from onShoot until the first collision is judged. If it is still true in
        /// onStopMoving, the cue ball hit nothing.
        /// </summary>
        private bool firstBallHit;
        private bool foul;
        private bool freeBall;
        /// <summary>
        /// Starts true from the constructor so the cue ball can be placed for the break.
        /// </summary>
        private bool onD;
        private int run;
        private bool swapPlayers;
        private BPopupInfo rerackPopup;
        /// <summary>
        /// Starts true, so the rail test in onStopMoving applies only to the first shot.
        /// </summary>
        private bool breakShot = true;
        private List<BSphere> pocketedBalls = new List<BSphere>();
        private List<BSphere> railedBalls = new List<BSphere>();
    }
}
