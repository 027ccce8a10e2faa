/*
 * Runs one step that enables the waypoint route's EnemyInstantiator, creates its enemy at once in
 * multiplayer, and clears the main camera's depth-of-field focus.
 */
using UnityEngine;
using DG.Tweening;

public class CinematicScript_211 : CinematicScript
{
    public GameObject waypointRoute;
	public override void Start()
    {
        base.Start();
    }

    public override void ExecuteScript()
    {
        if (executed)
            return;
        executed = true;
        
        AddCinematicStep(Step1);

        Step();
    }

    void Step1()
    {
        waypointRoute.GetComponent<EnemyInstantiator>().enabled = true;
        // Unlike CinematicScript_131d, no area is assigned before InstantiateEnemy is called.
        if (MonoSingleton<GameManager>.instance.GetIsMultiplayer())
            waypointRoute.GetComponent<EnemyInstantiator>().InstantiateEnemy();

        Camera.main.GetComponent<CameraSettings>().ClearDOFFocus();
    }

    void Step2()
    {
        Camera.main.GetComponent<CameraController>().InitPosRotRelativeToPlayer();
    }
}
