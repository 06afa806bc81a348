/*
 * A human player's input is the controller's humanInput, returned unchanged on every call.
 */
namespace BallGame
{
    class BSoulHuman : BSoul
    {
        internal BSoulHuman(BController _controller) :
            base(_controller)
        {
        }
        internal override BInput getInput()
        {
            return this.controller.humanInput;
        }
    }
}
