using UnityEngine;
using System;
using System.Collections.Generic;

public class GameData : MonoSingleton<GameData>
{
    [Serializable]
    public class LevelStats
    {
        public LevelStats() { }
        public LevelStats(string levelName) { }
        public LevelStats(LevelStats other) { }
    }
    public class LocalSettings { }
    public class GlobalSettings { public class AragamiDebug { } public class AIDebug { } public AragamiDebug ARAGAMI_DEBUG = new AragamiDebug(); public AIDebug AI_DEBUG = new AIDebug(); }
    public class GameStats { }
    public class SaveData { public GameStats gameStats = new GameStats(); }
    public LocalSettings local = new LocalSettings();
    public GlobalSettings global = new GlobalSettings();
    public SaveData save = new SaveData();
    public SkillTree gameSkillTree = new SkillTree();
}
