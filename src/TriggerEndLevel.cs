/*
 * Ends the level and loads the next scene. The type is ALL, so in multiplayer the enter call waits
 * until as many players as are alive are inside. Start also gives this transform to LevelState as
 * the level's end point.
 */
using UnityEngine;

public class TriggerEndLevel : SafeTrigger
{
    private GameManager gm;
    private NetworkManager nm;
    public bool loadCalled;

    public Constants.SCENES nextScene = Constants.SCENES.SCORE_SCREEN;

    public override void Start()
    {
        base.Start();
        typeTrigger = TRIGGER_TARGET.ALL;

        gm = MonoSingleton<GameManager>.instance;

        MonoSingleton<LevelState>.instance.endLevelTransform = transform;

        nm = gm.GetNetworkManagerRaw();
    }

    protected override void DoTriggerEnter(Collider c)
    {
        base.DoTriggerEnter(c);
        // Only the master client, or a single player, ends the level.
        if (gm.MultiAndNonMaster())
            return;

        // hasTriggered is never set, so loadCalled is what stops a later entry from saving and
        // loading a second time.
        if (!loadCalled)
        {
            // The level's final stats (seals, score, rank) for the score screen and the save.
            MonoSingleton<LevelState>.instance.SaveEndLevel();
            if (gm.GetIsMultiplayer())
            {
                MonoSingleton<AudioManager>.instance.AudioGameStates(2);
                // In multiplayer the network manager handles the end of the level instead of a
                // direct scene load.
                nm.EndLevelMulti();
                loadCalled = true;
            }
            else
            {
                MonoSingleton<AudioManager>.instance.AudioGameStates(2);
                MonoSingleton<GARRINOSceneManager>.instance.LoadScene(GARRINO.SceneToString(nextScene));
                loadCalled = true;
            }
        }
    }
}
