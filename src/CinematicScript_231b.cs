using UnityEngine;

/// <summary>
/// Plays the opening steps of this scene: placing the player and Yamiko, showing the chapter title,
/// hiding Yamiko, then respawning the player at checkpoint 1.
/// </summary>
public class CinematicScript_231b : CinematicScript
{
    GameObject yamiko;
    public RuntimeAnimatorController aragamiGameplayAnimator;
    public RuntimeAnimatorController yamikoGameplayAnimator;

    public override void Start()
    {
        base.Start();
        // Every step uses this reference, so Start must run before ExecuteScript.
        yamiko = GameManager.instance.GetYamiko();
    }

    public override void ExecuteScript()
    {
        // The steps are queued only once. A second call returns here, so no step is queued or
        // played twice.
        if (executed)
            return;

        executed = true;

        /******************************/
        /*         STEP 1             */
        /******************************/
        AddCinematicStep(Step1);

        /******************************/
        /*         STEP 2             */
        /******************************/
        AddCinematicStep(Step2);

        /******************************/
        /*         STEP 3             */
        /******************************/
        AddCinematicStep(Step3);
        Step();
    }

    void Step1()
    {
        //Setteo Posiciones: ESte paso no es obligatorio, alteraria siepre la posicion inicial de playerer y yamiko evitando que haya problemas.
        player.transform.position = new Vector3(209.849f, 65.156f, -117.388f);
        player.transform.rotation = Quaternion.Euler(0.0f, 319.5532f, 0.0f);
        yamiko.transform.position = new Vector3(208.365f, 65.105f, -117.902f);
        yamiko.transform.rotation = Quaternion.Euler(0.0f, 319.5532f, 0.0f);

        GameManager.instance.GetChapterTitleUI().TriggerTitle(LevelState.instance.currentSceneData.GetTranslatedTitle(), 5.0f, 1.0f);
    }

    void Step2()
    {
        //Yamiko invisible
        yamiko.GetComponent<Yamiko>().SetState(Yamiko.YAMIKO_STATE.INVISIBLE);
    }

    void Step3()
    {
        // This is the last step. It hands play back at checkpoint 1; false takes it without saving the game.
        LevelState.instance.RespawnAtCheckpoint(1, false);
    }
}
