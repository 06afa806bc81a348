/*
 * Text and title of a popup, plus whether OK and cancel are offered.
 */
using UnityEngine;
using DalviLin;

namespace BallGame
{
    public class BPopupInfo
    {
        public string text = "??";
        public string title = "Title Here";
        public bool okay;
        public bool cancel;
    }
}
