/*
 * Sends the raven away and ends the level. Start looks up the raven from GameManager and caches
 * its Raven component. ExecuteScript queues Step1, Step10 and Step2 in that order, once, and
 * starts them with Step(). Step1 poses the player, yamiko and the raven and flies the raven along
 * ravenLeavingPath. Step10 sends yamiko along cinePath, and Step2 calls NextLevel.
 */
using UnityEngine;

public class CinematicScript_321b : CinematicScript
{
    GameObject yamiko;
    public GameObject raven;
    Raven ravenScript;

    public SpiritPath ravenLeavingPath;
    public SpiritPath cinePath;

    public override void Start()
    {
        base.Start();
        yamiko = GameManager.instance.GetYamiko();
        raven = GameManager.instance.GetRaven();
        ravenScript = raven.GetComponent<Raven>();
    }

    public override void ExecuteScript()
    {
        if (executed)
            return;

        executed = true;

        /******************************/
        /*         STEP 1             */
        /******************************/
        AddCinematicStep(Step1);

        /******************************/
        /*         STEP 10            */
        /******************************/
        AddCinematicStep(Step10);

        /******************************/
        /*         STEP 2             */
        /******************************/
        AddCinematicStep(Step2);
        Step();
    }

    void Step1()
    {
        TransformCharacter(player, new Vector3(491.431f, 8.53f, 515.159f), Quaternion.Euler(0.0f, 73.6705f, 0.0f));

        TransformCharacter(yamiko, new Vector3(489.077f, 8.53f, 515.349f), Quaternion.Euler(0.0f, 91.29742f, 0.0f));

        // The raven starts from the pose that CinematicScript_321's Step6 sets when skipping,
        // (488.1157, 11.55896, 517.7041) with yaw 90.
        TransformCharacter(raven, new Vector3(488.1157f, 11.55896f, 517.7041f), Quaternion.Euler(0.0f, 90.0f, 0.0f));

        ravenScript.FlyPath(ravenLeavingPath.GetPath(), ravenLeavingPath.pathDuration, 0.0f);
    }

    void Step10()
    {
        yamiko.GetComponent<Yamiko>().StartPathCine(cinePath);
    }

    /// <summary>
    /// Step2 is queued after Step10, so NextLevel runs after yamiko's path cinematic has started.
    /// </summary>
    void Step2()
    {
        Debug.Log("Step 10");
        NextLevel();
    }
}
