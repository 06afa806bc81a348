using System.Collections.Generic;
using UnityEngine;
using DalviLin;

namespace BallGame
{
	/// <summary>
	/// One match: the game, its two players and their souls, and the referee of its rules. The front
	/// end drives it a frame at a time through update, and reads what it shows from it.
	/// </summary>
	internal class BController
	{
		internal static int debugCount;

		internal XDice dice;
		internal BGame game;
		internal List<BPlayer> playerList = new List<BPlayer>();
		internal bool manualBallMovement;
		internal BInput humanInput = new BInput();

		BReferee referee;
		BSim.Type simType;
		List<BEffect> particleEvents = new List<BEffect>();
		bool usePath;
		string message;
		float messageDelay;
		float messageTime;

		internal BController(BDescController _desc, int _seed, List<XTransform> _fixedCameras, BSim.Type _simType, bool _manualBallMovement)
		{
			simType = _simType;
			manualBallMovement = _manualBallMovement;
			humanInput.reset();
			dice = new XDice(_seed);
			game = new BGame(_desc.game, _fixedCameras, dice, _simType);

			int rules = _desc.game.rules;
			foreach (BDescPlayer desc in _desc.playerList)
			{
				BPlayer player;
				switch (rules)
				{
					case BRules.snooker: player = new BPlayerSnooker(desc.name); break;
					case BRules.pool: player = new BPlayerPool(desc.name); break;
					default: player = new BPlayerNineBall(desc.name); break;
				}
				player.desc = desc;
				player.soul = desc.ai ? (BSoul)new BSoulAi(this) : new BSoulHuman(this);
				player.soul.player = player;
				playerList.Add(player);
			}

			switch (rules)
			{
				case BRules.snooker: referee = new BRefereeSnooker(this); break;
				case BRules.pool: referee = new BRefereePool(this); break;
				default: referee = new BRefereeNineBall(this); break;
			}
			game.referee = referee;
			game.sim.callbacks.Add(referee);
			referee.setupBalls();
		}

		/// <summary>
		/// Advances the match by _dt seconds: turns pass, the player at the table gives the input,
		/// and the game moves on.
		/// </summary>
		internal void update(float _dt)
		{
			if (referee.switchPlayers())
			{
				referee.getCurrentPlayer().soul.start();
			}
			game.setInput(referee.getCurrentPlayer().soul.getInput());

			messageTime -= _dt;
			if (messageTime <= 0f)
			{
				message = null;
			}
			game.update(_dt);
		}

		internal void setHumanInput(BInput _input)
		{
			humanInput = _input;
		}

		internal void setMessage(string _text)
		{
			message = _text;
			messageTime = messageDelay;
		}

		// the latest message, kept for the message delay; null when there is none
		internal string getMessage()
		{
			return message;
		}

		internal void setMessageDelay(float _seconds)
		{
			messageDelay = _seconds;
		}

		internal void addParticleEvent(BEffect _effect)
		{
			particleEvents.Add(_effect);
		}

		// the effects started since the last call, for the renderer
		internal List<BEffect> takeParticleEvents()
		{
			List<BEffect> events = particleEvents;
			particleEvents = new List<BEffect>();
			return events;
		}

		internal void setUsePath(bool _usePath)
		{
			usePath = _usePath;
		}

		internal bool getUsePath()
		{
			return usePath;
		}

		internal BPlayer getPlayer(int _index)
		{
			return playerList[_index];
		}

		/// <summary>
		/// The popup that waits for the player at the table, when that player is a person.
		/// </summary>
		internal BPopupInfo getCurrentPopup()
		{
			BPlayer player = referee.getCurrentPlayer();
			return player.desc.ai ? null : player.popup;
		}

		internal bool isAiThinking()
		{
			BPlayer player = referee.getCurrentPlayer();
			return player.desc.ai && player.soul.needThinkingTime();
		}

		internal bool canMoveBall(BBall _ball)
		{
			return referee.canMoveBall(_ball.desc.type);
		}

		internal List<BGameIcons> getIcons()
		{
			List<BGameIcons> icons = new List<BGameIcons>();
			if (referee.isFreeBall())
			{
				icons.Add(BGameIcons.freeBall);
			}
			if (referee.isSnookered())
			{
				icons.Add(BGameIcons.snookerModeSwitch);
			}
			if (referee.canMoveBall(BBallType.cue))
			{
				icons.Add(BGameIcons.moveCueBall);
			}
			return icons;
		}

		// the types of the balls down the pockets, in the order they went down
		internal List<BBallType> getPockettedBalls()
		{
			List<BBallType> types = new List<BBallType>();
			foreach (BBall ball in game.ballsInPockets)
			{
				types.Add(ball.desc.type);
			}
			return types;
		}

		internal bool isGameOver() { return referee.isGameOver(); }
		internal BPlayer getWinner() { return referee.getWinner(); }
		internal BMetricHead getMetricHead() { return referee.getMetricHead(); }
		internal BScoreLine getScoreLine(int _index) { return referee.getScoreLine(_index); }
		internal BBallType[] getNextBallTypes() { return referee.getNextBallTypes(); }
		internal BSim.Type getSimType() { return simType; }
		internal BConstants getConstants() { return BDescGame.con; }
		internal bool areBallMoving() { return game.areBallsMoving(); }
		internal void setScreenSize(BScreen _screen) { game.setScreenSize(_screen); }
		internal BallLayout getLayout() { return game.getLayout(); }
		internal void setLayout(BallLayout _layout) { game.setLayout(_layout); }
		internal BInput getCurrentInput() { return game.getCurrentInput(); }
		internal List<BSoundEvent> getSoundEvents() { return game.getSoundEvents(); }
		internal int getViewType() { return game.getViewType(); }
		internal BBall getNearestBall(Vector3 _origin, Vector3 _direction) { return game.getNearestBall(_origin, _direction); }
		internal float getCurrentZoom() { return game.getCurrentZoom(); }
		internal BCamera getUserCamera() { return game.getUserCamera(); }
		internal Vector2 getViewDirection() { return game.getViewDirection(); }
		internal float getViewTilt() { return game.getViewTilt(); }
	}
}
