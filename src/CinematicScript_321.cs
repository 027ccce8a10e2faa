/*
 * Plays a raven-arrival scene: the player leaps, is posed and animated, yamiko gets a body, and
 * the raven flies in along ravenComingPath. Start replaces the raven reference with the one from
 * GameManager and caches its Raven component. ExecuteScript queues eight steps once, guarded by
 * executed, and starts them with Step(). When skipping is set, the last step snaps the player,
 * yamiko and the raven into their end poses.
 */
using UnityEngine;

public class CinematicScript_321 : CinematicScript
{
    GameObject cam, yamiko;
    public GameObject raven;
    Raven ravenScript;
    public SpiritPath ravenComingPath;

    public override void Start()
    {
        base.Start();
        yamiko = GameManager.instance.GetYamiko();
        cam = GameManager.instance.GetMainCamera();
        // This lookup overwrites any raven assigned in the inspector.
        raven = GameManager.instance.GetRaven();
        ravenScript = raven.GetComponent<Raven>();
    }

    public override void ExecuteScript()
    {
        if (executed)
            return;

        executed = true;

        /******************************/
        /*         STEP 0             */
        /******************************/
        AddCinematicStep(Step00);

        /******************************/
        /*         STEP 0.2             */
        /******************************/
        AddCinematicStep(Step02);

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

        /******************************/
        /*         STEP 4             */
        /******************************/
        AddCinematicStep(Step4);

        /******************************/
        /*         STEP 5             */
        /******************************/
        AddCinematicStep(Step5);

        /******************************/
        /*         STEP 6             */
        /******************************/
        AddCinematicStep(Step6);
        Step();
    }

    void Step00()
    {
        // A yaw of 362.3 degrees is one full turn plus 2.3, so the leap faces 2.3 degrees.
        player.GetComponent<ShadowSystemsController>().LeapCinematic(new Vector3(496.355f, 0.759f, 481.393f),
            new Vector3(0.0f, 362.3f, 0.0f), 0.0f, string.Empty);
        player.GetComponent<CharacterController>().enabled = true;
    }

    void Step02()
    {
        TransformCharacter(player, new Vector3(491.93f, 6.59f, 503.96f), Quaternion.Euler(0.0f, 346.97f, 0.0f));

    }

    void Step1()
    {
        // A yaw of -15.4039 degrees equals 344.5961, the same yaw that Step6 sets when skipping is
        // set.
        TransformCharacter(player, new Vector3(491.025f, 8.53f, 513.649f), Quaternion.Euler(0.0f, -15.4039f, 0.0f));
        player.GetComponent<Animator>().SetTrigger("a");
        // The camera's own Animator receives trigger "a" in the same step as the player's.
        cam.GetComponent<Animator>().SetTrigger("a");

        TransformCharacter(yamiko, new Vector3(488.918f, 8.53f, 514.919f), Quaternion.Euler(0.0f, 71.22081f, 0.0f));
    }

    void Step2()
    {
        yamiko.GetComponent<Yamiko>().SetState(Yamiko.YAMIKO_STATE.BODY, Yamiko.YAMIKO_POSE.Idle2);
    }

    void Step3()
    {
        player.GetComponent<Animator>().enabled = false;
    }

    void Step5()
    {
        player.GetComponent<Animator>().enabled = true;
        player.GetComponent<Animator>().SetTrigger("b");
    }

    /// <summary>
    /// Step4 is queued before Step5 even though it is declared after it, so the raven flies in
    /// before the player's animator is re-enabled.
    /// </summary>
    void Step4()
    {
        TransformCharacter(raven, new Vector3(500.327f, 10.33f, 517.103f), Quaternion.Euler(0.0f, 135.0408f, 0.0f));
        // The ease type is copied before FlyPath starts, and the path's duration is passed, unlike
        // the fixed 2.0 used in CinematicScript_311.
        ravenScript.easeType = ravenComingPath.easeType;
        ravenScript.FlyPath(ravenComingPath.GetPath(), ravenComingPath.pathDuration, 0.5f);
    }

    void Step6()
    {
        Debug.Log("Step 5");
        // With skipping set, yamiko gets the Step1 pose again, and the raven is placed at the spot
        // where CinematicScript_321b starts it, then paused.
        if (skipping)
        {
            TransformCharacter(player, new Vector3(490.7726f, 8.534551f, 514.251f), Quaternion.Euler(0.0f, 344.5961f, 0.0f));
            TransformCharacter(yamiko, new Vector3(488.918f, 8.53f, 514.919f), Quaternion.Euler(0.0f, 71.22081f, 0.0f));
            TransformCharacter(raven, new Vector3(488.1157f, 11.55896f, 517.7041f), Quaternion.Euler(0.0f, 90.0f, 0.0f));
            ravenScript.Pause();
        }
    }
}
