/*
 * Tracks the runtime state of one level as a singleton: enemies split into alive, temporarily dead
 * and committed-dead lists, playground alert states with timers, checkpoints, resettable objects,
 * lights, scrolls and score statistics. Init clears the previous level's objects, selects scene
 * data and starts a light-culling coroutine; Update then advances level time and alert timers
 * while gameplay is not paused. Reaching a checkpoint snapshots the stats and, after a short
 * delay, builds a SaveLevelData from this state and the prior save and writes it; except at the
 * first checkpoint, SaveLevelState then commits temporary deaths, score and technique uses.
 * Restarting revives uncommitted deaths, resets resettables, respawns players and restores the
 * snapshot, while ApplyData replays a saved SaveLevelData when a level is continued.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Singleton for the current level; Awake and Start act only on the instance the base class keeps,
/// so a duplicate component does no setup.
/// </summary>
public class LevelState : MonoSingleton<LevelState>
{
    /// <summary>
    /// Serializable snapshot of continue-level progress, built by its constructor from a live
    /// LevelState and read back by LevelState.ApplyData.
    /// </summary>
    [Serializable]
    public class SaveLevelData
    {
        /// <summary>
        /// Plain-field copy of a Vector3 so enemy positions can be stored in the save and rebuilt
        /// with GetUnityVector3.
        /// </summary>
        [Serializable]
        public class SerializableVector3
        {
            public float x;

            public float y;

            public float z;

            public SerializableVector3(float _x, float _y, float _z)
            {
                x = _x;
                y = _y;
                z = _z;
            }

            public SerializableVector3(Vector3 v3)
            {
                x = v3.x;
                y = v3.y;
                z = v3.z;
            }

            public Vector3 GetUnityVector3()
            {
                return new Vector3(x, y, z);
            }
        }

        /// <summary>
        /// m_deadEnemies, m_enemiesPositions and m_enemiesVanished are parallel arrays: index i in
        /// each describes the same enemy, and ApplyData reads them by the same index.
        /// </summary>
        public string[] m_deadEnemies;

        public SerializableVector3[] m_enemiesPositions;

        public bool[] m_enemiesVanished;

        /// <summary>
        /// Index of lastReached within LevelState.checkpoints; stays 0 when no checkpoint has been
        /// reached or lastReached is not in the list.
        /// </summary>
        public int lastCheckpoint;

        /// <summary>
        /// Indices of every checkpoint whose hasTriggered flag was set when the save was built.
        /// </summary>
        public int[] m_checkpoints;

        public float currentTime;

        public int[] m_shadowTechniqueUses;

        public string currentObjective = string.Empty;

        public string levelName;

        public bool completed;

        public GameData.LevelStats currentStats;

        public string[] triggeredCinematics;

        public string[] triggeredLightOrbs;

        /// <summary>
        /// Resettable IDs gathered this session and merged with the previous save; ApplyData uses
        /// them as indices into the safe-trigger and enemy-light manager arrays.
        /// </summary>
        public int[] triggeredSafeTriggers;

        public int[] triggeredEnemyLights;

        public string currentMusic;

        public string currentSwitchInMusic;

        public int currentEventMusicNumber;

        public string currentAmbienceEvent;

        /// <summary>
        /// Leaves every field at its default, apart from currentObjective which its initializer
        /// sets to an empty string.
        /// </summary>
        public SaveLevelData()
        {
        }

        /// <summary>
        /// Gathers the save from the given state, from GameManager, MusicManager, AudioManager and
        /// ObjectiveManager singletons, and from the previous save, whose trigger IDs are carried
        /// forward.
        /// </summary>
        public SaveLevelData(LevelState state, SaveLevelData lastSaveLevelData = null)
        {
            levelName = state.currentSceneData.sceneName;
            completed = false;
            // Level time is read through GameManager's levelState reference rather than through
            // the state argument.
            currentTime = MonoSingleton<GameManager>.instance.levelState.levelTime;
            // Committed deaths fill the first slots and temporary deaths follow. Example: 2
            // committed and 1 temporary give arrays of length 3 with the temporary enemy at index
            // 2.
            m_deadEnemies = new string[state.deadEnemies.Count + state.deadEnemiesTemp.Count];
            m_enemiesPositions = new SerializableVector3[state.deadEnemies.Count + state.deadEnemiesTemp.Count];
            m_enemiesVanished = new bool[state.deadEnemies.Count + state.deadEnemiesTemp.Count];
            for (int i = 0; i < state.deadEnemies.Count; i++)
            {
                m_deadEnemies[i] = state.deadEnemies[i].enemy_id;
                m_enemiesPositions[i] = new SerializableVector3(state.deadEnemies[i].transform.position);
                m_enemiesVanished[i] = state.deadEnemies[i].enemyController.vanished;
            }
            for (int i = 0; i < state.deadEnemiesTemp.Count; i++)
            {
                m_deadEnemies[state.deadEnemies.Count + i] = state.deadEnemiesTemp[i].enemy_id;
                m_enemiesPositions[state.deadEnemies.Count + i] = new SerializableVector3(state.deadEnemiesTemp[i].transform.position);
                m_enemiesVanished[state.deadEnemies.Count + i] = state.deadEnemiesTemp[i].enemyController.vanished;
            }
            // The loop keeps the last matching index; without a match lastCheckpoint keeps its
            // default 0.
            for (int i = 0; i < state.checkpoints.Count; i++)
            {
                if (state.lastReached == state.checkpoints[i])
                {
                    lastCheckpoint = i;
                }
            }
            List<int> triggeredCheckpoints = new List<int>();
            for (int i = 0; i < state.checkpoints.Count; i++)
            {
                Checkpoint checkpoint = state.checkpoints[i];
                if (checkpoint.hasTriggered)
                {
                    triggeredCheckpoints.Add(i);
                }
            }
            m_checkpoints = triggeredCheckpoints.ToArray();
            List<int> safeTriggerIds = new List<int>();
            List<int> enemyLightIds = new List<int>();
            // Only SafeTrigger and EnemyLight entries are recorded, each ID once; other resettable
            // types are ignored.
            foreach (IReseteable resetteable in state.resetteableList)
            {
                if (resetteable is SafeTrigger && !safeTriggerIds.Contains(resetteable.GetReseteableID()))
                {
                    safeTriggerIds.Add(resetteable.GetReseteableID());
                }
                if (resetteable is EnemyLight && !enemyLightIds.Contains(resetteable.GetReseteableID()))
                {
                    enemyLightIds.Add(resetteable.GetReseteableID());
                }
            }
            // SaveLevelState clears resetteableList after each save, so the live list only holds
            // objects registered since then; merging the previous save's IDs keeps earlier
            // triggers in the new save.
            if (lastSaveLevelData != null)
            {
                // With a null array the error is logged and the merge is skipped, so IDs from that
                // earlier save are not carried into this one.
                if (lastSaveLevelData.triggeredSafeTriggers == null)
                {
                    Debug.LogError("Triggered Safe Triggers is null!");
                }
                else
                {
                    int[] previousSafeTriggerIds = lastSaveLevelData.triggeredSafeTriggers;
                    foreach (int safeTriggerId in previousSafeTriggerIds)
                    {
                        if (!safeTriggerIds.Contains(safeTriggerId))
                        {
                            safeTriggerIds.Add(safeTriggerId);
                        }
                    }
                }
                if (lastSaveLevelData.triggeredEnemyLights == null)
                {
                    Debug.LogError("Triggered Enemy Lights is null!");
                }
                else
                {
                    int[] previousEnemyLightIds = lastSaveLevelData.triggeredEnemyLights;
                    foreach (int enemyLightId in previousEnemyLightIds)
                    {
                        if (!enemyLightIds.Contains(enemyLightId))
                        {
                            enemyLightIds.Add(enemyLightId);
                        }
                    }
                }
            }
            triggeredSafeTriggers = safeTriggerIds.ToArray();
            triggeredEnemyLights = enemyLightIds.ToArray();
            currentMusic = MonoSingleton<MusicManager>.instance.m_currentPlayingEventName;
            currentSwitchInMusic = MonoSingleton<MusicManager>.instance.m_currentSwitchInMusic;
            currentEventMusicNumber = MonoSingleton<MusicManager>.instance.m_eventNumber;
            currentAmbienceEvent = MonoSingleton<AudioManager>.instance.m_currentAmbienceEventName;
            m_shadowTechniqueUses = MonoSingleton<GameManager>.instance.levelState.shadowTechniqueUses;
            triggeredCinematics = MonoSingleton<GameManager>.instance.GetTriggeredCinematicsNames();
            // A new LevelStats is built from the live stats, so the save holds its own object
            // rather than the one play keeps changing.
            currentStats = new GameData.LevelStats(state.currentLevelStats);
            currentObjective = MonoSingleton<ObjectiveManager>.instance.currentObjective;
        }
    }

    /// <summary>
    /// Groups enemies sharing a playgroundId under one alert state. ALERT lasts 30 seconds of
    /// unpaused play and then drops to CAUTION; CAUTION and NORMAL have no timeout here.
    /// </summary>
    [Serializable]
    public class PlaygroundInfo
    {
        [Serializable]
        public enum ALERT_STATE
        {
            NORMAL,
            CAUTION,
            ALERT
        }

        public ALERT_STATE alertState;

        public HashSet<EnemyDataScript> enemies;

        public float timer;

        public int id = -1;

        public PlaygroundInfo(int _id)
        {
            id = _id;
            enemies = new HashSet<EnemyDataScript>();
            alertState = ALERT_STATE.NORMAL;
            timer = 0f;
        }

        /// <summary>
        /// NORMAL and CAUTION zero the timer; ALERT sets it to 30 seconds and marks every corpse as
        /// seen through DisableAllCorpseAspects. Re-entering ALERT restarts the full 30 seconds.
        /// </summary>
        public void SetAlertState(ALERT_STATE state)
        {
            alertState = state;
            switch (alertState)
            {
                case ALERT_STATE.NORMAL:
                    timer = 0f;
                    break;
                case ALERT_STATE.CAUTION:
                    timer = 0f;
                    break;
                case ALERT_STATE.ALERT:
                    timer = 30f;
                    MonoSingleton<LevelState>.instance.DisableAllCorpseAspects();
                    break;
            }
        }

        /// <summary>
        /// Destroys each EnemyDataScript component (not its GameObject) and drops the set; enemies
        /// is null afterwards, so the instance cannot take enemies again.
        /// </summary>
        public void DestroyThis()
        {
            foreach (EnemyDataScript enemy in enemies)
            {
                UnityEngine.Object.DestroyImmediate(enemy);
            }
            enemies.Clear();
            enemies = null;
        }

        /// <summary>
        /// Called each unpaused frame from LevelState.Update. Example: entering ALERT sets 30, and
        /// once the summed frame times reach 30 seconds the timer is at or below 0 and the state
        /// becomes CAUTION.
        /// </summary>
        public void UpdatePlayground()
        {
            if (alertState == ALERT_STATE.ALERT && timer > 0f)
            {
                timer -= Time.deltaTime;
                if (timer <= 0f)
                {
                    SetAlertState(ALERT_STATE.CAUTION);
                }
            }
        }
    }

    /// <summary>
    /// Live stats for the current run. tempScore collects points from AddScore and is only added to
    /// levelScore by SaveLevelState; a restart zeroes it.
    /// </summary>
    public GameData.LevelStats currentLevelStats;

    /// <summary>
    /// Snapshot taken at the last checkpoint with tempScore already folded in; RestartState
    /// restores it.
    /// </summary>
    public GameData.LevelStats lastCheckpointLevelStats;

    public MySceneData currentSceneData;

    /// <summary>
    /// Set in Init only after the game-scene check, so it keeps the last game scene while a
    /// non-game scene is active.
    /// </summary>
    public MySceneData lastGameSceneData;

    /// <summary>
    /// Seconds of unpaused gameplay; saved as currentTime and used as completionTime in SaveStats.
    /// </summary>
    public float levelTime;

    /// <summary>
    /// When true, Init skips ClearSingleton and keeps the registered objects.
    /// </summary>
    public bool isLevelEditor;

    /// <summary>
    /// Every enemy registered through AddEnemy; SaveStats counts its non-boss entries as
    /// totalHostiles.
    /// </summary>
    public List<EnemyDataScript> levelEnemies;

    public Dictionary<int, PlaygroundInfo> levelPlaygrounds;

    public List<EnemyDataScript> aliveEnemies;

    /// <summary>
    /// Deaths since the last commit; a checkpoint restart revives them, and UpdateDeadEnemies moves
    /// them into deadEnemies.
    /// </summary>
    public List<EnemyDataScript> deadEnemiesTemp;

    /// <summary>
    /// Committed deaths that survive a normal restart; only RestoreAllEnemies revives them.
    /// </summary>
    public List<EnemyDataScript> deadEnemies;

    /// <summary>
    /// Objects reset on RestartState. SaveLevelState and ApplyData clear it, so only objects
    /// registered after the last save or load get reset.
    /// </summary>
    public HashSet<IReseteable> resetteableList;

    public GameObject temporaryFolder;

    public GameObject enemiesFolder;

    public HashSet<Light> levelLights;

    public List<SkillScroll> levelScrolls;

    /// <summary>
    /// Uses left for each of six power-wheel slots, starting at 2 each; SaveLevelState copies them
    /// from the player and RestoreCheckpointData writes them back.
    /// </summary>
    public int[] shadowTechniqueUses;

    public List<Checkpoint> checkpoints;

    /// <summary>
    /// Fallback spawn used only when the level has no checkpoints; Init sets it to the origin with
    /// no rotation.
    /// </summary>
    public Vector3 playerOriginalPosition;

    public Quaternion playerOriginalRotation;

    [SerializeField]
    public Checkpoint lastReached;

    public Transform endLevelTransform;

    /// <summary>
    /// Assigned in Start on the kept instance, so members that use it depend on Start having run.
    /// </summary>
    private GameManager gm;

    /// <summary>
    /// Skips empty player slots; every non-null player is expected to have a PlayerController with
    /// a currentPlayground.
    /// </summary>
    public bool IsAnyPlayerInPlayground(int playgroundID)
    {
        for (int i = 0; i < gm.players.Length; i++)
        {
            if (!(gm.players[i] == null) && gm.players[i].GetComponent<PlayerController>().currentPlayground.id == playgroundID)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Collections are created only when null, so any assigned in the inspector are kept; technique
    /// uses are always reset to 2 per slot.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        if (instance != this)
        {
            return;
        }
        if (GARRINO.IsDebug())
        {
            Debug.Log("LevelState - Awake - Start - " + Time.realtimeSinceStartup);
        }
        if (resetteableList == null)
        {
            resetteableList = new HashSet<IReseteable>();
        }
        if (levelLights == null)
        {
            levelLights = new HashSet<Light>();
        }
        if (levelScrolls == null)
        {
            levelScrolls = new List<SkillScroll>();
        }
        if (checkpoints == null)
        {
            checkpoints = new List<Checkpoint>();
        }
        if (levelPlaygrounds == null)
        {
            levelPlaygrounds = new Dictionary<int, PlaygroundInfo>();
        }
        if (levelEnemies == null)
        {
            levelEnemies = new List<EnemyDataScript>();
        }
        if (aliveEnemies == null)
        {
            aliveEnemies = new List<EnemyDataScript>();
        }
        if (deadEnemiesTemp == null)
        {
            deadEnemiesTemp = new List<EnemyDataScript>();
        }
        if (deadEnemies == null)
        {
            deadEnemies = new List<EnemyDataScript>();
        }
        shadowTechniqueUses = new int[6] { 2, 2, 2, 2, 2, 2 };
        if (GARRINO.IsDebug())
        {
            Debug.Log("LevelState - Awake - End - " + Time.realtimeSinceStartup);
        }
    }

    private void Start()
    {
        if (instance == this)
        {
            gm = MonoSingleton<GameManager>.instance;
        }
    }

    /// <summary>
    /// Destroys the components and resettables registered by the previous level and empties every
    /// collection. It also nulls currentLevelStats and currentSceneData, which Init sets again.
    /// </summary>
    private void ClearSingleton()
    {
        shadowTechniqueUses = new int[6] { 2, 2, 2, 2, 2, 2 };
        foreach (IReseteable resetteable in resetteableList)
        {
            resetteable.DestroyThis();
        }
        resetteableList.Clear();
        foreach (Light levelLight in levelLights)
        {
            UnityEngine.Object.DestroyImmediate(levelLight);
        }
        levelLights.Clear();
        foreach (SkillScroll levelScroll in levelScrolls)
        {
            UnityEngine.Object.DestroyImmediate(levelScroll);
        }
        levelScrolls.Clear();
        foreach (Checkpoint checkpoint in checkpoints)
        {
            UnityEngine.Object.DestroyImmediate(checkpoint);
        }
        checkpoints.Clear();
        foreach (EnemyDataScript levelEnemy in levelEnemies)
        {
            UnityEngine.Object.DestroyImmediate(levelEnemy);
        }
        levelEnemies.Clear();
        aliveEnemies.Clear();
        deadEnemiesTemp.Clear();
        deadEnemies.Clear();
        foreach (PlaygroundInfo playground in levelPlaygrounds.Values)
        {
            playground.DestroyThis();
        }
        levelPlaygrounds.Clear();
        currentLevelStats = null;
        currentSceneData = null;
        lastReached = null;
        endLevelTransform = null;
    }

    /// <summary>
    /// create chooses the scene data source, force continues setup for non-game scenes, and
    /// clearSingleton removes the previous level's objects unless isLevelEditor is set.
    /// </summary>
    public void Init(bool create = true, bool force = false, bool clearSingleton = true)
    {
        if (GARRINO.IsDebug())
        {
            Debug.Log("LevelState: Init()");
            Debug.Log("LevelState - Init - Start - " + Time.realtimeSinceStartup);
        }
        // Stops the running UpdateLights loop and any pending SerializeDelayed before the level
        // data changes; a new light loop is started at the end.
        StopAllCoroutines();
        if (clearSingleton && !isLevelEditor)
        {
            ClearSingleton();
        }
        ResetTemporaryFolder();
        if (create)
        {
            // Looks up the scene database by the active scene's name.
            currentSceneData = MonoSingleton<GARRINOSceneManager>.instance.sceneDatabase.FindItem(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }
        else
        {
            // Builds scene data for a user level from the title and description in
            // VRInfoContainer; it is marked as a game scene so setup continues.
            currentSceneData = new MySceneData();
            currentSceneData.sceneName = "CustomLevel";
            currentSceneData.name = MonoSingleton<VRInfoContainer>.instance.userInfo.title;
            currentSceneData.title = MonoSingleton<VRInfoContainer>.instance.userInfo.title;
            currentSceneData.description = MonoSingleton<VRInfoContainer>.instance.userInfo.description;
            currentSceneData.isGameScene = true;
        }
        // The LevelStart analytics event is sent before the game-scene check, so non-game scenes
        // report it too.
        UnityEngine.Analytics.Analytics.CustomEvent("LevelStart", new Dictionary<string, object>
        {
            { "levelName", currentSceneData.sceneName },
            { "timePlaying", Time.realtimeSinceStartup }
        });
        // Non-game scenes stop here unless forced, leaving no checkpoints and no stats for this
        // level.
        if (!currentSceneData.isGameScene && !force)
        {
            return;
        }
        // This local shadows the checkpoints field; this.checkpoints below refers to the field,
        // which then refers to the component's own list.
        Checkpoints checkpoints = UnityEngine.Object.FindObjectOfType<Checkpoints>();
        if (checkpoints == null)
        {
            Debug.LogWarning("No checkpoints found in the scene!");
        }
        else
        {
            this.checkpoints = checkpoints.checkpoints;
            // A missing or empty list is replaced with a new empty one so later Count checks work.
            if (this.checkpoints == null || this.checkpoints.Count == 0)
            {
                this.checkpoints = new List<Checkpoint>();
                Debug.LogWarning("No checkpoints found in the scene!");
            }
        }
        lastGameSceneData = currentSceneData;
        InitLevelStats();
        levelTime = 0f;
        playerOriginalPosition = Vector3.zero;
        playerOriginalRotation = Quaternion.identity;
        MonoSingleton<aiBlackboard>.instance.Reset(true);
        MonoSingleton<ObjectiveManager>.instance.ClearMemory();
        LightGenerator.FreeMemory();
        StartCoroutine(UpdateLights());
        if (GARRINO.IsDebug())
        {
            Debug.Log("LevelState - Init - End - " + Time.realtimeSinceStartup);
        }
    }

    /// <summary>
    /// Neither level time nor playground alert timers advance while a menu that stops gameplay, a
    /// cinematic, a dialog or a movie is active.
    /// </summary>
    private void Update()
    {
        if (!currentSceneData.isGameScene)
        {
            return;
        }
        if (gm.InsideMenuThatStopsGameplay() || gm.gameCinematic || gm.gameDialog || gm.gameMovie)
        {
            return;
        }
        levelTime += Time.deltaTime;
        foreach (PlaygroundInfo playground in levelPlaygrounds.Values)
        {
            playground.UpdatePlayground();
        }
    }

    /// <summary>
    /// Every 0.5 seconds enables each point light within 30 times its range of the main camera and
    /// disables the rest. Example: range 2 lights up within 60 units. Other light types and
    /// destroyed lights are left alone; the loop runs until its coroutine is stopped.
    /// </summary>
    private IEnumerator UpdateLights()
    {
        while (true)
        {
            foreach (Light levelLight in levelLights)
            {
                if (levelLight == null)
                {
                    continue;
                }
                if (levelLight.type == LightType.Point)
                {
                    if (GARRINO.CloserThanDistance(levelLight.transform.position, gm.GetMainCamera().transform.position, 30f * levelLight.range))
                    {
                        levelLight.enabled = true;
                    }
                    else
                    {
                        levelLight.enabled = false;
                    }
                }
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Creates fresh stats named after the scene, stores them on the scene data as well, then
    /// applies SoftReset.
    /// </summary>
    private void InitLevelStats()
    {
        currentLevelStats = new GameData.LevelStats(lastGameSceneData.sceneName);
        lastGameSceneData.levelStats = currentLevelStats;
        currentLevelStats.SoftReset();
    }

    /// <summary>
    /// Returns the checkpoint after lastReached. With lastReached null IndexOf gives -1, so
    /// checkpoints[0] is returned; at the last checkpoint lastReached itself is returned.
    /// </summary>
    public Checkpoint GetNextCheckpoint()
    {
        Checkpoint result = lastReached;
        if (checkpoints == null || checkpoints.Count == 0)
        {
            return lastReached;
        }
        int lastIndex = checkpoints.IndexOf(result);
        if (lastIndex + 1 < checkpoints.Count)
        {
            return checkpoints[lastIndex + 1];
        }
        return result;
    }

    /// <summary>
    /// Logs and returns null when index is not below Count.
    /// </summary>
    public Checkpoint GetCheckpoint(int index)
    {
        if (checkpoints.Count > index)
        {
            return checkpoints[index];
        }
        Debug.LogError("checkpoint index out of range : checkpoints list");
        return null;
    }

    /// <summary>
    /// Returns 0 when ch is not in the list, the same value as for the first checkpoint.
    /// </summary>
    public int GetCheckpointIndex(Checkpoint ch)
    {
        for (int i = 0; i < checkpoints.Count; i++)
        {
            if (ch == checkpoints[i])
            {
                return i;
            }
        }
        Debug.LogError("Chekpoint not found in checkpoints list");
        return 0;
    }

    /// <summary>
    /// Returns 0 when no checkpoint has been reached.
    /// </summary>
    public int GetLastCheckpointIndex()
    {
        if (lastReached == null)
        {
            return 0;
        }
        return GetCheckpointIndex(lastReached);
    }

    public void CheckpointReached(Checkpoint cp, bool saveGameData = true)
    {
        // firstCheckpoint is true only for the first checkpoint reached since lastReached was
        // cleared. In that case Ki is reset, and SerializeDelayed writes the save without calling
        // SaveLevelState.
        bool firstCheckpoint = lastReached == null;
        if (GARRINO.IsDebug())
        {
            Debug.Log("Checkpoint reached: " + cp.transform.parent.name);
        }
        // The snapshot folds tempScore into levelScore while the live stats stay unchanged.
        // Example: levelScore 1000 and tempScore 200 give a snapshot of 1200 with tempScore 0.
        lastCheckpointLevelStats = new GameData.LevelStats(currentLevelStats);
        lastCheckpointLevelStats.levelScore += lastCheckpointLevelStats.tempScore;
        lastCheckpointLevelStats.tempScore = 0;
        lastReached = cp;
        if (firstCheckpoint)
        {
            MonoSingleton<GameManager>.instance.GetPlayer().GetComponent<ShadowSystemsController>().ResetKi();
        }
        if (saveGameData)
        {
            // The save is written 0.3 seconds later by the coroutine, not during this call.
            StartCoroutine(SerializeDelayed(cp, firstCheckpoint, 0.3f));
        }
    }

    /// <summary>
    /// Serialize writes the save before SaveLevelState clears resetteableList and commits deaths,
    /// so the save still records the temporary deaths and current triggers.
    /// </summary>
    public IEnumerator SerializeDelayed(Checkpoint cp, bool first = false, float time = 0.5f)
    {
        yield return new WaitForSeconds(time);
        Serialize();
        if (!first)
        {
            MonoSingleton<LevelState>.instance.SaveLevelState();
        }
    }

    /// <summary>
    /// Respawns at lastReached, or at the level start when none has been reached.
    /// </summary>
    public void RespawnPlayer()
    {
        RespawnToLast();
    }

    /// <summary>
    /// In single-player the PlayerController is reset; in multiplayer every player goes through
    /// ResetPlayersMulti. The local player is then placed at the first checkpoint's P1 point, or at
    /// the original pose if there are no checkpoints.
    /// </summary>
    public void RespawnToStart()
    {
        GameObject player = MonoSingleton<GameManager>.instance.GetPlayer();
        if (!MonoSingleton<GameManager>.instance.GetIsMultiplayer() && player != null)
        {
            player.GetComponent<PlayerController>().Reset();
        }
        if (gm.GetIsMultiplayer())
        {
            ResetPlayersMulti();
        }
        if (player == null)
        {
            return;
        }
        if (checkpoints != null && checkpoints.Count > 0)
        {
            player.transform.position = checkpoints[0].respawnP1.transform.position;
            player.transform.rotation = checkpoints[0].respawnP1.transform.rotation;
        }
        else
        {
            player.transform.position = playerOriginalPosition;
            player.transform.rotation = playerOriginalRotation;
        }
    }

    /// <summary>
    /// Without a reached checkpoint this defers to RespawnToStart. Otherwise the players are reset
    /// and the local player is placed at lastReached; in single-player a player must exist.
    /// </summary>
    public void RespawnToLast()
    {
        if (lastReached == null)
        {
            RespawnToStart();
            return;
        }
        GameObject player = MonoSingleton<GameManager>.instance.GetPlayer();
        if (gm.GetIsMultiplayer())
        {
            ResetPlayersMulti();
        }
        else
        {
            player.GetComponent<PlayerController>().Reset();
        }
        PlaceMyPlayer2P();
    }

    /// <summary>
    /// In multiplayer the player with index 1 uses the P2 respawn point, any other player P1.
    /// lastReached must not be null.
    /// </summary>
    public void PlaceMyPlayer2P()
    {
        GameObject player = MonoSingleton<GameManager>.instance.GetPlayer();
        if (gm.GetIsMultiplayer() && gm.GetMyPlayerIndex() == 1)
        {
            player.transform.position = lastReached.respawnP2.position;
            player.transform.rotation = lastReached.respawnP2.rotation;
        }
        else
        {
            player.transform.position = lastReached.respawnP1.position;
            player.transform.rotation = lastReached.respawnP1.rotation;
        }
    }

    /// <summary>
    /// Each present player is respawned, and the master first disables its network transform sync.
    /// Only the master places the other player: lastReached's P2 point, else the first checkpoint's
    /// P2 point, else the original pose.
    /// </summary>
    public void ResetPlayersMulti()
    {
        for (int i = 0; i < MonoSingleton<GameManager>.instance.players.Length; i++)
        {
            GameObject playerObject = MonoSingleton<GameManager>.instance.players[i];
            if ((bool)playerObject)
            {
                if (MonoSingleton<GameManager>.instance.MultiAndMaster())
                {
                    playerObject.GetComponent<NetworkCharacter>().DisableTransformSync();
                }
                playerObject.GetComponent<PlayerController>().RespawnMulti();
            }
        }
        if (!MonoSingleton<GameManager>.instance.MultiAndMaster())
        {
            return;
        }
        GameObject otherPlayer2P = MonoSingleton<GameManager>.instance.GetOtherPlayer2P();
        if ((bool)otherPlayer2P)
        {
            if ((bool)lastReached)
            {
                otherPlayer2P.transform.position = lastReached.respawnP2.position;
                otherPlayer2P.transform.rotation = lastReached.respawnP2.rotation;
            }
            else if (checkpoints != null && checkpoints.Count > 0)
            {
                otherPlayer2P.transform.position = checkpoints[0].respawnP2.transform.position;
                otherPlayer2P.transform.rotation = checkpoints[0].respawnP2.transform.rotation;
            }
            else
            {
                otherPlayer2P.transform.position = playerOriginalPosition;
                otherPlayer2P.transform.rotation = playerOriginalRotation;
            }
        }
    }

    /// <summary>
    /// A null transform falls back to RespawnToLast; otherwise the player is moved first and its
    /// controller reset after.
    /// </summary>
    public void RespawnAtTransform(Transform t)
    {
        if (t == null)
        {
            RespawnToLast();
            return;
        }
        GameObject player = MonoSingleton<GameManager>.instance.GetPlayer();
        player.transform.position = t.position;
        player.transform.rotation = t.rotation;
        player.GetComponent<PlayerController>().Reset();
    }

    /// <summary>
    /// CheckpointReached runs first so lastReached is set to checkpoint n before PlaceMyPlayer2P
    /// reads it. A checkpoint without a P1 respawn point returns with nothing changed.
    /// </summary>
    public void RespawnAtCheckpoint(int n, bool saveGameData = true)
    {
        if (checkpoints == null || checkpoints.Count == 0)
        {
            Debug.LogWarning("There are no checkpoints in the level.");
            return;
        }
        if (checkpoints[n] == null)
        {
            Debug.LogWarning("Target checkpoint does not exist.");
            return;
        }
        Transform respawnP = checkpoints[n].respawnP1;
        if (respawnP == null)
        {
            return;
        }
        CheckpointReached(checkpoints[n], saveGameData);
        GameObject player = MonoSingleton<GameManager>.instance.GetPlayer();
        PlaceMyPlayer2P();
        if (gm.GetIsMultiplayer())
        {
            ResetPlayersMulti();
        }
        else
        {
            player.GetComponent<PlayerController>().Reset();
        }
    }

    /// <summary>
    /// Copies the saved technique uses into the power-wheel slots, which needs at most six slots,
    /// then replaces the live stats with a new copy of the snapshot so play after the restart
    /// leaves the snapshot unchanged.
    /// </summary>
    public void RestoreCheckpointData(GameData.LevelStats checkPointLevelStats, bool restoreShadowTechniques = true)
    {
        if (restoreShadowTechniques)
        {
            ShadowSystemsController shadowSystems = MonoSingleton<GameManager>.instance.GetPlayer().GetComponent<ShadowSystemsController>();
            for (int i = 0; i < shadowSystems.powerWheel.Length; i++)
            {
                shadowSystems.powerWheel[i].uses = shadowTechniqueUses[i];
            }
        }
        currentLevelStats = new GameData.LevelStats(checkPointLevelStats);
        lastGameSceneData.levelStats = currentLevelStats;
        currentLevelStats.tempScore = 0;
    }

    /// <summary>
    /// Resets resettables, the objective and the AI blackboard, revives enemies, clears playground
    /// alerts and temporary objects, respawns the player, resets an active boss fight in the named
    /// scenes, and finally restores the checkpoint stats and score display.
    /// </summary>
    public void RestartState(bool restoreAllEnemies = false)
    {
        MonoSingleton<AudioManager>.instance.PostEvent("VO/ResetSequencer");
        // Music layering is restored from the stored continue save when one exists.
        if (gm.data.save.gameStats.continueLevel != null)
        {
            MonoSingleton<MusicManager>.instance.musicLayeringByEventNumber(gm.data.save.gameStats.continueLevel.currentEventMusicNumber);
        }
        // Null entries are pruned first so TriggerReset is only called on registered objects.
        resetteableList.RemoveWhere(IsReseteableNull);
        foreach (IReseteable resetteable in resetteableList)
        {
            resetteable.TriggerReset();
        }
        MonoSingleton<ObjectiveManager>.instance.ResetObjective();
        MonoSingleton<aiBlackboard>.instance.Reset(false);
        // By default only deaths since the last commit are revived; restoreAllEnemies also revives
        // committed deaths.
        if (restoreAllEnemies)
        {
            RestoreAllEnemies();
        }
        else
        {
            RestoreDeadEnemiesTemp();
        }
        RestorePlaygroundAlerts();
        ResetTemporaryFolder();
        RespawnPlayer();
        gm.GetYamiko().GetComponent<Yamiko>().SetState(Yamiko.YAMIKO_STATE.INVISIBLE);
        // Scene names are compared case-insensitively to choose which boss controller to reset.
        if (string.Equals(currentSceneData.sceneName.ToLower(), "Level_3-3".ToLower()))
        {
            GameObject.Find("334_Seg_01").GetComponent<CinematicScript>().executed = false;
            if (MonoSingleton<HikaruBossFight>.instance.IsBossFightStarted())
            {
                MonoSingleton<HikaruBossFight>.instance.hikaruController.Reset();
            }
        }
        else if (string.Equals(currentSceneData.sceneName.ToLower(), "Level_4-3".ToLower()))
        {
            if (MonoSingleton<SoraBossFightManager>.instance.IsBossFightStarted())
            {
                MonoSingleton<SoraBossFightManager>.instance.soraController.Reset();
            }
        }
        else if (string.Equals(currentSceneData.sceneName.ToLower(), "Level_4-4".ToLower()) && MonoSingleton<YamiBossFight>.instance.IsBossFightStarted())
        {
            MonoSingleton<YamiBossFight>.instance.yamiController.Reset();
        }
        // Uses the stats snapshot from CheckpointReached or ApplyData, so any tempScore gained
        // since then is lost.
        RestoreCheckpointData(lastCheckpointLevelStats);
        gm.GetEventMessageUI().ClearScore();
        gm.GetSubtitleScript().ResetSubtitlesShown();
    }

    /// <summary>
    /// The fade is started and the state restart runs in the same call; the restart does not wait
    /// for the fade.
    /// </summary>
    public void RestartFromLastCheckpoint(bool fade = true, bool restoreAllEnemies = false, float fadeDuration = 1.5f)
    {
        if (fade)
        {
            MonoSingleton<GameManager>.instance.CameraFadeToWhite(fadeDuration, 0f, false, Ease.InCubic);
        }
        RestartState(restoreAllEnemies);
    }

    /// <summary>
    /// Returns null for ids with no playground.
    /// </summary>
    public PlaygroundInfo GetPlayground(int playgroundId)
    {
        if (levelPlaygrounds.ContainsKey(playgroundId))
        {
            return levelPlaygrounds[playgroundId];
        }
        return null;
    }

    /// <summary>
    /// The -500 score message and the detection count happen whenever the playground is not already
    /// in ALERT, whatever state is requested. The points themselves are deducted in SaveStats as
    /// timesDetected times -500.
    /// </summary>
    public void SetPlaygroundAlertState(EnemyDataScript eds, PlaygroundInfo.ALERT_STATE state)
    {
        if (levelPlaygrounds.ContainsKey(eds.playgroundId))
        {
            if (levelPlaygrounds[eds.playgroundId].alertState != PlaygroundInfo.ALERT_STATE.ALERT)
            {
                MonoSingleton<GameManager>.instance.GetEventMessageUI().TriggerScoreMessage(string.Empty + -500, "Alert Triggered", 3f, 3f, 0.25f);
                MonoSingleton<LevelState>.instance.currentLevelStats.timesDetected++;
            }
            levelPlaygrounds[eds.playgroundId].SetAlertState(state);
        }
        else if (eds.playgroundId != -1)
        {
            Debug.LogError(eds.gameObject.name + " is not in the levelPlaygrounds dictionary!");
            Debug.Break();
            PlaygroundInfo playgroundInfo = new PlaygroundInfo(eds.playgroundId);
            levelPlaygrounds.Add(eds.playgroundId, playgroundInfo);
            levelPlaygrounds[eds.playgroundId].SetAlertState(state);
            levelPlaygrounds[eds.playgroundId].enemies.Add(eds);
        }
        else
        {
            Debug.LogError(eds.gameObject.name + " called SetPlaygroundAlertState with playgroundId -1!");
        }
    }

    /// <summary>
    /// Returns false for unknown ids.
    /// </summary>
    public bool CheckAlertState(int playgroundId, PlaygroundInfo.ALERT_STATE state)
    {
        if (levelPlaygrounds.ContainsKey(playgroundId))
        {
            if (levelPlaygrounds[playgroundId].alertState == state)
            {
                return true;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Returns -1 for unknown ids.
    /// </summary>
    public float GetPGAlertTimer(int playgroundId)
    {
        if (levelPlaygrounds.ContainsKey(playgroundId))
        {
            return levelPlaygrounds[playgroundId].timer;
        }
        return -1f;
    }

    public void RestorePlaygroundAlerts()
    {
        foreach (PlaygroundInfo playground in levelPlaygrounds.Values)
        {
            playground.SetAlertState(PlaygroundInfo.ALERT_STATE.NORMAL);
        }
    }

    /// <summary>
    /// Repeated calls add an enemy at most once to each list and set; playgroundId -1 means no
    /// playground, and an unknown id creates one.
    /// </summary>
    public void AddEnemy(EnemyDataScript eds)
    {
        if (!levelEnemies.Contains(eds))
        {
            levelEnemies.Add(eds);
        }
        if (!aliveEnemies.Contains(eds))
        {
            aliveEnemies.Add(eds);
        }
        if (eds.playgroundId != -1)
        {
            if (!levelPlaygrounds.ContainsKey(eds.playgroundId))
            {
                PlaygroundInfo playgroundInfo = new PlaygroundInfo(eds.playgroundId);
                levelPlaygrounds.Add(eds.playgroundId, playgroundInfo);
            }
            levelPlaygrounds[eds.playgroundId].enemies.Add(eds);
        }
    }

    /// <summary>
    /// Removes the enemy from every list and from its playground, if it has one.
    /// </summary>
    public void RemoveEnemy(EnemyDataScript eds)
    {
        levelEnemies.Remove(eds);
        aliveEnemies.Remove(eds);
        deadEnemies.Remove(eds);
        deadEnemiesTemp.Remove(eds);
        if (eds.playgroundId != -1 && levelPlaygrounds.ContainsKey(eds.playgroundId))
        {
            levelPlaygrounds[eds.playgroundId].enemies.Remove(eds);
        }
    }

    /// <summary>
    /// Enemies flagged dead by ApplyData go straight to deadEnemies so a restart does not revive
    /// them; other deaths wait in deadEnemiesTemp until UpdateDeadEnemies commits them.
    /// </summary>
    public void NotifyDeath(EnemyDataScript enemy)
    {
        aliveEnemies.Remove(enemy);
        if (enemy.isDeadOnContinuelevel)
        {
            if (!deadEnemies.Contains(enemy))
            {
                deadEnemies.Add(enemy);
            }
        }
        else if (!deadEnemiesTemp.Contains(enemy))
        {
            deadEnemiesTemp.Add(enemy);
        }
    }

    /// <summary>
    /// Commits temporary deaths without duplicates; SaveLevelState calls it on each save after the
    /// first checkpoint.
    /// </summary>
    public void UpdateDeadEnemies()
    {
        foreach (EnemyDataScript enemy in deadEnemiesTemp)
        {
            if (!deadEnemies.Contains(enemy))
            {
                deadEnemies.Add(enemy);
            }
        }
        deadEnemiesTemp.Clear();
    }

    /// <summary>
    /// Sets corpseSeen on every dead enemy, committed or temporary; called when a playground enters
    /// ALERT.
    /// </summary>
    public void DisableAllCorpseAspects()
    {
        for (int i = 0; i < deadEnemies.Count; i++)
        {
            deadEnemies[i].corpseSeen = true;
        }
        for (int i = 0; i < deadEnemiesTemp.Count; i++)
        {
            deadEnemiesTemp[i].corpseSeen = true;
        }
    }

    /// <summary>
    /// Reactivates each temporarily dead enemy and moves it back to aliveEnemies, then calls
    /// RestoreSelf on every alive enemy, including those that never died.
    /// </summary>
    public void RestoreDeadEnemiesTemp()
    {
        for (int i = 0; i < deadEnemiesTemp.Count; i++)
        {
            EnemyDataScript enemyDataScript = deadEnemiesTemp[i];
            deadEnemies.Remove(enemyDataScript);
            if (!aliveEnemies.Contains(enemyDataScript))
            {
                aliveEnemies.Add(enemyDataScript);
            }
            enemyDataScript.transform.gameObject.SetActive(true);
        }
        deadEnemiesTemp.Clear();
        for (int i = 0; i < aliveEnemies.Count; i++)
        {
            EnemyDataScript enemyDataScript = aliveEnemies[i];
            enemyDataScript.RestoreSelf();
        }
    }

    /// <summary>
    /// Merges both dead lists into aliveEnemies without duplicates, activates and restores every
    /// alive enemy, then empties both dead lists.
    /// </summary>
    private void RestoreAllEnemies()
    {
        for (int i = 0; i < deadEnemiesTemp.Count; i++)
        {
            EnemyDataScript enemyDataScript = deadEnemiesTemp[i];
            if (!aliveEnemies.Contains(enemyDataScript))
            {
                aliveEnemies.Add(enemyDataScript);
            }
        }
        for (int i = 0; i < deadEnemies.Count; i++)
        {
            EnemyDataScript enemyDataScript = deadEnemies[i];
            if (!aliveEnemies.Contains(enemyDataScript))
            {
                aliveEnemies.Add(enemyDataScript);
            }
        }
        for (int i = 0; i < aliveEnemies.Count; i++)
        {
            EnemyDataScript enemyDataScript = aliveEnemies[i];
            enemyDataScript.transform.gameObject.SetActive(true);
            enemyDataScript.RestoreSelf();
        }
        deadEnemiesTemp.Clear();
        deadEnemies.Clear();
    }

    /// <summary>
    /// Calls RestoreSelf on non-boss alive enemies only; dead enemies stay dead.
    /// </summary>
    public void RestoreAliveEnemies()
    {
        for (int i = 0; i < aliveEnemies.Count; i++)
        {
            if (!aliveEnemies[i].IsBoss())
            {
                EnemyDataScript enemyDataScript = aliveEnemies[i];
                enemyDataScript.RestoreSelf();
            }
        }
    }

    public void RestartLevel()
    {
        MonoSingleton<GARRINOSceneManager>.instance.RestartCurrentLevel();
    }

    /// <summary>
    /// Creates the set if registration happens before Awake; the HashSet ignores a repeat of the
    /// same object.
    /// </summary>
    public void AddReseteable(IReseteable b)
    {
        if (resetteableList == null)
        {
            resetteableList = new HashSet<IReseteable>();
        }
        resetteableList.Add(b);
    }

    public void AddReseteableToHash(IReseteable b)
    {
    }

    /// <summary>
    /// Destroy takes effect later in the frame, so the old folder still exists briefly beside the
    /// new "Temp" object. Objects tagged "Temp" are destroyed as well; the new folder is created
    /// untagged.
    /// </summary>
    public void ResetTemporaryFolder()
    {
        if (temporaryFolder != null)
        {
            UnityEngine.Object.Destroy(temporaryFolder);
        }
        temporaryFolder = new GameObject("Temp");
        GameObject[] tempObjects = GameObject.FindGameObjectsWithTag("Temp");
        foreach (GameObject tempObject in tempObjects)
        {
            UnityEngine.Object.Destroy(tempObject);
        }
    }

    /// <summary>
    /// Runs after a save is written: clears resetteableList so a restart only resets later
    /// registrations, commits temporary deaths, folds tempScore into levelScore and records the
    /// power-wheel uses, which needs at most six slots.
    /// </summary>
    public void SaveLevelState()
    {
        resetteableList.Clear();
        UpdateDeadEnemies();
        currentLevelStats.levelScore += currentLevelStats.tempScore;
        currentLevelStats.tempScore = 0;
        ShadowSystemsController shadowSystems = gm.GetPlayer().GetComponent<ShadowSystemsController>();
        for (int i = 0; i < shadowSystems.powerWheel.Length; i++)
        {
            shadowTechniqueUses[i] = shadowSystems.powerWheel[i].uses;
        }
    }

    /// <summary>
    /// Creates the folder on demand if it was destroyed or never made.
    /// </summary>
    public GameObject GetTemporaryFolder()
    {
        if (temporaryFolder == null)
        {
            temporaryFolder = new GameObject("Temp");
        }
        return temporaryFolder;
    }

    /// <summary>
    /// Creates the enemies folder on demand.
    /// </summary>
    public GameObject GetEnemiesFolder()
    {
        if (enemiesFolder == null)
        {
            enemiesFolder = new GameObject("Enemies");
        }
        return enemiesFolder;
    }

    /// <summary>
    /// Predicate for RemoveWhere in RestartState.
    /// </summary>
    private static bool IsReseteableNull(IReseteable ro)
    {
        return ro == null;
    }

    /// <summary>
    /// Resets the player's controller and returns the player, or returns null without a player.
    /// </summary>
    private GameObject ReloadPlayer()
    {
        GameObject player = MonoSingleton<GameManager>.instance.GetPlayer();
        if (player == null)
        {
            return null;
        }
        player.GetComponent<PlayerController>().Reset();
        return player;
    }

    /// <summary>
    /// SaveLevelState runs first so temporary deaths and tempScore are counted in the final stats.
    /// </summary>
    public void SaveEndLevel()
    {
        SaveLevelState();
        SaveStats();
    }

    /// <summary>
    /// Fills the final stats and rank. totalHostiles counts non-boss enemies while hostilesKilled
    /// counts every committed death. Example: 10 hostiles, 0 killed, 0 detections: yurei +750, kami
    /// +500, no oni, +10*125 for survivors, adding 2500 to levelScore; maxBonus is 2500, so a
    /// starting score of 0 gives ratio 1.0 and rank 3.
    /// </summary>
    private void SaveStats()
    {
        currentLevelStats.completed = true;
        currentLevelStats.hostilesKilled = deadEnemies.Count;
        currentLevelStats.totalHostiles = 0;
        foreach (EnemyDataScript levelEnemy in levelEnemies)
        {
            if (!levelEnemy.IsBoss())
            {
                currentLevelStats.totalHostiles++;
            }
        }
        currentLevelStats.completionTime = levelTime;
        currentLevelStats.scrollsFound = GetScrollsObtainedThisLevel();
        currentLevelStats.totalScrolls = GetScrollsAvailableThisLevel();
        if (currentLevelStats.timesDetected == 0)
        {
            currentLevelStats.seal_yurei = true;
        }
        else
        {
            currentLevelStats.seal_yurei = false;
        }
        if (currentLevelStats.hostilesKilled == 0)
        {
            currentLevelStats.seal_kami = true;
        }
        else
        {
            currentLevelStats.seal_kami = false;
        }
        // With no hostiles and no kills both kami and oni are awarded.
        if (currentLevelStats.hostilesKilled == currentLevelStats.totalHostiles)
        {
            currentLevelStats.seal_oni = true;
        }
        else
        {
            currentLevelStats.seal_oni = false;
        }
        if (currentLevelStats.seal_yurei)
        {
            currentLevelStats.levelScore += 750;
        }
        if (currentLevelStats.seal_kami)
        {
            currentLevelStats.levelScore += 500;
        }
        if (currentLevelStats.seal_oni)
        {
            currentLevelStats.levelScore += 500;
        }
        currentLevelStats.levelScore += currentLevelStats.timesDetected * -500;
        currentLevelStats.levelScore += (currentLevelStats.totalHostiles - currentLevelStats.hostilesKilled) * 125;
        // These two scenes always get rank 3.
        if (currentLevelStats.levelName == "Level_4-4" || currentLevelStats.levelName == "Level_3-3")
        {
            currentLevelStats.rank = 3;
        }
        else
        {
            // maxBonus is the yurei and kami seals plus 125 per hostile. levelScore also includes
            // points gathered during play, so the ratio can exceed 1.
            int maxBonus = currentLevelStats.totalHostiles * 125 + 500 + 750;
            float scoreRatio = (float)currentLevelStats.levelScore / (float)maxBonus;
            if (scoreRatio < 0.25f)
            {
                currentLevelStats.rank = 0;
            }
            else if (scoreRatio < 0.5f)
            {
                currentLevelStats.rank = 1;
            }
            else if (scoreRatio < 0.75f)
            {
                currentLevelStats.rank = 2;
            }
            else
            {
                currentLevelStats.rank = 3;
            }
        }
        // The best fields take this run's values; no comparison with earlier bests happens here.
        currentLevelStats.bestCompletionTime = currentLevelStats.completionTime;
        currentLevelStats.bestScore = currentLevelStats.levelScore;
        currentLevelStats.bestRank = currentLevelStats.rank;
    }

    public int GetScrollsAvailableThisLevel()
    {
        return levelScrolls.Count;
    }

    /// <summary>
    /// Counts registered scrolls whose data is marked obtained.
    /// </summary>
    public int GetScrollsObtainedThisLevel()
    {
        int obtainedCount = 0;
        for (int i = 0; i < levelScrolls.Count; i++)
        {
            if (levelScrolls[i].scData.obtained)
            {
                obtainedCount++;
            }
        }
        return obtainedCount;
    }

    /// <summary>
    /// Passes the previous continue save so its trigger IDs are merged, replaces it with the new
    /// data, then writes the game data.
    /// </summary>
    public void Serialize()
    {
        SaveLevelData saveData = new SaveLevelData(MonoSingleton<LevelState>.instance, gm.data.save.gameStats.continueLevel);
        gm.data.save.gameStats.continueLevel = saveData;
        gm.data.SaveGameData();
    }

    /// <summary>
    /// checkpoint stays null when there is no save or its lastCheckpoint is 0; only saves with a
    /// nonzero checkpoint index are applied.
    /// </summary>
    public void Deserialize(out int? checkpoint)
    {
        checkpoint = null;
        SaveLevelData continueLevel = gm.data.save.gameStats.continueLevel;
        if (gm.data.save.gameStats.continueLevel != null)
        {
            if (gm.data.save.gameStats.continueLevel.lastCheckpoint != 0)
            {
                ApplyData(continueLevel, out checkpoint);
            }
            else
            {
                Debug.LogError("Last checkpoint Reached is 0, no applying data!");
            }
        }
        else
        {
            Debug.LogError("no games saved to continue");
        }
    }

    /// <summary>
    /// Forces the objective after a delay, 0.5 seconds by default.
    /// </summary>
    public IEnumerator ApplyObjective(string currentObjective, float time = 0.5f)
    {
        yield return new WaitForSeconds(time);
        gm.ForceObjective(currentObjective);
    }

    /// <summary>
    /// Needs Init to have filled checkpoints, since lastCheckpoint and m_checkpoints index that
    /// list. Restores time, skipped cinematics, objective, dead-enemy flags, resettable triggers,
    /// checkpoint flags, audio, stats and technique uses.
    /// </summary>
    public void ApplyData(SaveLevelData data, out int? checkpoint)
    {
        levelTime = data.currentTime;
        for (int i = 0; i < data.triggeredCinematics.Length; i++)
        {
            Debug.Log("DisablingCinematic: " + data.triggeredCinematics[i]);
            MonoSingleton<GameManager>.instance.disableCinematicByName(data.triggeredCinematics[i]);
        }
        StartCoroutine(ApplyObjective(data.currentObjective));
        checkpoint = data.lastCheckpoint;
        lastReached = checkpoints[data.lastCheckpoint];
        // In Level_1-3 from checkpoint 3 onward, the cinematic warrior is spawned again.
        if (data.levelName.Equals("Level_1-3") && checkpoint.HasValue && checkpoint >= 3)
        {
            InstantiateCinematicWarrior13();
        }
        string[] deadEnemyIds = data.m_deadEnemies;
        // Saved dead enemies are only flagged here, with their position and vanished state;
        // NotifyDeath later routes them to deadEnemies. IDs not found are skipped.
        for (int i = 0; i < deadEnemyIds.Length; i++)
        {
            EnemyDataScript enemyDataScript = FindEnemyByID(deadEnemyIds[i]);
            if ((bool)enemyDataScript)
            {
                enemyDataScript.isDeadOnContinuelevel = true;
                enemyDataScript.continueDeadPosition = data.m_enemiesPositions[i].GetUnityVector3();
                enemyDataScript.isVanishedOnContinueLevel = data.m_enemiesVanished[i];
            }
        }
        ReseteableManagers reseteableFix = gm.GetReseteableFix();
        if (reseteableFix != null)
        {
            for (int i = 0; i < data.triggeredSafeTriggers.Length; i++)
            {
                int safeTriggerId = data.triggeredSafeTriggers[i];
                // IDs outside a manager array are logged and skipped.
                if (safeTriggerId < 0 || safeTriggerId >= reseteableFix.safeTriggerManager.Length)
                {
                    Debug.LogError("Error: Please update ReseteableManager GameObejct with his FillManagers button.");
                }
                else
                {
                    reseteableFix.safeTriggerManager[safeTriggerId].TriggerStart();
                }
            }
            for (int i = 0; i < data.triggeredEnemyLights.Length; i++)
            {
                int enemyLightId = data.triggeredEnemyLights[i];
                if (enemyLightId < 0 || enemyLightId >= reseteableFix.enemyLightManager.Length)
                {
                    Debug.LogError("Error: Please update ReseteableManager GameObejct with his FillManagers button.");
                }
                else
                {
                    reseteableFix.enemyLightManager[enemyLightId].TriggerStart();
                }
            }
        }
        // Cleared after the replays so nothing registered before this point is reset by a later
        // restart.
        resetteableList.Clear();
        for (int i = 0; i < data.m_checkpoints.Length; i++)
        {
            int checkpointIndex = data.m_checkpoints[i];
            checkpoints[checkpointIndex].hasTriggered = true;
        }
        MonoSingleton<AudioManager>.instance.m_startFromContinue = true;
        // Music whose name contains "Cutscene" is not restarted; ambience, switch and layering are
        // still applied.
        if (!data.currentMusic.Contains("Cutscene"))
        {
            MonoSingleton<AudioManager>.instance.PlayMusic(data.currentMusic, 1f);
        }
        MonoSingleton<AudioManager>.instance.PlayAmbience(data.currentAmbienceEvent, 2f);
        if (!string.IsNullOrEmpty(data.currentSwitchInMusic))
        {
            MonoSingleton<MusicManager>.instance.Play(data.currentMusic, AudioManager.EventAction.SetSwitch, data.currentSwitchInMusic, null, 1f);
        }
        MonoSingleton<MusicManager>.instance.musicLayeringByEventNumber(data.currentEventMusicNumber);
        // The saved stats become the checkpoint snapshot and the live stats; technique uses are
        // not pushed to the player, only stored for the next restore.
        lastCheckpointLevelStats = new GameData.LevelStats(data.currentStats);
        RestoreCheckpointData(lastCheckpointLevelStats, false);
        shadowTechniqueUses = data.m_shadowTechniqueUses;
    }

    /// <summary>
    /// For each cinematic named TriggerCinematic131b, finds its sibling WRCinematic131 and has its
    /// EnemyInstantiator spawn the enemy.
    /// </summary>
    public void InstantiateCinematicWarrior13()
    {
        for (int i = 0; i < MonoSingleton<GameManager>.instance.cinematics.Length; i++)
        {
            if (MonoSingleton<GameManager>.instance.cinematics[i].gameObject.name.Equals("TriggerCinematic131b"))
            {
                MonoSingleton<GameManager>.instance.cinematics[i].transform.parent.FindChild("WRCinematic131").GetComponent<EnemyInstantiator>().InstantiateEnemy();
            }
        }
    }

    /// <summary>
    /// Returns an empty string with isCompleted false when no continue save exists.
    /// </summary>
    public string GetContinueSceneName(out bool isCompleted)
    {
        isCompleted = false;
        SaveLevelData continueLevel = gm.data.save.gameStats.continueLevel;
        if (continueLevel != null)
        {
            isCompleted = continueLevel.completed;
            return continueLevel.levelName;
        }
        Debug.LogError("no games saved to continue");
        return string.Empty;
    }

    /// <summary>
    /// Returns the first registered enemy whose enemy_id matches, or null for a null or unmatched
    /// id. If the search throws, it logs and searches every loaded EnemyDataScript in the scene
    /// instead.
    /// </summary>
    public EnemyDataScript FindEnemyByID(string id)
    {
        if (id == null)
        {
            return null;
        }
        try
        {
            for (int i = 0; i < levelEnemies.Count; i++)
            {
                if (id.Equals(levelEnemies[i].enemy_id))
                {
                    return levelEnemies[i];
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex + "Catched");
            EnemyDataScript[] loadedEnemies = UnityEngine.Object.FindObjectsOfType<EnemyDataScript>();
            for (int j = 0; j < loadedEnemies.Length; j++)
            {
                if (id.Equals(loadedEnemies[j].enemy_id))
                {
                    return loadedEnemies[j];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Points go to tempScore and only count once SaveLevelState folds them in; a restart before
    /// that drops them.
    /// </summary>
    public void AddScore(int score)
    {
        currentLevelStats.tempScore += score;
    }

    /// <summary>
    /// True only in Level_3-3, compared case-insensitively, once the boss fight has started.
    /// </summary>
    public bool HikaruBossFightStarted()
    {
        if (string.Equals(currentSceneData.sceneName.ToLower(), "Level_3-3".ToLower()) && MonoSingleton<HikaruBossFight>.instance.bossFightStarted)
        {
            return true;
        }
        return false;
    }
}
