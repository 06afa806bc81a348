/*
 * Runs the front-end menu and its submenus as one state. setMenu rebuilds the item list, and the
 * current menu decides how a selection is handled each frame. Choices that leave the menu set
 * exitCode and finished, and the caller reads the choice through getExitCode.
 */
using System.Collections.Generic;
using UnityEngine;

public class FStateMenu : FState
{
    /// <summary>
    /// Item ids that the front-end menu returns through getSelection and that each update method
    /// switches on.
    /// </summary>
    public class ID
    {
        public const int nineBall = 0;
        public const int pool = 1;
        public const int snooker = 2;
        public const int tournament = 3;
        public const int customGame = 4;
        public const int profileEdit = 6;
        public const int profileSelect = 7;
        public const int profileNew = 8;
        public const int playGame = 9;
        public const int about = 10;
        public const int options = 11;
        public const int profile = 12;
        public const int help = 13;
        public const int resumeTournament = 16;
        public const int newTournament = 17;
    };

    /// <summary>
    /// The result reported through getExitCode once the state has finished.
    /// </summary>
    public enum ExitCode
    {
        none,
        about,
        options,
        profileEdit,
        profileNew,
        profileSelect,
        selectGame,
        selectTournamentGame,
        tournamentGame,
        help
    };

    private enum Menu
    {
        start,
        tournamentOrExhibit,
        resumeTournament,
        profile,
    };

    GuiFront guiFront = null;
    Menu menu;
    /// <summary>
    /// Reset to none on every enter, so a previous choice is not reported again.
    /// </summary>
    ExitCode exitCode = ExitCode.none;
    int rules;

    List<MenuFrontEnd.Item> items;

    public override void exit()
    {
        base.exit();
        if (guiFront != null)
        {
            Util.enableTree(Main.guiFront.rootMenu, false);
        }
    }

    public override void enter()
    {
        base.enter();
        exitCode = ExitCode.none;
        guiFront = Main.guiFront;

        Util.enableTree(Main.guiFront.rootMenu, true);

        setMenu(Menu.start);
    }

    void addItem(string s, int id)
    {
        items.Add(new MenuFrontEnd.Item(Words.get(s), id));
    }

    void setMenu(Menu _menu)
    {
        menu = _menu;
        items = new List<MenuFrontEnd.Item>();

        // "?" is kept only for a menu with no case; the start menu passes a null header.
        string header = "?";
        switch (menu)
        {
            case Menu.tournamentOrExhibit:
                header = Words.get("SELECT_GAME_TYPE");
                addItem("CUSTOM_GAME", ID.customGame);
                addItem("TOURNAMENT", ID.tournament);
                break;
            case Menu.profile:
                header = Words.get("PROFILE");
                addItem("VIEW", ID.profileEdit);
                addItem("SELECT", ID.profileSelect);
                addItem("NEW", ID.profileNew);
                break;
            case Menu.start:
                header = null;
                addItem("PLAY_GAME", ID.playGame);
                addItem("PROFILE", ID.profile);
                addItem("OPTIONS", ID.options);
                addItem("HELP", ID.help);
                addItem("ABOUT", ID.about);
                break;
            case Menu.resumeTournament:
                header = Words.get("RESUME_TOURNAMENT");
                addItem("RESUME", ID.resumeTournament);
                addItem("NEW", ID.newTournament);
                break;
        }
        guiFront.menuFrontEnd.setItems(items, header);
    }

    /// <summary>
    /// Escape does nothing at the top level; a negative selection means nothing was chosen this
    /// frame.
    /// </summary>
    void updateMenuStart(int selection)
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
        }
        else if (selection >= 0)
        {
            switch (selection)
            {
                // Play and profile open submenus and keep the state running; about, options and
                // help end it with their exit codes.
                case ID.playGame: setMenu(Menu.tournamentOrExhibit); break;
                case ID.about: finished = true; exitCode = ExitCode.about; break;
                case ID.options: finished = true; exitCode = ExitCode.options; break;
                case ID.help: finished = true; exitCode = ExitCode.help; break;
                case ID.profile: setMenu(Menu.profile); break;
                default: break;
            }
        }
    }

    void updateMenuTournamentOrExhibit(int selection)
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            setMenu(Menu.start);
        }
        else if (selection >= 0)
        {
            if (selection == ID.customGame)
            {
                exitCode = ExitCode.selectGame;
                finished = true;
            }
            else
            {
                // With a stored tournament, the player chooses between resume and new; without
                // one, the menu exits straight to tournament game selection.
                if (Main.playerProfile.tournament != null)
                {
                    setMenu(Menu.resumeTournament);
                }
                else
                {
                    exitCode = ExitCode.selectTournamentGame;
                    finished = true;
                }
            }
        }
    }

    /// <summary>
    /// Uses the selected id directly as the rules value, starts a new 8-player tournament, marks it
    /// in progress in the player profile and saves before exiting with tournamentGame.
    /// </summary>
    void updateMenuSelectGameType(int selection)
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            setMenu(Menu.start);
        }
        else if (selection >= 0)
        {
            rules = selection;
            setDescGame(rules);
            var pp = Main.playerProfile;
            exitCode = ExitCode.tournamentGame;
            Tournament t = new Tournament(rules, 8, main.profiles);
            pp.tournament = t;
            pp.tournamentInProgress = true;
            main.saveProfile();
            finished = true;
        }
    }

    /// <summary>
    /// Sets main.descGame to the first listed game with matching rules, or to null if none matches.
    /// </summary>
    void setDescGame(int _rules)
    {
        List<BallGame.BDescGame> games = BallGame.BDescGame.getGameList();
        main.descGame = null;
        foreach (var game in games)
        {
            if (game.rules == _rules)
            {
                main.descGame = game;
                break;
            }
        }
    }


    void updateMenuProfile(int selection)
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            setMenu(Menu.start);
        }
        else if (selection >= 0)
        {
            switch (selection)
            {
                case ID.profileEdit: exitCode = ExitCode.profileEdit; finished = true; break;
                case ID.profileSelect: exitCode = ExitCode.profileSelect; finished = true; break;
                // Ids outside these three leave the state running.
                case ID.profileNew: exitCode = ExitCode.profileNew; finished = true; break;
            }
        }
    }

    void updateMenuResumeTournament(int selection)
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            setMenu(Menu.start);
        }
        else if (selection >= 0)
        {
            switch (selection)
            {
                case ID.resumeTournament:
                    {
                        exitCode = ExitCode.tournamentGame;
                        // Resuming reuses the stored tournament's rules, so descGame matches the
                        // tournament in progress.
                        setDescGame(Main.playerProfile.tournament.rules);
                        finished = true;
                    }
                    break;
                case ID.newTournament:
                    {
                        exitCode = ExitCode.selectTournamentGame;
                        finished = true;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// The selection is read once per frame and handled by the submenu that is active.
    /// </summary>
    public override void update()
    {
        base.update();
        int selection = guiFront.menuFrontEnd.getSelection();
        switch (menu)
        {
            case Menu.start: updateMenuStart(selection); break;
            case Menu.tournamentOrExhibit: updateMenuTournamentOrExhibit(selection); break;
            case Menu.resumeTournament: updateMenuResumeTournament(selection); break;
            case Menu.profile: updateMenuProfile(selection); break;
        }
    }

    public ExitCode getExitCode()
    {
        return exitCode;
    }
}
