/*
 * Runs the whole front end. Awake fills the shared statics (instance, dice, options, player
 * profile, GUI roots), builds the AI profiles and hides every screen state. Start imports table
 * geometry into BDescGame, places the stadium and its cameras, and picks the first screen. Each
 * frame, Update recomputes pixel UI sizes, then updateState checks whether the current screen has
 * finished and uses setState to pick the next one. setState also turns the demo game, crowd and
 * stadium on or off. Tournament progress lives on playerProfile and is saved after each change,
 * with CPU-only matches resolved by dice rolls.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using DalviLin;
using UiStuff;
using BallGame;

public class Main : MonoBehaviour { 
#region fields
    /// <summary>When you release you set this so there is no cheat mode set!</summary>
    public static bool releaseVersion = true;
    
    /// <summary>Quick (cheat) wind - used to see the win screen</summary>
    static bool instantWin = true;
    static internal bool isAndroid = true;
    public bool twoHumans = false;
    /// <summary>
    /// Handed to every match as desc.game.
    /// </summary>
    [HideInInspector] internal BDescGame descGame;

    /// <summary>
    /// Index 0 is always the human player's profile, followed by one AI profile per cpuPlayers
    /// entry in order. Tournament player ids and lastSelectedOpponent index into this list, and a
    /// winnerId of 0 means the human.
    /// </summary>
    public List<PlayerProfile> profiles;
    public PlayerCpu[] cpuPlayers;
	[System.Serializable]
	public class AboutInfo
	{
		public string name;
        public string developer;
        public string version;
        public int day;
        public int month;
        public int year;
    }
    public AboutInfo aboutInfo;
    public UiSizes sizes;
    /// <summary>
    /// Rebuilt every frame by updateGuiSizes from sizes, and shared through UiTree.sizes.
    /// </summary>
    [HideInInspector] internal UiSizes pixelSizes;
    public bool logMessages = false;

    public BConstants constants = new BConstants();
	static internal GuiGame guiGame;
	static internal GuiFront guiFront;
    internal static Main instance;
    public GameObject tables;
    public GameObject stadium;
    public Canvas rootCanvas;
    static internal Options options;
    public FStateSelectGame stateSelectGame;
    public FStateInformation stateAbout;
    public FStateGame stateGame;
    public FStateMenu stateMenu;
    public FStateOptions stateOptions;
    public FStateShowTournamentTable stateShowTournamentTable;
    public FStateInformation stateGameIntro;
    public FStateProfileNew stateProfileNew;
    public FStateProfileEdit stateProfileEdit;
    public FStateProfileSelect stateProfileSelect;
    public FStateFoeSelect stateFoeSelect;
    public FStateEndGame stateEndGame;
    public FStateWin stateWin;
    public ModeDoc stateHelp;
    public DemoGame demoGame;
    public CrowdController crowdController;
    public int minIconAcross = 17;
    public int minIconDown = 8;
    /// <summary>
    /// getPowerColor expects these in rising x order, and Awake sorts them with Array.Sort using
    /// ColorPoint's own comparison.
    /// </summary>
    public ColorPoint[] powerColors;
    public Color buttonColor = Color.blue;
    public GameObject[] buttons;
    public BallIcons ballIcons;
    /// <summary>
    /// Null until Start's first setState, and updateState does nothing while it is null.
    /// </summary>
    private Mode stateCurrent;
    /// <summary>
    /// stateHelp is not in this list, so Awake neither gives it main nor hides it.
    /// </summary>
    private List<FState> stateList;
    public GuiGame _guiGame;
    public GuiFront _guiFront;
    public static XDice dice;
    /// <summary>
    /// Filled in Start from the stadium's "cameras" children.
    /// </summary>
    List<XTransform> stadiumCameras;
    public static string profileFolder;
    public static PlayerProfile playerProfile;
    /// <summary>
    /// Set when the menu exits to game selection; it decides whether a chosen game starts a
    /// tournament or goes to opponent selection.
    /// </summary>
    bool newTournament;
	/// <summary>
	/// True only in a non-release build with instantWin on.
	/// </summary>
	static internal bool instantWinCheat()
	{
		return !releaseVersion && instantWin;
	}
#endregion
#region mono
  	/// <summary>
  	/// Order matters here. options must load before loadProfile, which reads
  	/// currentProfileFileName. instance and fontInfoList must exist before applyOptions, which is
  	/// static and uses both.
  	/// </summary>
  	void Awake () {
        foreach(GameObject go in buttons)
        {
            Image im = go.GetComponent<Image>();
            if (im!=null)
                im.color = buttonColor;
        }
        // A fixed seed gives the same sequence of rolls, and so the same simulated CPU results,
        // each run.
        dice = new XDice(123);
        guiGame = _guiGame;
        guiFront = _guiFront;
        Debug.Log("Persist = " + Application.persistentDataPath);
        profileFolder = Application.persistentDataPath+"/profiles";
        Debug.Log("XXX: " + profileFolder);
        if(!Directory.Exists(profileFolder))
        {
            Directory.CreateDirectory(profileFolder);
        }
        pixelSizes = new UiSizes();
        UiStuff.UiTree.sizes = pixelSizes;
        Util.logMessages = logMessages;
        Array.Sort(powerColors);
        BDescGame.init(constants);
        new Words("english");
        makeFontData();
        instance = this;
        options = Options.load();
        loadProfile();
        makePlayers();
        applyOptions();
        stateList = new List<FState>();
        stateList.Add(stateAbout);
        stateList.Add(stateGame);
        stateList.Add(stateMenu);
        stateList.Add(stateSelectGame);
        stateList.Add(stateOptions);
        stateList.Add(stateProfileNew);
        stateList.Add(stateShowTournamentTable);
        stateList.Add(stateGameIntro);
        stateList.Add(stateProfileSelect);
        stateList.Add(stateFoeSelect);
        stateList.Add(stateProfileEdit);
        stateList.Add(stateEndGame);
        stateList.Add(stateWin);
        stateWin.gameObject.SetActive(false);
        foreach(FState state in stateList)
        {
            state.main = this;
  	        state.gameObject.SetActive(false);
        }
        // Every table object with an ImportTable is moved to the origin before Start reads its
        // geometry.
        foreach (Transform tTop in tables.transform)
		{
			ImportTable it = tTop.gameObject.GetComponent<ImportTable>();
			if(it==null)
				continue;
            GameObject tableObj = it.gameObject;
			tableObj.transform.position = Vector3.zero;
		}
    }

    /// <summary>
    /// May leave playerProfile null; Start then sends the user to profile selection or creation.
    /// </summary>
    private void loadProfile()
    {
        playerProfile = PlayerProfile.load( options.currentProfileFileName);
    }

    /// <summary>
    /// profiles[0] may be null at this point, and Start or changeProfile fills it later.
    /// </summary>
    private void makePlayers()
    {
        profiles = new List<PlayerProfile>();
        profiles.Add(playerProfile);
        foreach (PlayerCpu playerCpu in cpuPlayers)
        {
            PlayerProfile player = new PlayerProfile();
            profiles.Add(player);
			player.name = playerCpu.name;
			player.shortName = playerCpu.shortName;
            player.skillLevel = playerCpu.skillLevel;
            player.ai = true;
        }
    }

    void Start () {
		guiGame.setBallIcons( ballIcons);
        guiFront.enableParts(false);
        guiGame.enableParts(false);
        guiFront.gameObject.SetActive(false);
        guiGame.gameObject.SetActive(false);
        // Each table object's rule sets are registered with BDescGame. Then all its children are
        // disabled, so the raw import objects are hidden.
        foreach (Transform tTop in tables.transform)
		{
			ImportTable it = tTop.gameObject.GetComponent<ImportTable>();
			if(it!=null)
			{
                List<BImportTable> importList =  it.getImportData();
                foreach(BImportTable import in importList)
                {
                    BDescGame.importGame(import);
                }
			}
            foreach (Transform t in tTop)
            {
                GameObject go = t.gameObject;
                Util.enableTree(go, false);
            }
		}
        XTransform stadiumTrans = new XTransform();
        stadiumTrans.copyFrom(stadium.transform);
        // Shifts the stadium down by the table height so the table surface sits at z=0.
        stadiumTrans.p.z = -constants.tableHeight; // Move the center to the table center
        stadiumTrans.copyTo(stadium.gameObject.transform);
        stadiumCameras = new List<XTransform>();
        foreach (Transform t in stadium.transform)
        {
            GameObject go = t.gameObject;
            if (go.name == "cameras")
            {
                foreach (Transform c in t)
                {
                    XTransform xt = new XTransform();
                    xt.copyFrom(c);
                    // Each camera's z axis is turned a quarter turn about its own y axis.
                    xt.z = XMaths.rotateAboutAxis(xt.z, xt.y, -XMaths.rad90);
                    stadiumCameras.Add(xt);
                }
            }
        }
        demoGame.gameObject.SetActive(false);
        // With no current profile, the user must pick an existing one or make one, and cannot
        // cancel.
        if (playerProfile == null)
        {
            if( doProfilesExist())
            {
                stateProfileSelect.canCancel = false;
                setState(stateProfileSelect);
            }
            else    // If there are no players
            {
                playerProfile = new PlayerProfile();
                // Keeps index 0 as the human player's slot.
                profiles[0] = playerProfile;
                stateProfileNew.canCancel = false;
                setState(stateProfileNew);
            }
        }
        else
        {
            setState(stateMenu);
        }
        if(playerProfile!=null)
        {
            // The saved tournament is kept, but it is only resumed when the menu's tournamentGame
            // exit sets the flag again.
            playerProfile.tournamentInProgress = false;
        }
    }
    /// <summary>
    /// Returns true as soon as any file in the folder loads as a profile. A folder that cannot be
    /// listed counts as none.
    /// </summary>
    public bool doProfilesExist()
    {
        string[] files;
        try
        {
            files = System.IO.Directory.GetFiles(profileFolder);
        }
        catch(Exception ) // No directory .
        {
            return false;
        }
        foreach(string filePath in files)
        {
            // load is given the last part of the path, the same form as currentProfileFileName.
            PlayerProfile prof = PlayerProfile.load( Util.getEndPath(filePath));
            if(prof!=null)
                return true;
        }
        return false;   // No profiles in folder!
    }
    static int shots;

    void Update () {
        if (!releaseVersion && Input.GetKeyDown(KeyCode.A))
        {
            // Files are numbered snap_0.png, snap_1.png and so on within one run.
            ScreenCapture.CaptureScreenshot("snap_"+shots+".png");
            shots++;
        }
        UiTouchBoss.update();
        // Sizes are recomputed before the state update, so screen or dpi changes apply in the same
        // frame.
        updateGuiSizes();
        updateState();
        if (demoGame.gameObject.activeInHierarchy)
        {
            demoGame.setArea(guiFront.getDemoArea());
        }
	}
	internal void saveProfile()
	{
        playerProfile.save();
	}
#endregion
#region state processing
    /// <summary>
    /// Acts only once the current screen reports finished. Each branch chooses the next screen, and
    /// a new profile is saved on the way back to the menu.
    /// </summary>
    private void updateState()
    {
        if (stateCurrent == null)
            return;
        if (stateCurrent.isFinished())
        {
			if (stateCurrent == stateProfileNew)
			{
                playerProfile.save();
                setState(stateMenu);
			}
	        else if ( stateCurrent == stateAbout)
	        {
                setState(stateMenu);
            }
            else if (stateCurrent == stateProfileEdit)
            {
                setState(stateMenu);
            }
            else if(stateCurrent == stateProfileSelect)
            {
                setState(stateMenu);
            }
            else if (stateCurrent == stateOptions)
            {
                setState(stateMenu);
            }
            else if (stateCurrent == stateShowTournamentTable)
            {
                // Cancelling keeps the tournament for later. A finished tournament is closed and
                // saved. Otherwise the CPU matches before the player's next one are resolved and
                // the intro is shown.
                Tournament tour = playerProfile.tournament;
                if (stateShowTournamentTable.isCancelled())
                {
                    setState(stateMenu);
                }
                else if (tour.isFinished())
                {
                    playerProfile.tournamentInProgress = false;
                    setState(stateMenu);
                    saveProfile();
                }
                else
                {
                    moveToPlayerGame();
                    setState(stateGameIntro);
                }
            }
            else if(stateCurrent == stateFoeSelect)
            {
                if (stateFoeSelect.isCancelled())
                {
                    setState(stateMenu);
                }
                else
                {
                    // Clearing the flag makes the intro start an exhibition match.
                    playerProfile.tournamentInProgress = false; // Single game
                    setState(stateGameIntro);
                }
            }
            else if(stateCurrent == stateSelectGame)
            {
                if (stateSelectGame.isCancelled())
                {
                    setState(stateMenu);
                }
                else if (newTournament)
                {
                    // The new tournament is saved, and any CPU-only opening matches are resolved
                    // before the table is shown.
                    playerProfile.tournamentInProgress = true;
                    initTournamentGame();
                    moveToPlayerGame();
                    setState(stateShowTournamentTable);
                }
                else
                {
                    setState(stateFoeSelect);
                }
            }
            else if (stateCurrent == stateGameIntro)
            {
                if (playerProfile.tournamentInProgress)
                {
                    startTournamentGame();
                }
                else
                {
                    startExhibitionGame();
                }
            }
            else if(stateCurrent == stateHelp)
            { 
                // Saves the help font size the user chose, so the next help visit reopens at that
                // size.
                options.helpFontSize = stateHelp.getFontSize();
                Options.save(options);
                setState(stateMenu);
            }
            else if (stateCurrent == stateMenu)
            {
                switch (stateMenu.getExitCode())
                {
                    case FStateMenu.ExitCode.about:
                        setState(stateAbout);
                        break;
                    case FStateMenu.ExitCode.help:
                        stateHelp.setFontSize(options.helpFontSize);
                        stateHelp.loadFile("help/quickStart");
                        setState(stateHelp);
                        break;
                    case FStateMenu.ExitCode.profileEdit:
                        setState(stateProfileEdit);
                        break;
                    case FStateMenu.ExitCode.profileNew:
                        stateProfileNew.canCancel = true;
                        setState(stateProfileNew);
                        break;
                    case FStateMenu.ExitCode.profileSelect:
                        stateProfileSelect.canCancel = true;
                        setState(stateProfileSelect);
                        break;
                    case FStateMenu.ExitCode.options:
                        setState(stateOptions);
                        break;
					case FStateMenu.ExitCode.selectGame:
                    case FStateMenu.ExitCode.selectTournamentGame:
                        // Both selection exits share this path, and newTournament records which
                        // one was used.
                        newTournament = stateMenu.getExitCode() == FStateMenu.ExitCode.selectTournamentGame;
						setState(stateSelectGame);
						break;
					case FStateMenu.ExitCode.tournamentGame:
                        playerProfile.tournamentInProgress = true;
                        moveToPlayerGame();
						setState(stateShowTournamentTable);
						break;
                    default:
                        setState(stateMenu);
                        break;
                }
            }
            else if(stateCurrent == stateWin)
            { 
                setState(stateMenu);
            }
            else if ( stateCurrent == stateEndGame)
			{
				// Overall stats count every match; winnerId 0 is the human and a negative id is a
				// draw.
				BMetricHead head = stateGame.getMetricHead();
                playerProfile.gamesPlayed++;
                if (head.winnerId == 0)
                {
                    playerProfile.gamesWon++;
                }
				if(playerProfile.tournamentInProgress)
				{
					Tournament tour = playerProfile.tournament;
					// One record per rule set, indexed by the rules of the match just played.
					PlayerProfile.TournamentRecord record = playerProfile.tourRecord[head.rules];
					// a tournament counts once, at its first match
					if(tour.iRound == 0)
						record.number++;
					if(head.winnerId<0)				// ended in a draw! - awk
					{
						// The stage reached follows rounds left: a difference of 2 counts a final
						// and 3 a semi, and anything else counts a quarter. For example, 4 rounds
						// with iRound 1 gives 3, so a semi is counted.
						switch(tour.rounds.Count-tour.iRound)
						{
						case 2:
							record.final++;
							break;
						case 3:
							record.semi++;
							break;
						default:
							record.quarter++;
							break;
						}
						setState(stateWin);
						playerProfile.tournament = null;
						playerProfile.tournamentInProgress = false;
					}
					else
                    {
						// Either advances to the player's next match or ends the run. If the run
						// goes on, the table is shown again.
						advanceTournament();
						if(playerProfile.tournamentInProgress)
						{
                            setState(stateShowTournamentTable);
						}
						else
						{
							// At the end, a human win is a tournament win; otherwise the stage the
							// player reached is recorded.
							if(head.winnerId==0)
							{
								record.won++;
							}
							else
							{
								switch(tour.rounds.Count-tour.iRound)
								{
								case 2:
									record.final++;
									break;
								case 3:
									record.semi++;
									break;
								default:
									record.quarter++;
									break;
								}
							}
							setState(stateWin);
							playerProfile.tournament = null;
						}
					}
					saveProfile();
				}
				else
				{
					saveProfile();
					setState(stateMenu);
				}
			}
			else if (stateCurrent == stateGame)
			{
				BMetricHead head = stateGame.getMetricHead();
				stateEndGame.setMetricHead(head);
				setState(stateEndGame);
			}
        }
    }
	/// <summary>
	/// Plays out tournament games until one includes player 0. Each CPU-only game is settled by a
	/// roll from dice.range(1, s0+s1), which player0 wins when the roll is at most s0. With skills
	/// 3 and 1, player0 wins on any roll up to 3. If the tournament runs out of games, it returns
	/// to the menu.
	/// </summary>
	private void moveToPlayerGame()
	{
		int winner;
		int[]playersIn = new int[2];
		Tournament tour = playerProfile.tournament;
		while(true)
		{
			if(!tour.getNextGame( out playersIn[0], out playersIn[1]))
			{
				// awk - should NEVER get here
                Debug.Log("ERROR: Premature tournament end!!!!");
				setState(stateMenu);
				break;
			}
			if(playersIn[0]==0 || playersIn[1]==0)	// Player involved
			{
				break;
			}
			PlayerProfile player0 = profiles[playersIn[0]];
			PlayerProfile player1 = profiles[playersIn[1]];
			if( dice.range(1,player1.skillLevel+player0.skillLevel)<=player0.skillLevel)
				winner = playersIn[0];
			else
				winner = playersIn[1];
			tour.setWinner( winner);
		}
	}
	/// <summary>
	/// A non-zero winner ends the player's run. A human win is recorded and either finishes the
	/// tournament or skips ahead to the player's next match. The profile is saved in every case.
	/// </summary>
	private void advanceTournament() // Player blew so he doesn't get to advance
	{
		int winner = stateGame.getWinnerId();
		Tournament tour = playerProfile.tournament;
		if(winner!=0)
        {
            playerProfile.tournamentInProgress = false;
        }
		else
		{
			tour.setWinner(winner);
			if(tour.isFinished())
			{
				playerProfile.tournamentInProgress = false;
			}
			else
			{
				moveToPlayerGame();
			}
		}
		saveProfile();
    }
	private void initTournamentGame()
	{
		// Built from the last chosen rules, 8, and the full profile list, so its ids match indexes
		// into profiles.
		Tournament tour = new Tournament( options.lastGameRules, 8, profiles);
		playerProfile.tournament = tour;
		playerProfile.tournamentInProgress = true;
		saveProfile();
    }

    /// <summary>
    /// The two ids returned by getNextGame index profiles, and each becomes a controller player
    /// with that profile's short name, AI flag and skill.
    /// </summary>
    private void startTournamentGame()
    {
		int[]playerList = new int[2];
		Tournament tour = playerProfile.tournament;
		if(!tour.getNextGame( out playerList[0], out playerList[1]))
		{
			Debug.Log("ERROR: not tournament");
			setState(stateMenu);
			return;
		}
        BDescController desc = new BDescController();
        desc.game = descGame;
        desc.playerList = new List<BDescPlayer>();
        foreach(int iPlayer in playerList)
        {
            BDescPlayer pd = new BDescPlayer();
            desc.playerList.Add(pd);
            pd.id = iPlayer;
            PlayerProfile profile = profiles[iPlayer];
            pd.name = profile.shortName;
            pd.ai = profile.ai;
            pd.skillLevel = profile.skillLevel;
        }
        stateGame.init(desc);
        setState(stateGame);
    }

    /// <summary>
    /// The human (profile 0) plays the opponent last chosen in options, whose id is its index in
    /// profiles.
    /// </summary>
    private void startExhibitionGame()
    {
        BDescController desc = new BDescController();
        desc.game = descGame;
        desc.playerList = new List<BDescPlayer>();
        PlayerProfile profile = profiles[0];
        BDescPlayer pd = new BDescPlayer();
        pd.name = profile.shortName;
        pd.ai = profile.ai;
        pd.id = 0;
        pd.skillLevel = profile.skillLevel;
        desc.playerList.Add(pd);
        profile = profiles[options.lastSelectedOpponent];
        pd = new BDescPlayer();
        pd.name = profile.shortName;
        pd.id = options.lastSelectedOpponent;
        pd.ai = profile.ai;
        pd.skillLevel = profile.skillLevel;
        desc.playerList.Add(pd);

        // The opponent is controlled by AI unless this is a non-release build with twoHumans set.
        pd.ai = !twoHumans || releaseVersion;
        stateGame.init(desc);
        setState(stateGame);
    }
    internal static List<XTransform> getStadiumCameras()
    {
        return instance.stadiumCameras;
    }
    /// <summary>
    /// Finds the table object with this name and returns its "render" child, or null if either is
    /// absent.
    /// </summary>
    internal static GameObject getTableMesh( string _name)
    {
        foreach (Transform tTop in instance.tables.transform)
        {
            GameObject go = tTop.gameObject;
            if (go.name == _name)
            {
                foreach (Transform t in tTop)
                {
                    go = t.gameObject;
                    if (go.name == "render")
                        return go;
                }
                return null;
            }
        }
        return null;
    }

    /// <summary>
    /// A scale of 1 puts every tracked Text back to its start size. Quality is changed only when
    /// the options screen allows it. The crowd is reset with the negated table height and 1234.
    /// </summary>
    internal static void applyOptions()
    {
        changeFontSize(1);
        if (instance.stateOptions.enableQuality)
        {
            QualitySettings.SetQualityLevel(options.graphicsQuality);
        }
        guiGame.updateTranslation();
        instance.crowdController.reset( -instance.constants.tableHeight, 1234);
    }
    /// <summary>
    /// Blends linearly between neighbouring points and clamps outside the first and last x. With
    /// points red at 0 and green at 1, x=0.25 gives a colour 25% of the way to green. Two points at
    /// the same x return the left colour.
    /// </summary>
    public static Color getPowerColor(float x)
    {
        ColorPoint[] cp = instance.powerColors;
        if (x <= cp[0].x)
            return cp[0].color;
        if (x >= cp[cp.Length - 1].x)
            return cp[cp.Length - 1].color;
        for (int i = 0; i < cp.Length - 1; i++)
        {
            float x0 = cp[i].x;
            float x1 = cp[i + 1].x;
            if (x <= x1)
            {
                float dx = x1 - x0;
                if (dx == 0)
                    return cp[i].color;
                return Color.Lerp(cp[i].color, cp[i + 1].color, (x - x0) / dx);
            }
        }
        return cp[cp.Length - 1].color;
    }

	/// <summary>
	/// The GUI roots are set first. The old state then exits and is hidden, and leaving options
	/// reapplies them and sets the roots again. The demo game runs behind the menu-like screens: it
	/// is reset only when it was not already running, and ended when moving to any other screen.
	/// Crowd is hidden on the win screen, and the stadium shows for the game and demo screens.
	/// </summary>
	private void setState(Mode _state)
	{
        bool isGameState = _state == stateGame;
       	guiFront.gameObject.SetActive(!isGameState);
       	guiGame.gameObject.SetActive(isGameState);
        if (stateCurrent != null)
        {
            stateCurrent.exit();
            stateCurrent.gameObject.SetActive(false);
            if(stateCurrent == stateOptions)
            {
                applyOptions();
               	guiFront.gameObject.SetActive(!isGameState);
               	guiGame.gameObject.SetActive(isGameState);
            }
        }
        bool isDemoState = _state == stateMenu || _state == stateAbout || _state == stateOptions || _state == stateProfileSelect || _state == stateSelectGame || _state == stateProfileEdit;
        if(!isDemoState)
        {
            if (demoGame.gameObject.activeInHierarchy)
            {
                demoGame.endGame();
                demoGame.gameObject.SetActive(false);
                guiFront.demoBox.SetActive(false);
            }
        }
        else if (!demoGame.gameObject.activeInHierarchy)
        {
            demoGame.gameObject.SetActive(true);
            guiFront.demoBox.SetActive(true);
            demoGame.reset();
        }
        crowdController.gameObject.SetActive( _state != stateWin);
        stadium.gameObject.SetActive(isGameState || isDemoState);
        stateCurrent = _state;
        stateCurrent.gameObject.SetActive(true);
		if (stateCurrent != null)
		{
			stateCurrent.enter();
		}
    }
    /// <summary>
    /// Icon size in pixels is dpi times the maximum font scale times sizes.iconSize, and it is
    /// capped so minIconAcross icons fit across and minIconDown fit down. With width 1700 over 17
    /// and height 800 over 8, the cap is 100. An iconSize of 200 then gives ratio 0.5, which scales
    /// every size.
    /// </summary>
    private void updateGuiSizes()
    {
        float width = Screen.width;
        float height = Screen.height;
        float fontSizeAcross = width / minIconAcross;
        float fontSizeDown = height / minIconDown;
        float maxFontSizeAllowed = Mathf.Min(fontSizeAcross, fontSizeDown);
        float iconSize = Screen.dpi * options.getMaxFontScale() * sizes.iconSize;
        float ratio;
        if (iconSize > maxFontSizeAllowed)
        {
            ratio = maxFontSizeAllowed / iconSize;
        }
        else
        {
            ratio = 1f;
        }
        float fontScale = Screen.dpi * options.getFontScale() * ratio;
        pixelSizes.iconSize = sizes.iconSize * fontScale;
        pixelSizes.textList = sizes.textList * fontScale;
        pixelSizes.textTitle = sizes.textTitle * fontScale;
    }
	/// <summary>
	/// Keeps each Text's first font size so scaling always starts from it and never compounds.
	/// </summary>
	private class FontInfo
	{
		internal Text text;
		internal float startSize;
	}
	private static List<FontInfo> fontInfoList;
	private void makeFontData()
	{
		fontInfoList = new List<FontInfo>();
        addFonts(rootCanvas.gameObject);
	}
    private void addFonts( GameObject go)
    {
		Text[] textList = go.GetComponentsInChildren<Text>(true);
		foreach(Text t in textList)
		{
			// Text on objects tagged FixedFont keeps its size under font scaling.
			if(t.gameObject.tag == "FixedFont") // Used this catch so if I add a Text button that ignores the font scale it can do it from the editor
                // Warning,  That can cause emplbarrassing variations when running on a non-english machine.
				continue;
            FontInfo fi = new FontInfo();
            fi.text = t;
			fi.startSize = t.fontSize;
			fontInfoList.Add(fi);
		}
        foreach(Transform t in go.transform)
        {
            addFonts(t.gameObject);
        }
	}
	/// <summary>
	/// The cast truncates; a start size of 15 at scale 1.1 gives 16.
	/// </summary>
	private static void changeFontSize( float fontScale)
	{
		foreach(FontInfo fi in fontInfoList)
			fi.text.fontSize = (int)(fi.startSize*fontScale);
	} 
    /// <summary>
    /// Loads the profile into slot 0 and saves options so the choice persists across runs.
    /// </summary>
    internal void changeProfile( string _fileName)
    {
        options.currentProfileFileName = _fileName;
        playerProfile = PlayerProfile.load(_fileName);
        profiles[0] = playerProfile;
        Options.save(options);
    }
    /// <summary>
    /// Swaps the in-memory profile only, without saving options.
    /// </summary>
    internal void changeProfile( PlayerProfile _profile)
    {
        playerProfile = _profile;
        profiles[0] = playerProfile;
    }
#endregion
}
