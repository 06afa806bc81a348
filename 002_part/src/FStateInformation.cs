/*
 * Shows a text screen with either about info or the pre-match intro; enter fills the title and the
 * shared about message, and exit hides the about tree again. The state ends on any touch reported
 * by anyTouch or on onOkay.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using BallGame;

public class FStateInformation : FState
{
    public enum Type
    {
        none,
        about,
        gameIntro,
    }

    public Text title;
    public Type type;

    private AnyTouch anyTouch;

    public override void enter()
    {
        base.enter();
        anyTouch.enter();

        Util.enableTree(
            Main.guiFront.aboutRoot, 
            true);

        string titleText = string.Empty;
        string body = string.Empty;

        switch (type)
        {
            default:
                {
                }
                break;
            case Type.gameIntro:
                {
                    string names2 = string.Empty;
                    string names1 = string.Empty;

                    // For a tournament the title is the stage, and the names are those of the next
                    // pairing; if getNextGame returns false, both names stay empty.
                    if (Main.playerProfile.tournamentInProgress) // tournaments
                    {
                        titleText = getTournamentStage();
                        Tournament tournament = Main.playerProfile.tournament;

                        int[] pair = new int[2];
                        if (tournament.getNextGame(out pair[0], out pair[1]))
                        {
                            names1 = main.profiles[pair[0]].name;
                            names2 = main.profiles[pair[1]].name;
                        }
                    }
                    else // single game
                    {
                        // A custom game's title is the localized custom-game word, a dash and the
                        // rules name; player profile 0 faces the last selected opponent.
                        titleText = Words.get("CUSTOM_GAME") + "-";
                        var dGame = main.descGame;
                        titleText += getGameName(dGame.rules);

                        names1 = main.profiles[0].name;
                        names2 = main.profiles[Main.options.lastSelectedOpponent].name;
                    }
                    body = names1 + "\n" + Words.get("VERSUS") + "\n" + names2;
                }
                break;
            case Type.about:
                {
                    Main.AboutInfo aboutInfo = Main.instance.aboutInfo;
                    body = aboutInfo.name + "\n" + aboutInfo.developer + "\n" + Words.get("VERSION") + " " + aboutInfo.version;
                    titleText = Words.get("ABOUT");
                }
                break;
        }
        // Control characters in the body, such as the newlines joining the names, go through
        // Words.replaceControlChars before display.
        Main.guiFront.aboutMessage.text = Words.replaceControlChars(body);
        title.text = titleText;
    }

    public override void exit()
    {
        base.exit();
        Util.enableTree(Main.guiFront.aboutRoot, false);
    }

    /// <summary>
    /// Unknown rule ids show "?".
    /// </summary>
    string getGameName(int rules)
    {
        switch (rules)
        {
            case BRules.nineBall: return Words.get("NINE_BALL");
            case BRules.pool: return Words.get("POOL");
            case BRules.snooker: return Words.get("SNOOKER");
            default: return "?";
        }
    }

    /// <summary>
    /// Returns null without a tournament in progress. Otherwise the stage word depends on the
    /// player count in the current round: 8 quarter-final, 4 semi-final, 2 final, 1 finished. Other
    /// counts use the ROUND text with "#1" replaced by the one-based round number, so iRound 0 with
    /// 16 players gives round " 1".
    /// </summary>
    internal string getTournamentStage()
    {
        Tournament t = Main.playerProfile.tournament;
        if (t == null || Main.playerProfile.tournamentInProgress == false)
            return null;
        int len = t.rounds[t.iRound].players.Length;
        string result = string.Empty;
        result += getGameName(t.rules);
        result += "-";
        switch (len)
        {
            default:
                result += Words.get("ROUND");
                result = result.Replace("#1", " " + (t.iRound + 1));
                break;
            case 1: result += Words.get("FINISHED"); break;
            case 2: result += Words.get("FINAL"); break;
            case 4: result += Words.get("SEMI_FINAL"); break;
            case 8: result += Words.get("QUARTER_FINAL"); break;
        }
        return result;
    }

    public override void update()
    {
        base.update();
        if (anyTouch.update())
        {
            finished = true;
        }
    }

    public void onOkay()
    {
        finished = true;
    }


}
