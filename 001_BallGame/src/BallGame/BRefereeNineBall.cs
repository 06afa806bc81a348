/*
 * Referees nine-ball. The constructor uses the dice to pick who breaks, puts both players behind
 * the coin-toss popup and gives cue ball in hand for the break. During a shot it records pocketed
 * balls, balls that touched a cushion and whether the first ball struck was a target. onShoot
 * clears that record. onStopMoving then judges the shot and respots the cue ball and a nine potted
 * without a win. It sets everyone's target to the lowest ball on the table and updates runs. A
 * turn change is held in swapPlayers until switchPlayers applies it. Popup answers either hand the
 * break over or rerack the balls.
 */
using System.Collections.Generic;
using UnityEngine;
using DalviLin;

namespace BallGame
{
    class BRefereeNineBall:BReferee
    {
        /// <summary>
        /// Table area that limits where the cue ball may be placed on the break.
        /// </summary>
        BShape headArea;
        /// <summary>
        /// True until the first shot has been judged; a foul while it is set offers the opponent a
        /// rerack. rerackBalls sets it again.
        /// </summary>
        bool breakShot = true;
        BPlayer winner;
        /// <summary>
        /// Armed by onShoot and cleared by the first ball-to-ball contact; if it is still set when
        /// the balls stop, the cue ball touched nothing.
        /// </summary>
        bool firstBallHit;
        bool foul;
        /// <summary>
        /// A pending turn change, consumed and cleared by switchPlayers.
        /// </summary>
        bool swapPlayers;

        List<BSphere> pocketedBalls = new List<BSphere>();
        List<BSphere> railedBalls = new List<BSphere>();
        /// <summary>
        /// Positions of masterBalls taken in setupBalls, replayed in list order by rerackBalls.
        /// </summary>
        List<Vector2> startPositions = new List<Vector2>();

        BPopupInfo rerackPopup;
        bool ballInHand;
        /// <summary>
        /// Unlike breakShot, this clears as soon as the break is struck; it only restricts cue
        /// placement to the head area.
        /// </summary>
        bool isBreak;
        /// <summary>
        /// Consecutive shots on which the current player kept the table; switchPlayers resets it.
        /// </summary>
        int run;

        internal BRefereeNineBall(BReferee _from, BGame _game)
        {
        }

        internal BRefereeNineBall()
        {
        }

        internal BRefereeNineBall(BController _controller):base(_controller)
        {
            headArea = game.getDescGame().findArea("areaHead");

            iPlayer = _controller.dice.range(0, 1);

            for (int i = 0; i < _controller.playerList.Count; i++)
            {
                // Every player must be a BPlayerNineBall, since the as-cast yields null otherwise
                // and the next line dereferences it.
                BPlayerNineBall player = _controller.playerList[i] as BPlayerNineBall;
                player.moving = i == iPlayer;
                // Both players get the same popup, so usingGui stays true and shooting stays
                // blocked until it is answered.
                player.popup = coinTossPopup;
                player.targetBalls = BBallList.pool1Ball;
            }

            BPlayerNineBall curr = controller.playerList[iPlayer] as BPlayerNineBall;
            coinTossPopup.text = curr.name + " " + Words.get("TO_BREAK");
            curr.soul.start();

            rerackPopup = new BPopupInfo();
            rerackPopup.title = string.Empty;
            rerackPopup.text = Words.get("RERACK");
            rerackPopup.okay = true;
            rerackPopup.cancel = true;

            // The breaker starts with cue ball in hand, held to the head area because isBreak is
            // set.
            ballInHand = true;
            isBreak = true;
        }

        internal override BScoreLine getScoreLine(int index)
        {
            BScoreLine result = base.getScoreLine(index);
            return result;
        }

        internal override BMetricHead getMetricHead()
        {
            BMetricHead me = base.getMetricHead();
            List<BPlayerNineBall> players = new List<BPlayerNineBall>();
            players .Add(controller.playerList[0] as BPlayerNineBall);
            players.Add(controller.playerList[1] as BPlayerNineBall);

            BMetric metric = new BMetric();
            me.metrics.Add(metric);
            metric.name = "BEST_RUN";
            metric.values[0] = players[0].bestRun;
            metric.values[1] = players[1].bestRun;

            metric = new BMetric();
            me.metrics.Add(metric);
            metric.name = "FOULS";
            metric.values[0] = players[0].fouls;
            metric.values[1] = players[1].fouls;

            return me;
        }

        public override List<BSphere> getPockettedBalls()
        {
            return pocketedBalls;
        }

        internal override void onShoot()
        {
            // Resets the per-shot record; ball in hand and the break placement rule end once the
            // cue ball is struck.
            pocketedBalls.Clear(); 
            railedBalls.Clear();
            foul = false;
            firstBallHit = true;
            ballInHand = false;
            isBreak = false;
        }

        internal override bool isGameOver()
        {
            return winner != null;
        }

        internal override BPlayer getWinner()
        {
            return winner;
        }

        internal override bool canMoveBall(BBallType _type)
        {
            // In normal play only the cue ball is movable, and only while the player has ball in
            // hand.
            return base.canMoveBall(_type) || (_type == BBallType.cue && ballInHand);
        }

        public override bool onHitCushion(BEvent _event)
        {
            BSphere ball = _event.ball0;

            // Each ball is listed once per shot however many cushions it touches.
            if (!railedBalls.Contains(ball))
                railedBalls.Add(ball);

            return false;
        }
        
        public override bool onHitBall(BEvent _event)
        {
            base.onHitBall(_event);
            
            // Only the first contact is judged. Example: the target is the one ball and the cue
            // ball first strikes the three, so the foul is set here.
            if (firstBallHit)
            {
                BPlayerNineBall player = getCurrentPlayer() as BPlayerNineBall;

                firstBallHit = false;

                BSphere hitBall;
                if (_event.ball0.type == BBallType.cue)
                    hitBall = _event.ball1;
                else
                    hitBall = _event.ball0;

                if (!BSim.isBallOnList(hitBall.type, player.targetBalls))
                    foul = true;
            }

            return false;
        }


        public override bool onHitPocket(BEvent _event)
        {
            onPocketBall(game.getPocketList()[_event.index], _event.ball0);
            return false;
        }

        internal void onPocketBall(BDescPocket _pocket, BSphere _ball)
        {
            pocketedBalls.Add(_ball);

            BEffectPocket.Type type = BEffectPocket.Type.goodPocket;

            // Only the cue ball gets the bad pocket effect; every other ball shows a good pocket,
            // even on a foul.
            if (_ball.type == BBallType.cue)
            {
                type = BEffectPocket.Type.badPocket;
            }

            addPocketEvent(type, _pocket);
        }

        bool isBallPocketed(BBallType _type)
        {
            foreach (BSphere b in pocketedBalls)
            if (b.type == _type)
                return true;

            return false;
        }

        internal override bool switchPlayers()
        {
            // Nothing changes unless onStopMoving or a popup answer requested a swap.
            if (!swapPlayers)
                return false;

            swapPlayers = false;
            run = 0;
            // Clears only the outgoing player's popup; the incoming player keeps theirs, such as
            // the rerack offer set in onStopMoving.
            controller.playerList[iPlayer].popup = null;

            // Toggles between 0 and 1, so exactly two players are assumed.
            iPlayer = 1 - iPlayer;

            for (int i = 0; i < controller.playerList.Count; i++)
            {
                controller.playerList[i].moving = i == iPlayer;
            }

            game.setCamera(0);
            return true;
        }

        internal override bool isValidBallPosition(Vector2 v, BSphere mover)
        {
            if (!base.isValidBallPosition(v,mover))
                return false;

            // Manual mode accepts any spot clear of other balls; otherwise a ball in hand is
            // required, and on the break the spot must be inside the head area.
            if (controller.manualBallMovement)
                return true;

            if (!ballInHand)
                return false;

            if (isBreak && !isInArea(v, headArea))
                return false;

            return true;
        }

        internal override bool isFreeBall()
        {
            return false;
        }

        /// <summary>
        /// Judges a finished shot. Only the first matching foul message is shown, in this order:
        /// wrong first ball, no contact, cue ball potted, nothing pocketed or railed. Example:
        /// hitting the wrong ball and then scratching reports only the wrong ball.
        /// </summary>
        internal override void onStopMoving()
        {
            BPlayerNineBall player = getCurrentPlayer() as BPlayerNineBall;
            BPlayerNineBall other = controller.playerList[1 - iPlayer] as BPlayerNineBall;
            ballInHand = false;

            if (foul)
            {
                controller.setMessage(Words.get("FOUL_HIT_WRONG_BALL"));
            }
            // still armed: the cue ball hit no ball at all
            else if (firstBallHit)
            {
                controller.setMessage(Words.get("FOUL_FAILED_TO_HIT_BALL"));
                foul = true;
            }
            else if (isBallPocketed(BBallType.cue))
            {
                controller.setMessage(Words.get("FOUL_POTTED_WRONG_BALL"));
                foul = true;
            }
            else if (pocketedBalls.Count == 0 && railedBalls.Count == 0)
            {
                controller.setMessage(Words.get("FOUL_FAILED_TO_RAIL_BALL"));
                foul = true;
            }

            if (foul)
            {
                player.fouls++;
                ballInHand = true;
                // A nine potted on a foul is put back on its spot below, and the opponent plays.
                swapPlayers = true;
            }
            else if (isBallPocketed(BBallType.pool9))
            {
                winner = player;
            }
            else
            {
                // A legal shot that pots something keeps the turn; an empty one passes it.
                if (pocketedBalls.Count == 0)
                    swapPlayers = true;
            }

            BSphere cueBall = game.sim.getCueBall();

            if (isBallPocketed(BBallType.cue))
            {
                // The cue ball goes back to its own slot position.
                game.sim.respot(cueBall.index, cueBall.slot.p);
            }

            // When the nine dropped but there is no winner, the shot was a foul, so the nine is
            // put back.
            if (winner == null)
            {
                if (isBallPocketed(BBallType.pool9))
                {
                    BSphere ball = null;

                    foreach (BSphere b in pocketedBalls)
                    {
                        if (b.type == BBallType.pool9)
                        {
                            ball = b;
                            break;
                        }
                    }
                    // ball cannot be null here, because isBallPocketed has just found a nine in
                    // the list.
                    game.sim.respot(ball.index, ball.slot.p);
                }
            }

            if (breakShot && foul)
            {
                // The fouling side is about to be swapped out, so this offer reaches the opponent
                // once switchPlayers runs.
                other.popup = rerackPopup;
            }

            {
                BBallType[] nextSet = null;
                // Finds the lowest ball still on the table. Example: with the one and two potted
                // and the three on the table, nextSet becomes pool3Ball. If no listed ball is
                // left, nextSet stays null.
                for (int i = 0; i < 9; i++)
                {
                    BBallType[] nextBall = null;
                    switch (i)
                    {
                        case 0: nextBall = BBallList.pool1Ball; break;
                        case 1: nextBall = BBallList.pool2Ball; break;
                        case 2: nextBall = BBallList.pool3Ball; break;
                        case 3: nextBall = BBallList.pool4Ball; break;
                        case 4: nextBall = BBallList.pool5Ball; break;
                        case 5: nextBall = BBallList.pool6Ball; break;
                        case 6: nextBall = BBallList.pool7Ball; break;
                        case 7: nextBall = BBallList.pool8Ball; break;
                        case 8: nextBall = BBallList.pool9Ball; break;
                    }

                    if (game.sim.areBallsOnTable(nextBall))
                    {
                        nextSet = nextBall;
                        break;
                    }
                }

                // Both players share one target, so the incoming player inherits it.
                foreach (BPlayer p in controller.playerList)
                    (p as BPlayerNineBall).targetBalls = nextSet;
                breakShot = false;

                // Any shot that keeps the turn adds to the run, the winning shot included; three
                // pots in a row give run 3 and raise bestRun to at least 3.
                if (!swapPlayers)
                {
                    run++;
                    player.bestRun = Mathf.Max(player.bestRun, run);
                }
            }
        }

        internal override BBallType[] getNextBallTypes()
        {
            BPlayerNineBall player = getCurrentPlayer() as BPlayerNineBall;
            return player.targetBalls;
        }

        /// <summary>
        /// Records the rack as laid out before shuffling, so a rerack can restore those positions.
        /// </summary>
        internal override void setupBalls()
        {
            startPositions.Clear();

            foreach (BSphere b in game.sim.masterBalls)
            {
                startPositions.Add(b.pos);
            }

            shuffleBalls();
        }

        BSphere findBall(BBallType _type)
        {
            // Returns the first table ball of the type, or null when none is on the table.
            foreach (BSphere b in game.sim.tableBalls)
            {
                if (_type==b.type)
                    return b;
            }
            return null;
        }
        
        internal override bool usingGui()
        {
            BPlayer player = getCurrentPlayer();
            return player.popup != null;
        }

        /// <summary>
        /// Cancelling the coin toss passes the break just as OK does; cancelling the rerack offer
        /// closes it and play continues as the balls lie.
        /// </summary>
        internal override void onRequestorCancel()
        {
            BPlayer player = getCurrentPlayer();

            if (player.popup==coinTossPopup)
            {
                swapPlayers = true;
                player.popup = null;
            }
            else
            if (player.popup == rerackPopup)
            {
                player.popup = null;
            }
        }

        /// <summary>
        /// Moves each ball back to its recorded position, shuffles again and restores the break
        /// state. The balls are broken again from the head area, with the one ball as target.
        /// </summary>
        void rerackBalls()
        {
            for (int i = 0; i < startPositions.Count; i++)
                game.sim.respot(i, startPositions[i]);
            shuffleBalls();
            ballInHand = true;
            // the balls are broken again, from the head area, with the one ball on
            isBreak = breakShot = true;
            foreach (BPlayer p in controller.playerList)
                (p as BPlayerNineBall).targetBalls = BBallList.pool1Ball;
        }

        internal override void onRequestorOkay()
        {
            BPlayer player = getCurrentPlayer();

            if (player.popup == coinTossPopup)
            {
                swapPlayers = true;
                player.popup = null;
            }
            else
            if (player.popup == rerackPopup)
            {
                player.popup = null;
                rerackBalls();
            }
        }

        /// <summary>
        /// Slots are swapped along with positions so later respots follow each ball to its new
        /// spot.
        /// </summary>
        void swapBallPositions(BSphere b0, BSphere b1)
        {
            Vector2 v = b0.pos;
            b0.pos = b1.pos;
            b1.pos = v;
            BSlot slot = b0.slot;
            b0.slot = b1.slot;
            b1.slot = slot;
        }

        /// <summary>
        /// Picks a random entry of the list and returns the table ball of that type, or null when
        /// it is not on the table.
        /// </summary>
        BSphere randomBall(BBallType[] list)
        {
            BBallType ball = list[controller.dice.range(0, list.Length - 1)];
            return findBall(ball);
        }

        /// <summary>
        /// The one, nine and cue ball keep their places while the remaining rack balls swap
        /// positions in 1000 random pairs. A pair drawing the same index leaves both balls
        /// unchanged.
        /// </summary>
        void shuffleBalls()
        {
            List<BSphere> list = new List<BSphere>();

            BSphere ball1 = findBall(BBallType.pool1);
            BSphere ball9 = findBall(BBallType.pool9);
            BSphere cueBall = game.sim.getCueBall();
            
            foreach (BSphere b in game.sim.masterBalls)
            {
                if (b == ball1 || b == ball9 || b == cueBall)
                    continue;
                list.Add(b);
            }

            for (int i = 0; i < 1000; i++)
            {
                int a = controller.dice.range(0, list.Count - 1);
                int b = controller.dice.range(0, list.Count - 1);
                swapBallPositions(list[a], list[b]);
            }
        }
    }
}
