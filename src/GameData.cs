using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using I2.Loc;

/// <summary>
/// The game's data: local settings (options, kept in the settings file), global debug and display
/// flags (this run only), the save (stats, continue point, kept in the save file with the skill
/// tree) and the skill tree. Both files are loaded when the singleton wakes up; the settings are
/// applied on Start.
/// </summary>
public class GameData : MonoSingleton<GameData>
{
    #region CLASSES

    /// <summary>
    /// One level's results: the current run (score, detections, kills, seals) and the bests.
    /// </summary>
    [Serializable]
    public class LevelStats
    {
        public string levelName = string.Empty;
        public bool completed = false;

        public int levelScore = 0;
        // Score not yet confirmed by a checkpoint.
        public int tempScore = 0;
        public int rank = 0;
        public float completionTime = 0f;

        public int timesDetected = 0;
        public int suspicionsRaised = 0;
        public int bodiesFound = 0;
        public int hostilesKilled = 0;
        public int totalHostiles = 0;
        public int scrollsFound = 0;
        public int totalScrolls = 0;

        public bool seal_yurei = false;
        public bool seal_kami = false;
        public bool seal_oni = false;

        public int bestScore = 0;
        public int bestRank = 0;
        public float bestCompletionTime = 0f;

        private static readonly string[] rankNames = { "C", "B", "A", "S" };

        public LevelStats()
        {
        }

        public LevelStats(string levelName)
        {
            this.levelName = levelName;
        }

        public LevelStats(LevelStats other)
        {
            levelName = other.levelName;
            completed = other.completed;
            levelScore = other.levelScore;
            tempScore = other.tempScore;
            rank = other.rank;
            completionTime = other.completionTime;
            timesDetected = other.timesDetected;
            suspicionsRaised = other.suspicionsRaised;
            bodiesFound = other.bodiesFound;
            hostilesKilled = other.hostilesKilled;
            totalHostiles = other.totalHostiles;
            scrollsFound = other.scrollsFound;
            totalScrolls = other.totalScrolls;
            seal_yurei = other.seal_yurei;
            seal_kami = other.seal_kami;
            seal_oni = other.seal_oni;
            bestScore = other.bestScore;
            bestRank = other.bestRank;
            bestCompletionTime = other.bestCompletionTime;
        }

        /// <summary>
        /// Clears the current run; the level name and the bests stay.
        /// </summary>
        public void SoftReset()
        {
            completed = false;
            levelScore = 0;
            tempScore = 0;
            rank = 0;
            completionTime = 0f;
            timesDetected = 0;
            suspicionsRaised = 0;
            bodiesFound = 0;
            hostilesKilled = 0;
            totalHostiles = 0;
            scrollsFound = 0;
            totalScrolls = 0;
            seal_yurei = false;
            seal_kami = false;
            seal_oni = false;
        }

        /// <summary>
        /// Ranks 0 to 3 as C, B, A and S.
        /// </summary>
        public string RankToString(int rank)
        {
            return rankNames[Mathf.Clamp(rank, 0, rankNames.Length - 1)];
        }
    }

    /// <summary>
    /// The options, saved to the settings file. Volumes are mixer decibels (0 leaves the mixer
    /// level as it is).
    /// </summary>
    [Serializable]
    public class LocalSettings
    {
        // GAME
        public bool game_blood;
        public bool game_hud_enemy;
        public bool game_display_score;
        public bool game_danger_direction;
        public bool game_reflex;
        public bool game_slowmo_kills;
        public string game_language = string.Empty;

        // CONTROLS
        public bool controls_invertCamX;
        public bool controls_invertCamY;
        public float controls_sensitivityMouseX;
        public float controls_sensitivityMouseY;
        public float controls_sensitivityJoyX;
        public float controls_sensitivityJoyY;
        public bool controls_vibration;
        public bool controls_toggleCrouch;

        // DISPLAY
        public int display_resolution_x;
        public int display_resolution_y;
        public int display_refresh;
        public bool display_fullScreen;
        public int display_vSync;
        // Frame rate selector: 0 unlocked, 1 thirty, 2 sixty.
        public int display_target;
        public bool display_antialiasing;
        public bool display_bloom;
        public bool display_shafts;
        public bool display_dof;
        public bool display_ambientocclusion;
        public bool display_ssr;
        public bool display_motion;
        public float display_gamma;
        public float display_detail_distance;
        public float display_fov_ingame;
        public float display_fov_cinematic;
        public float display_lod;
        public int display_texture_resolution;
        public int display_shadow_distance;

        // AUDIO
        public float audio_masterVolume;
        public float audio_musicVolume;
        public float audio_sfxVolume;
        public bool audio_enableAlertMusic;
        public bool audio_enableVO;
        public bool audio_enableCinematicMusic;

        public LocalSettings()
        {
            ResetGame();
            ResetControls();
            ResetDisplay();
            ResetAudio();
        }

        #region DEFAULTS

        public void ResetGame()
        {
            game_blood = true;
            game_hud_enemy = true;
            game_display_score = true;
            game_danger_direction = true;
            game_reflex = true;
            game_slowmo_kills = true;
        }

        public void ResetControls()
        {
            controls_invertCamX = false;
            controls_invertCamY = false;
            controls_sensitivityMouseX = 1.0f;
            controls_sensitivityMouseY = 1.0f;
            controls_sensitivityJoyX = 1.0f;
            controls_sensitivityJoyY = 1.0f;
            controls_vibration = true;
            controls_toggleCrouch = false;
        }

        public void ResetDisplay()
        {
            display_resolution_x = Screen.width;
            display_resolution_y = Screen.height;
            display_refresh = 60;
            display_fullScreen = true;
            display_vSync = 1;
            display_target = 0;
            display_antialiasing = true;
            display_bloom = true;
            display_shafts = true;
            display_dof = true;
            display_ambientocclusion = true;
            display_ssr = true;
            display_motion = true;
            display_gamma = 1.0f;
            display_detail_distance = 100.0f;
            display_fov_ingame = 60.0f;
            display_fov_cinematic = 45.0f;
            display_lod = 1.0f;
            display_texture_resolution = 0;
            display_shadow_distance = 150;
        }

        public void ResetAudio()
        {
            audio_masterVolume = 0f;
            audio_musicVolume = 0f;
            audio_sfxVolume = 0f;
            audio_enableAlertMusic = true;
            audio_enableVO = true;
            audio_enableCinematicMusic = true;
        }

        #endregion

        #region APPLY

        public void ApplyLocalSettings()
        {
            ApplyLocalGameSettings();
            ApplyLocalVideoSettings();
            ApplyLocalAudioSettings();
        }

        /// <summary>
        /// The language; the other game and control options are read where they are used.
        /// </summary>
        public void ApplyLocalGameSettings()
        {
            if (!string.IsNullOrEmpty(game_language))
            {
                LocalizationManager.CurrentLanguage = game_language;
            }
        }

        /// <summary>
        /// Screen, frame rate and shadows here; the camera effects, gamma, detail and field of view
        /// through the scene's CameraSettings.
        /// </summary>
        public void ApplyLocalVideoSettings()
        {
            Screen.SetResolution(display_resolution_x, display_resolution_y, display_fullScreen);
            QualitySettings.vSyncCount = display_vSync;
            QualitySettings.shadowDistance = display_shadow_distance;
            switch (display_target)
            {
                case 1: Application.targetFrameRate = 30; break;
                case 2: Application.targetFrameRate = 60; break;
                default: Application.targetFrameRate = -1; break;
            }

            CameraSettings cameraSettings = UnityEngine.Object.FindObjectOfType<CameraSettings>();
            if (cameraSettings != null)
            {
                cameraSettings.LoadSettings();
            }
        }

        /// <summary>
        /// Volumes and the music/voice switches, on the game's AudioMixerManager.
        /// </summary>
        public void ApplyLocalAudioSettings()
        {
            AudioMixerManager mixerManager = UnityEngine.Object.FindObjectOfType<AudioMixerManager>();
            if (mixerManager == null)
            {
                return;
            }
            mixerManager.SetMasterVol(audio_masterVolume);
            mixerManager.SetMusicVol(audio_musicVolume);
            mixerManager.SetSFXVol(audio_sfxVolume);
            mixerManager.EnableAlertMusic(audio_enableAlertMusic);
            mixerManager.EnableVO(audio_enableVO);
            mixerManager.EnableCinematicMusic(audio_enableCinematicMusic);
        }

        #endregion

        public void WriteSettingsToFile()
        {
            WriteJson(SettingsPath, this);
        }
    }

    /// <summary>
    /// Debug and display switches of this run; not saved.
    /// </summary>
    [Serializable]
    public class GlobalSettings
    {
        [Serializable]
        public class AragamiDebug
        {
            public bool ASSASSINATION_LINES = false;
            public bool IK_RAYS = false;
            // 0 not forced, -1 shadows, 1 light, 2 invisible.
            public int FORCE_HIDDEN_STATE = 0;
        }

        [Serializable]
        public class AIDebug
        {
            public bool PRINT_NAVIGATION = false;
            public bool PRINT_MESSAGES = false;
            public bool DRAW_PLAYER_SEEN = false;
            public bool DRAW_VISION_CONE = false;
            public bool DRAW_VISION_LINE = false;
            public bool DRAW_ARCHER_LINES = false;
            public bool SHOW_SEARCHPOINTS = false;
        }

        public bool enableUI = true;
        public bool enableAimSight = true;
        public bool enableFocusEffect = true;
        public bool enableVignettingEffects = true;
        public bool enableRagdolls = true;
        public bool enableFreeCamera = false;
        public bool showVersionIngame = false;
        // 0 not forced; other values fix the robe's hidden look.
        public int forceAragamiHiddenVisuals = 0;

        public AragamiDebug ARAGAMI_DEBUG = new AragamiDebug();
        public AIDebug AI_DEBUG = new AIDebug();
    }

    [Serializable]
    public class GlobalStats
    {
        public int total_kills = 0;
    }

    [Serializable]
    public class GameStats
    {
        /// <summary>
        /// The level state to continue from; null when there is none.
        /// </summary>
        public LevelState.SaveLevelData continueLevel = null;

        public GlobalStats globalStats = new GlobalStats();

        /// <summary>
        /// The stored results, one per level.
        /// </summary>
        public List<LevelStats> levelStats = new List<LevelStats>();

        public LevelStats GetLevelStats(string levelName)
        {
            return levelStats.Find(x => x.levelName == levelName);
        }

        /// <summary>
        /// Stores stats in place of the level's previous ones.
        /// </summary>
        public void SetLevelStats(LevelStats stats)
        {
            int index = levelStats.FindIndex(x => x.levelName == stats.levelName);
            if (index >= 0)
            {
                levelStats[index] = stats;
            }
            else
            {
                levelStats.Add(stats);
            }
        }

        /// <summary>
        /// The achievements a finished level gives: its chapter, the seals and scrolls it earned,
        /// and the "all" ones once every game scene has them in the stored stats.
        /// </summary>
        public void AchievementsLevelState(MySceneData sceneData, LevelStats stats)
        {
            GameManager gm = MonoSingleton<GameManager>.instance;
            SceneDatabase database = gm.sceneManager.sceneDatabase;

            int chapter = database.GetGameScenePosition(sceneData);
            if (chapter >= 0 && chapter <= (int)GameManager.ACHIEVEMENTS.CHAPTER_13 - (int)GameManager.ACHIEVEMENTS.CHAPTER_1)
            {
                gm.TriggerAchievement((GameManager.ACHIEVEMENTS)((int)GameManager.ACHIEVEMENTS.CHAPTER_1 + chapter));
            }

            if (stats.seal_yurei)
            {
                gm.TriggerAchievement(GameManager.ACHIEVEMENTS.YUREI);
            }
            if (stats.seal_kami)
            {
                gm.TriggerAchievement(GameManager.ACHIEVEMENTS.KAMI);
            }
            if (stats.seal_oni)
            {
                gm.TriggerAchievement(GameManager.ACHIEVEMENTS.ONI);
            }
            if (stats.totalScrolls > 0 && stats.scrollsFound == stats.totalScrolls)
            {
                gm.TriggerAchievement(GameManager.ACHIEVEMENTS.SCROLL);
            }

            bool allYurei = database.gameScenes.Count > 0;
            bool allKami = allYurei;
            bool allOni = allYurei;
            bool allScrolls = allYurei;
            foreach (int id in database.gameScenes)
            {
                LevelStats stored = GetLevelStats(database.FindItem(id).sceneName);
                allYurei &= stored != null && stored.seal_yurei;
                allKami &= stored != null && stored.seal_kami;
                allOni &= stored != null && stored.seal_oni;
                allScrolls &= stored != null && stored.scrollsFound == stored.totalScrolls;
            }
            if (allYurei)
            {
                gm.TriggerAchievement(GameManager.ACHIEVEMENTS.YUREI_ALL);
            }
            if (allKami)
            {
                gm.TriggerAchievement(GameManager.ACHIEVEMENTS.KAMI_ALL);
            }
            if (allOni)
            {
                gm.TriggerAchievement(GameManager.ACHIEVEMENTS.ONI_ALL);
            }
            if (allScrolls)
            {
                gm.TriggerAchievement(GameManager.ACHIEVEMENTS.SCROLL_ALL);
            }
        }
    }

    [Serializable]
    public class SaveData
    {
        public bool bellsObtained = false;
        public GameStats gameStats = new GameStats();
    }

    /// <summary>
    /// What the save file holds.
    /// </summary>
    [Serializable]
    private class SaveFile
    {
        public SaveData save;
        public SkillTree skillTree;
    }

    #endregion

    #region PUBLIC_VARIABLES

    /// <summary>
    /// The skill definitions; a default database is made when none is set.
    /// </summary>
    public SkillDatabase skillDatabase;

    public LocalSettings local = new LocalSettings();
    public GlobalSettings global = new GlobalSettings();
    public SaveData save = new SaveData();
    public SkillTree gameSkillTree = new SkillTree();

    public const string SETTINGS_FILE = "settings.json";
    public const string SAVE_FILE = "savegame.json";

    public static string SettingsPath
    {
        get { return Path.Combine(Application.persistentDataPath, SETTINGS_FILE); }
    }

    public static string SavePath
    {
        get { return Path.Combine(Application.persistentDataPath, SAVE_FILE); }
    }

    #endregion

    #region AWAKE_START_FUNCTIONS

    protected override void Awake()
    {
        base.Awake();
        // Only the instance loads the files.
        if (instance != this)
        {
            return;
        }
        if (skillDatabase == null)
        {
            skillDatabase = ScriptableObject.CreateInstance<SkillDatabase>();
        }
        LoadLocalSettings();
        LoadSavedData();
    }

    void Start()
    {
        if (instance != this)
        {
            return;
        }
        local.ApplyLocalSettings();
    }

    #endregion

    #region SETTINGS

    /// <summary>
    /// Reads the settings file; without one the defaults are used.
    /// </summary>
    public void LoadLocalSettings()
    {
        LocalSettings loaded = ReadJson<LocalSettings>(SettingsPath);
        local = loaded != null ? loaded : new LocalSettings();
    }

    /// <summary>
    /// Writes the settings file; saveDisplay first takes the current screen mode into the settings.
    /// </summary>
    public void SaveLocalSettings(bool saveDisplay = false)
    {
        if (saveDisplay)
        {
            local.display_resolution_x = Screen.width;
            local.display_resolution_y = Screen.height;
            local.display_fullScreen = Screen.fullScreen;
        }
        local.WriteSettingsToFile();
    }

    /// <summary>
    /// Removes the settings file and goes back to the defaults.
    /// </summary>
    public void DeleteLocalSettings()
    {
        if (File.Exists(SettingsPath))
        {
            File.Delete(SettingsPath);
        }
        local = new LocalSettings();
    }

    #endregion

    #region SAVE

    /// <summary>
    /// Reads the save file (stats, continue point, skill tree); without one the game starts new.
    /// </summary>
    public void LoadSavedData()
    {
        SaveFile file = ReadJson<SaveFile>(SavePath);
        save = file != null && file.save != null ? file.save : new SaveData();
        gameSkillTree = file != null && file.skillTree != null ? file.skillTree : new SkillTree();
        gameSkillTree.Init(skillDatabase);
    }

    public void SaveGameData()
    {
        SaveFile file = new SaveFile();
        file.save = save;
        file.skillTree = gameSkillTree;
        WriteJson(SavePath, file);
    }

    /// <summary>
    /// Removes the save file and starts a new game's data.
    /// </summary>
    public void DeleteSaveData()
    {
        if (File.Exists(SavePath))
        {
            File.Delete(SavePath);
        }
        save = new SaveData();
        gameSkillTree.ResetData();
    }

    #endregion

    #region FILES

    private static void WriteJson(string path, object value)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, JsonUtility.ToJson(value, true));
    }

    /// <summary>
    /// The file's object, or null when there is no file or it can't be read.
    /// </summary>
    private static T ReadJson<T>(string path) where T : class
    {
        if (!File.Exists(path))
        {
            return null;
        }
        try
        {
            return JsonUtility.FromJson<T>(File.ReadAllText(path));
        }
        catch (Exception e)
        {
            Debug.LogError("Could not read " + path + ": " + e.Message);
            return null;
        }
    }

    #endregion
}
