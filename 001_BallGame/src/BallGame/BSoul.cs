/*
 * Base input source for a controller: by default it yields a freshly reset command and needs no
 * thinking time.
 */
using UnityEngine;

namespace BallGame
{
class BSoul
{
	protected BInput	input = new BInput();

	internal BPlayer player;

	protected BController	controller;
	
	internal BSoul( BController _controller )
	{
		controller = _controller;
	}

	internal virtual BInput getInput()
	{
		// returns the next input command
		input.reset();
		// Returns the same instance on every call.
		return input;
	}

	internal virtual void start()
	{

	}
	
	internal virtual bool needThinkingTime()
	{
		return false;
	}
}
}
