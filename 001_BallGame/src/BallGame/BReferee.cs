/*
 * A base referee that receives table events through BIEventCallback. It holds the controller, the
 * game and the index of the current player. It gives default rule answers that game-specific
 * referees override: any colour is a target, there is no winner, and balls can be moved only in
 * manual mode. Shared helpers add pocket and collision particle effects. Other helpers check that
 * a placed ball clears the other balls and lies inside the table outline. The rest build score
 * lines and end-of-game metrics from the current player and the winner.
 */
using System.Collections.Generic;
using UnityEngine;
using DalviLin;

namespace BallGame
{
    class BReferee:BIEventCallback
    {
        protected BController        controller;
        protected BGame              game;
        protected int                iPlayer;
        protected BPopupInfo         coinTossPopup;

        /// <summary>
        /// Leaves controller, game and coinTossPopup unset.
        /// </summary>
        internal BReferee()
        {
        }

        internal BReferee(BController _controller)
        {
            controller = _controller;
            game = _controller.game;

            // Referees share this popup and set its text themselves; it offers only OK.
            coinTossPopup = new BPopupInfo();
            coinTossPopup.title = Words.get("INFORMATION");
            coinTossPopup.okay = true;
            coinTossPopup.cancel = false;
        }

        protected void addPocketEvent(BEffectPocket.Type _type, BDescPocket _pocket)
        {
            BEffectPocket p = new BEffectPocket();
            p.type = _type;
            p.transform.p = _pocket.pos;
            p.transform.p.z = 0.1f;
            controller.addParticleEvent(p);
        }

        internal bool isSnookered()
        {
            BBallType[] nextTypes = getNextBallTypes();
            return game.sim.isSnookered(nextTypes);
        }

        internal BPlayer getCurrentPlayer()
        {
            // iPlayer indexes controller.playerList; getMetricHead reads players 0 and 1, so two
            // players are expected.
            return controller.playerList[iPlayer];
        }

        internal virtual BMetricHead getMetricHead()
        {
            BMetricHead me = new BMetricHead();
            me.rules = game.getDescGame().rules;
            me.playerId[0] = controller.playerList[0].desc.id;
            me.playerId[1] = controller.playerList[1].desc.id;

            BPlayer p = getWinner();

            // Records -1 as the winner id when getWinner returns null, which is a draw or an
            // unfinished game.
            me.winnerId = p == null ? -1 : p.desc.id;

            return me;
        }

        internal virtual bool isGameOver()
        {
            return false;
        }

        internal virtual BPlayer getWinner()
        {
            return null;
        }

        internal virtual bool canMoveBall(BBallType _type)
        {
            return controller.manualBallMovement;
        }

        internal virtual bool canShootCueBall()
        {
            BPlayer player = getCurrentPlayer();
            // Shooting is allowed only once every ball is still and the current player has no
            // popup open.
            return !game.areBallsMoving() && player.popup == null;
        }

        internal virtual void onShoot()
        {
        }

        internal virtual void onStopMoving()
        {
        }

        internal virtual BBallType[] getNextBallTypes()
        {
            return BBallList.anyColor;
        }

        internal virtual bool isFreeBall()
        {
            return false;
        }

        internal virtual void onRequestorOkay()
        {
        }

        internal virtual void onRequestorCancel()
        {
        }

        internal virtual bool isValidBallPosition(Vector2 _where, BSphere mover)
        {
            // Touching balls sit two radii apart, and the extra 0.1 radius keeps a small gap; with
            // radius 1, a ball 2.0 away from another is rejected.
            float r = game.getDescGame().ballRadius * 2.1f;
            foreach (BSphere ball in game.sim.tableBalls)
            {
                if (ball == mover) // allow a player to pick up a ball and put it back down again
                    continue;

                if ((ball.pos - _where).magnitude < r)
                    return false;
            }
            return isInArea(_where, game.tableArea);
        }

        internal virtual void setupBalls()
        {
        }

        internal virtual bool usingGui()
        {
            return false;
        }

        internal virtual bool switchPlayers()
        {
            return false;
        }

        public virtual bool onHitCushion(BEvent _event)
        {
            return false;
        }
        
        public virtual bool onHitBall(BEvent _event)
        {
            BEffectBallBallCollision effect = new BEffectBallBallCollision();
            effect.a = _event.ball0.type;
            effect.b = _event.ball1.type;
            controller.addParticleEvent(effect);

            // The effect sits at the midpoint of the two balls, raised by one ball radius plus
            // 0.5.
            effect.transform.p = (_event.ball0.pos + _event.ball1.pos) * 0.5f;
            effect.transform.p.z += game.getBallRadius();
            effect.transform.p.z += 0.5f;
            effect.transform.z = Vector3.forward;
            effect.transform.y = Vector3.up;

            return false;
        }

        public virtual bool onHitPocket(BEvent _event)
        {
            return false;
        }

        public virtual List<BSphere> getPockettedBalls()
        {
            return null;
        }

        /// <summary>
        /// Parity test for point-in-polygon. A segment runs from v to (-1000,-1000), and crossings
        /// with each edge of the area's first line are counted; an odd count means inside. The
        /// modulo closes the outline from the last point back to the first. Example: a point inside
        /// a square crosses one edge and gives hits = 1, so it is inside. The far point must lie
        /// outside the area for this to hold.
        /// </summary>
        protected bool isInArea(Vector2 v, BShape area)
        {
            Vector2 ot = new Vector2(-1000,-1000);
            int hits = 0;
            for (int i = 0; i < area.lineList[0].points.Count; i++)
            {
                Vector2 p0 = area.lineList[0].points[i];
                Vector2 p1 = area.lineList[0].points[(i + 1) % area.lineList[0].points.Count];
                if (DalviLin.XMaths.segmentsCross(v, ot, p0, p1))
                    hits++;
            }
            return ((hits & 1)==1);
        }

        internal virtual BScoreLine getScoreLine(int index)
        {
            BScoreLine result = new BScoreLine();
            result.text = string.Empty;
            // Only the current player's line is marked active; both lines show the current
            // player's target balls.
            result.active = index == iPlayer;
            result.targetBalls = getNextBallTypes();
            return result;
        }
    }
}
