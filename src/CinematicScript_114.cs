/*
 * Runs a four-step cinematic once per instance. It resets the player's cloth and places the
 * player, enables the enemy spawner on the waypoint route, hides both characters and clears the
 * depth-of-field focus. It then shows a character title (unless skipping) and brings the two
 * characters back one at a time. Finally it turns the spawned enemy into a gatekeeper, moves it,
 * activates the target trigger and removes the title.
 */
using UnityEngine;


public class CinematicScript_114 : CinematicScript
{

    public GameObject waypointRoute;
    public GameObject targetTrigger;
    public GameObject characterTitle;

    // Use this for initialization
    public override void Start()
    {
        base.Start();
    }


    public override void ExecuteScript()
    {
        if (executed == true)
        {
            return;
        }
        executed = true;

        AddCinematicStep(Step1);
        AddCinematicStep(Step2);
        AddCinematicStep(Step3);
        AddCinematicStep(Step4);

        Step();
    }

    void Step1()
    {
        pController.ClothReset();
        player.transform.position = new Vector3(72, 0.03f, 35.74f);
        player.transform.rotation = Quaternion.Euler(0, -90f, 0);

        waypointRoute.GetComponent<EnemyInstantiator>().enabled = true;
        // In multiplayer the enemy is also spawned explicitly here.
        if(MonoSingleton<GameManager>.instance.GetIsMultiplayer())
        {
            waypointRoute.GetComponent<EnemyInstantiator>().InstantiateEnemy();
        }

        Camera.main.GetComponent<CinematicEventManager>().SetAragamiVisible(0);
        Camera.main.GetComponent<CinematicEventManager>().SetYamikoVisible(0);
        Camera.main.GetComponent<CameraSettings>().ClearDOFFocus();
    }

    void Step2()
    {
        if (characterTitle && !skipping)
        {
            characterTitle.SetActive(true);
        }
    }

    void Step3()
    {
        Camera.main.GetComponent<CinematicEventManager>().SetAragamiVisible(1);
    }

    void Step4()
    {
        Camera.main.GetComponent<CinematicEventManager>().SetYamikoVisible(1);
        Camera.main.GetComponent<CameraController>().InitPosRotRelativeToPlayer();

        // Skipped when gm.MultiAndNonMaster() is true; otherwise AssignedEnemy must already be
        // set, or the GetComponent call throws.
        if (!gm.MultiAndNonMaster())
        {
            waypointRoute.GetComponent<EnemyInstantiator>().AssignedEnemy.GetComponent<EnemyDataScript>().SwitchToGatekeeper(2);
        }
        targetTrigger.SetActive(true);

        if (!gm.MultiAndNonMaster())
        {
            waypointRoute.GetComponent<EnemyInstantiator>().AssignedEnemy.GetComponent<EnemyDataScript>().SetPosAndRot(new Vector3(59.6f, 0, 33.5f), Quaternion.Euler(new Vector3(0, 232f, 0)));
        }

        if (characterTitle && characterTitle.activeSelf)
        {
            characterTitle.GetComponent<UICharacterTitle>().DeleteUITitle();
        }
    }
}
