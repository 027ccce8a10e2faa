/*
 * Scripts a scene with a raven and two guards, W1 and W2, plus hikaru and a character title. Start
 * gives each guard its WaypointExtension and the matching route object before any step runs. The
 * steps then pose the characters, fly the raven in, make the player leap and trigger hikaru's
 * animations. They also stop the guards from patrolling, activate them, set them as gatekeepers
 * and freeze their movement. The skipping flag decides whether the leap, the title and the camera
 * effects happen, and whether the final poses are snapped into place.
 */
using UnityEngine;

public class CinematicScript_311 : CinematicScript
{
    GameObject cam, yamiko;
    public GameObject hikaru;
    public GameObject raven;
    public SpiritPath ravenComingPath;
    Raven ravenScript;

    public GameObject W1;
    public GameObject W2;

    public CinematicDialogSegment cds;

    public WaypointExtension we1;
    public WaypointExtension we2;

    public GameObject characterTitle;

    public override void Start()
    {
        base.Start();
        yamiko = GameManager.instance.GetYamiko();
        cam = GameManager.instance.GetMainCamera();

        // The raven's Raven component is looked up once here, so the raven object must be assigned
        // before Start runs.
        ravenScript = raven.GetComponent<Raven>();
        W1.GetComponent<EnemyDataScript>().we = we1;
        W1.GetComponent<EnemyDataScript>().waypointRouteObject = we1.gameObject;
        W2.GetComponent<EnemyDataScript>().we = we2;
        W2.GetComponent<EnemyDataScript>().waypointRouteObject = we2.gameObject;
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
        /*     STEP 11                */
        /******************************/
        AddCinematicStep(Step11);

        /******************************/
        /*         STEP 12            */
        /******************************/
        AddCinematicStep(Step12);

        /******************************/
        /*     STEP 21                */
        /******************************/
        AddCinematicStep(Step21);

        /******************************/
        /*         STEP 2             */
        /******************************/
        AddCinematicStep(Step2);

        /******************************/
        /*         STEP 3             */
        /******************************/
        AddCinematicStep(Step3);

        /******************************/
        /*         STEP 3.5           */
        /******************************/
        AddCinematicStep(Step35);

        /******************************/
        /*         STEP 3.3               */
        /******************************/
        AddCinematicStep(Step33);

        /******************************/
        /*         STEP 3.6           */
        /******************************/
        AddCinematicStep(Step36);

        /******************************/
        /*         STEP 3.4               */
        /******************************/
        AddCinematicStep(Step34);

        /******************************/
        /*         STEP 4             */
        /******************************/
        AddCinematicStep(Step4);

        /******************************/
        /*         STEP 5             */
        /******************************/
        AddCinematicStep(Step5);
        // The steps run in the order they were queued, not in the order their names suggest. For
        // example, Step21 runs before Step2, and Step35 and Step33 run before Step36 and Step34.
        Step();
    }

    void Step1()
    {
        TransformCharacter(player, new Vector3(615.55f, 4.54f, 86.0f), Quaternion.Euler(0.0f, 338.156f, 0.0f));
        TransformCharacter(yamiko, new Vector3(617f, 3.54f, 86), Quaternion.Euler(0.0f, 338.156f, 0.0f));
        TransformCharacter(hikaru, new Vector3(581.43f, 11.3f, 111.81f), Quaternion.Euler(0.0f, 322.4549f, 0.0f));
        yamiko.GetComponent<Yamiko>().SetState(Yamiko.YAMIKO_STATE.BODY);

        // With patroler off and SetUpdateInCinematic on, the guards are set up before Step33
        // activates them.
        W1.GetComponent<EnemyDataScript>().patroler = false;
        W2.GetComponent<EnemyDataScript>().patroler = false;
        W1.GetComponent<EnemyDataScript>().SetUpdateInCinematic(true);
        W2.GetComponent<EnemyDataScript>().SetUpdateInCinematic(true);
    }

    void Step11()
    {
        // The raven is activated before FlyPath is called. Step3 deactivates it again.
        raven.SetActive(true);
        ravenScript.FlyPath(ravenComingPath.GetPath(), 2.0f, 0.0f);
        player.GetComponent<Animator>().SetTrigger("a");
    }

    void Step12()
    {
        yamiko.GetComponent<Animator>().SetTrigger("a");
    }

    void Step21()
    {
        yamiko.GetComponent<Yamiko>().SetState(Yamiko.YAMIKO_STATE.INVISIBLE);
    }


    void Step2()
    {
        // The normal is normalized from (-55, 0, 16). Its length is about 57.28, so the result is
        // about (-0.960, 0, 0.279).
        player.GetComponent<PlayerController>().teleportNormal = new Vector3(-55f, 0f, 16f).normalized;

        // The leap is played only when skipping is off. When skipping is on, Step5 places the
        // player directly at the leap target, (609.784, 16.098, 102.73), with yaw 286.
        if (!skipping)
            player.GetComponent<ShadowSystemsController>().LeapCinematic(new Vector3(609.784f, 16.098f, 102.73f),
                new Vector3(0.0f, 286.0f, 0.0f), 0.0f, string.Empty);

        player.GetComponent<Animator>().SetTrigger("b");

        pController.ClothReset();

    }

    void Step3()
    {
        hikaru.SetActive(true);
        raven.SetActive(false);//When its time for destroying it
    }

    void Step32()
    {
        EnemyDataScript enemy = W1.GetComponent<EnemyDataScript>();
        enemy.SetTrigger("SuspectTrigger");
        enemy.SetAttentionDegree(EnemyDataScript.AttentionDegrees.CAUTION);
        enemy.SetPermanentCaution(true);
        enemy.InterruptBT(EnemyDataScript.InterruptionTypes.CAUTION);
        enemy = W2.GetComponent<EnemyDataScript>();
        enemy.SetTrigger("SuspectTrigger");
        enemy.SetAttentionDegree(EnemyDataScript.AttentionDegrees.CAUTION);
        enemy.SetPermanentCaution(true);
        enemy.InterruptBT(EnemyDataScript.InterruptionTypes.CAUTION);
    }

    void Step33()
    {
        W1.SetActive(true);
        W2.SetActive(true);
    }

    void Step35()
    {
        // The title is shown only if it exists and skipping is off.
        if (characterTitle && !skipping)
            characterTitle.SetActive(true);
    }

    void Step36()
    {
        if (characterTitle)
        {
            // DeleteUITitle is called only when the title is active, so a title that Step35 never
            // showed, because skipping was set, is left alone.
            if (characterTitle.activeSelf)
                characterTitle.GetComponent<UICharacterTitle>().DeleteUITitle();
        }
    }

    void Step34()
    {
        // Both guards use gatekeeper mode 1 here. CinematicScript_311b later switches them to mode
        // 2.
        W1.GetComponent<EnemyDataScript>().SwitchToGatekeeper(1);
        W2.GetComponent<EnemyDataScript>().SwitchToGatekeeper(1);
    }

    void Step4()
    {
        hikaru.GetComponent<Animator>().SetTrigger("b");
    }

    void Step5()
    {
        // When skipping is set, hikaru gets the "c" trigger and is moved to its end pose, and the
        // player is moved to the spot the leap in Step2 would reach.
        if (skipping)
        {
            hikaru.GetComponent<Animator>().SetTrigger("c");
            TransformCharacter(hikaru, new Vector3(581.2075f, 11.33019f, 111.8642f), Quaternion.Euler(0.0f, 139.6093f, 0.0f));
            TransformCharacter(player, new Vector3(609.784f, 16.098f, 102.73f), Quaternion.Euler(0.0f, 286.0f, 0.0f));
        }

        EnemyDataScript enemy = W1.GetComponent<EnemyDataScript>();
        if (skipping)
            TransformCharacter(W1, new Vector3(580.4469f, 11.33525f, 107.8863f), Quaternion.Euler(0.0f, 32.535f, 0.0f));
        // DisableMovement runs for both guards whether or not skipping is set. Only the position
        // snap depends on it.
        enemy.DisableMovement();
        enemy = W2.GetComponent<EnemyDataScript>();
        if (skipping)
            TransformCharacter(W2, new Vector3(578.9006f, 11.32851f, 108.9489f), Quaternion.Euler(0.0f, 39.966f, 0.0f));
        enemy.DisableMovement();
        cam.GetComponent<CinematicEventManager>().SetAragamiVisible(1);
    }
}
