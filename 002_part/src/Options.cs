/*
 * Keeps user settings as XML in the persistent data path and player profiles as XML in the profile
 * folder. load falls back to defaults on any read error. Then fix clamps every index field into
 * its table, so the getters can index the static value tables directly. Most int fields are
 * indices into those tables, not values. Profile loading returns null on failure and repairs the
 * per-rule-set tournament records.
 */
using UnityEngine;

[System.Reflection.Obfuscation(Exclude = true)]
public class Options {
  /// <summary>
  /// Debug levels; debugCount bounds the clamp in fix.
  /// </summary>
  public const int debugNone = 0;
  public const int debugOne = 1;
  public const int debugTwo = 2;
  public const int debugCount = 3;

  /// <summary>
  /// Indexed by fontScale; the default index 3 selects 1.0.
  /// </summary>
  internal static float[] fontScaleValues = {
    0.5f, 0.6f, 0.75f, 1.0f, 1.25f, 1.5f
  };

  /// <summary>
  /// Indexed by crowdDensity; the default index 2 selects 20.
  /// </summary>
  internal static int[] crowdDensityValues = {
    0, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100
  };

  /// <summary>
  /// Indexed by timeScale; index 3 is 1.0, the value forced in release builds.
  /// </summary>
  internal static float[] timeScaleValues = {
    0.125f, 0.25f, 0.5f, 1.0f, 2.0f, 4.0f, 8.0f
  };

  /// <summary>
  /// Seconds, indexed by timeout; the default index 3 gives 60, and index 0 disables the timeout.
  /// </summary>
  internal static float[] timeoutValues = {
    0.0f, 10.0f, 30.0f, 60.0f, 120.0f, 240.0f
  };

  static string fileName = "snooky.options";

  //
  // DATA OF THE RECORD
  //
  public string language = "English";
  public string currentProfileFileName = string.Empty;
  public string lastTableName = "table";
  public int lastSelectedOpponent = 1;
  public int graphicsQuality;
  public int crowdDensity = 2;
  public int timeScale = 3;
  public int fontScale = 3;
  public int helpFontSize;
  public int timeout = 3; // amount of time we wait before going into demo mode
  public int lastGameRules; // the last used frame rules
  public int debugLevel;
  public int simType;
  public int moveBalls;
  public int showParticles;
  public int showBillboards;

  public int version;

  public Options() {}

  /// <summary>
  /// Overwrites the whole file; exceptions from the writer are not caught, so the result is true
  /// whenever the method returns.
  /// </summary>
  public static bool save(Options _setup) {

    System.Xml.Serialization.XmlSerializer writer =
        new System.Xml.Serialization.XmlSerializer(typeof(Options));

    System.IO.TextWriter file = new System.IO.StreamWriter(Application.persistentDataPath + "/" + fileName);
    writer.Serialize(file, _setup);
    file.Close();
    return true;
  }

  /// <summary>
  /// Clamps indices loaded from a file or defaults, so that an out-of-range value never reaches the
  /// array lookups; the opponent is 1-based, up to the number of CPU players.
  /// </summary>
  public void fix() {
    graphicsQuality = Mathf.Clamp(graphicsQuality, 0, QualitySettings.names.Length - 1);
    crowdDensity = Mathf.Clamp(crowdDensity, 0, crowdDensityValues.Length - 1);
    timeScale = Mathf.Clamp(timeScale, 0, timeScaleValues.Length - 1);
    debugLevel = Mathf.Clamp(debugLevel, 0, debugCount - 1);
    fontScale = Mathf.Clamp(fontScale, 0, fontScaleValues.Length - 1);
    timeout = Mathf.Clamp(timeout, 0, timeoutValues.Length - 1);
    showParticles = Mathf.Clamp(showParticles, 0, 1);
    showBillboards = Mathf.Clamp(showBillboards, 0, 1);
    lastSelectedOpponent = Mathf.Clamp(lastSelectedOpponent, 1, Main.instance.cpuPlayers.Length);
    lastGameRules = Mathf.Clamp(lastGameRules, 0, BallGame.BRules.count - 1);
    // Release builds ignore stored debug, simulation and time-scale choices.
    if (Main.releaseVersion) {
      timeScale = 3;
      debugLevel = debugNone;
      simType = 0;
      moveBalls = 0;
    }
  }

  /// <summary>
  /// A missing or malformed file yields defaults, and fix runs on both paths.
  /// </summary>
  public static Options load() {
    Options options = new Options();
    System.Xml.Serialization.XmlSerializer reader = 
        new System.Xml.Serialization.XmlSerializer(typeof(Options));
    try {
      using System.IO.TextReader file = new System.IO.StreamReader(Application.persistentDataPath + "/" + fileName);
      options = (Options)reader.Deserialize(file);
      file.Close();
    } catch (System.Exception) {
      options = new Options();
    }
    options.fix();
    return options;
  }

  internal string getProfileFileName() {
    return Main.profileFolder + "/" +  currentProfileFileName;
  }

  internal float getTimeScale() {
    return timeScaleValues[timeScale];
  }

  internal float getFontScale() {
    return fontScaleValues[fontScale];
  }

  internal float getMaxFontScale() {
    return fontScaleValues[fontScaleValues.Length - 1];
  }

  public int getDebugLevel() {
    return debugLevel;
  }

  /// <summary>
  /// 0 selects basic; every other value selects spin.
  /// </summary>
  internal BallGame.BSim.Type getSimType() {
    switch (simType) {
    case 0: return BallGame.BSim.Type.basic;    
    default: return BallGame.BSim.Type.spin;
    }
  }

  /// <summary>
  /// Index 0 of timeoutValues is 0 seconds, so "off" is tested by index.
  /// </summary>
  public bool enableTimeout() {
    return timeout != 0;
  }

  public float getTimeout() {
    return timeoutValues[timeout];
  }
}

[System.Reflection.Obfuscation(Exclude = true)]
[System.Serializable]
public class PlayerCpu {
  public int skillLevel;
  public string name = "Fred Flintstone";
  public string shortName = "Fred";
  /// <summary>
  /// XmlSerializer needs a public parameterless constructor.
  /// </summary>
  public PlayerCpu() {}
}

[System.Reflection.Obfuscation(Exclude = true)]
public class PlayerProfile {
  //
  // DATA OF THE RECORD
  //
  public int version;
  public string name = "Joe Bloggs";
  public string shortName = "Joe";
  public int gamesPlayed;
  public int gamesWon;
  public Tournament tournament;
  public bool tournamentInProgress;
  /// <summary>
  /// One entry per rule set, matching tourRecord.
  /// </summary>
  public int[] levels = new int[BallGame.BRules.count];

  /// <summary>
  /// Internal fields are not written by XmlSerializer, which handles only public members.
  /// </summary>
  internal int skillLevel;
  internal bool ai;

  public TournamentRecord[] tourRecord = new TournamentRecord[BallGame.BRules.count];

  /// <summary>
  /// Not stored in the file; load sets it from its argument, and save needs it set.
  /// </summary>
  [System.Xml.Serialization.XmlIgnore]
  public string fileName;

  /// <summary>
  /// One empty record per rule set, so every index is non-null before any file data is applied.
  /// </summary>
  public PlayerProfile() {
    for (int i = 0; i < BallGame.BRules.count; i++) {
      tourRecord[i] = new TournamentRecord();
    }
  }

  public void save() {
    // xml
    System.Xml.Serialization.XmlSerializer writer =
        new System.Xml.Serialization.XmlSerializer(typeof(PlayerProfile));

    string path = Main.profileFolder + "/" + fileName;
    System.IO.TextWriter file = new System.IO.StreamWriter(path);
    writer.Serialize(file, this);
    file.Close();
  }

  /// <summary>
  /// Returns null when the file is missing or unreadable, so callers must check.
  /// </summary>
  public static PlayerProfile load(string _fileName) {
    string path = Main.profileFolder + "/" + _fileName;
    PlayerProfile profile = null;
    System.Xml.Serialization.XmlSerializer reader = 
        new System.Xml.Serialization.XmlSerializer(typeof(PlayerProfile));
    try {
      using System.IO.TextReader file = new System.IO.StreamReader(path);
      profile = (PlayerProfile)reader.Deserialize(file);
      file.Close();
      profile.fileName = _fileName;
    } catch (System.Exception) {
      profile = null;
      Debug.Log("Warning: profile (" + _fileName + ") not found");
    }
    if (profile != null) {
      profile.fix();
    }
    return profile;
  }

  /// <summary>
  /// Restores one non-null tournament record per rule set after a file with fewer or null entries
  /// is loaded.
  /// </summary>
  private void fix() {
    // A length mismatch replaces the whole array. With 4 rule sets and 3 stored records, all 3 are
    // dropped and 4 empty ones are made.
    if (tourRecord.Length != BallGame.BRules.count) {
      tourRecord = new TournamentRecord[BallGame.BRules.count];
    }
    for (int i = 0; i < BallGame.BRules.count; i++) {
      if (tourRecord[i] == null) {
        tourRecord[i] = new TournamentRecord();
      }
    }
  }

  public class TournamentRecord {

    public int number;

    public int won;

    public int final;

    public int semi;

    public int quarter;

    public TournamentRecord() {}
  }
}
