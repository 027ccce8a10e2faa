/*
 * Continues the guard scene: the guards get movement again and are switched to gatekeeper mode 2,
 * hikaru is posed and animated, and the player is moved. Start caches only the main camera, and
 * ExecuteScript queues four steps once, guarded by executed, and starts them with Step().
 */
using UnityEngine;

public class CinematicScript_311b : CinematicScript
{
    GameObject cam;
    public GameObject hikaru;
    Raven ravenScript;

    public GameObject W1;
    public GameObject W2;

    public override void Start()
    {
        base.Start();
        cam = GameManager.instance.GetMainCamera();
    }

    public override void ExecuteScript()
    {
        if (executed)
            return;

        executed = true;

        /******************************/
        /*         STEP 6             */
        /******************************/
        AddCinematicStep(Step1);

        /******************************/
        /*     STEP 11                */
        /******************************/
        AddCinematicStep(Step11);

        /******************************/
        /*         STEP 7             */
        /******************************/
        AddCinematicStep(Step2);

        /******************************/
        /*         STEP 8             */
        /******************************/
        AddCinematicStep(Step3);
        Step();
    }

    void Step1()
    {
        // A yaw of 448.4774 degrees is one full turn plus 88.4774, so hikaru faces 88.4774.
        TransformCharacter(hikaru, new Vector3(582.013f, 11.3f, 109.662f), Quaternion.Euler(0.0f, 448.4774f, 0.0f));

        // W2 gets its movement back in this step, and W1 gets it back one step later in Step11, so
        // the two guards are released one after the other.
        EnemyDataScript enemy = W2.GetComponent<EnemyDataScript>();
        enemy.EnableMovement();
        W2.GetComponent<EnemyDataScript>().SwitchToGatekeeper(2);

        cam.GetComponent<CinematicEventManager>().SetAragamiVisible(1);
    }

    void Step11()
    {
        // In Step1, W2 gets its movement back before its mode switch. Here W1 switches mode before
        // getting movement back.
        W1.GetComponent<EnemyDataScript>().SwitchToGatekeeper(2);

        EnemyDataScript enemy = W1.GetComponent<EnemyDataScript>();
        enemy.EnableMovement();
    }

    void Step2()
    {
        hikaru.GetComponent<Animator>().SetTrigger("d");
    }

    void Step3()
    {
        TransformCharacter(player, new Vector3(607.1754f, 8.113834f, 105.2613f), Quaternion.Euler(0.0f, 288.9518f, 0.0f));
        // Step1 also calls SetAragamiVisible(1), so the value is set again after the player has
        // been moved.
        cam.GetComponent<CinematicEventManager>().SetAragamiVisible(1);
    }
}
