using UnityEngine;

/// <summary>
/// The Hikaru boss fight in Level_3-3. Cinematic 331 starts it; LevelState asks whether it has
/// started to reset the boss on a restart, and the boss leaps the player to the safest of
/// AragamiSaveTransforms when it hits.
/// </summary>
public class HikaruBossFight : MonoSingleton<HikaruBossFight>
{
    [Header("Assignable Vars")]
    public HikaruController hikaruController;
    /// <summary>
    /// The spots the player may be sent to when Hikaru hits.
    /// </summary>
    public Transform[] AragamiSaveTransforms;

    [Header("State")]
    public bool bossFightStarted = false;

    #region Manager CALLS

    /// <summary>
    /// Only the master or an offline game fills players and enables the behaviour tree. Every peer
    /// sets the flag.
    /// </summary>
    public void StartBossFight()
    {
        if (!MonoSingleton<GameManager>.instance.MultiAndNonMaster())
        {
            hikaruController.eds.PopulatePlayers();
            hikaruController.EnableHikaruBT();
        }

        bossFightStarted = true;
    }

    public bool IsBossFightStarted()
    {
        return bossFightStarted;
    }

    #endregion
}
