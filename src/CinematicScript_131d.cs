/*
 * Starts an enemy encounter. Step1 moves the player, enables the route's EnemyInstantiator
 * (spawning at once in multiplayer) and clears the depth-of-field focus. Step2 turns the assigned
 * enemy into a gatekeeper and lowers it. Step3 resets the camera relative to the player and fades
 * in a noise tutorial.
 */
using UnityEngine;
using DG.Tweening;

public class CinematicScript_131d : CinematicScript
{
    public GameObject waypointRoute;
    public GameObject checkpointToActivate;
    public CanvasGroupTools tutorialNoise;
    public Transform enemyArea;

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
        AddCinematicStep(Step2);
        AddCinematicStep(Step3);

        Step();
    }

    void Step1()
    {
        // The current rotation is passed back in, so only the position changes.
        TransformCharacter(player, new Vector3(86.164f, -12.61f, -75.65f), player.transform.rotation, true);

        waypointRoute.GetComponent<EnemyInstantiator>().enabled = true;
        // In multiplayer the spawn area is set and an enemy is created right away. In single
        // player the component is only enabled.
        if(MonoSingleton<GameManager>.instance.GetIsMultiplayer())
        {
            waypointRoute.GetComponent<EnemyInstantiator>().area = enemyArea;
            waypointRoute.GetComponent<EnemyInstantiator>().InstantiateEnemy();
        }

        Camera.main.GetComponent<CameraSettings>().ClearDOFFocus();
    }

    void Step2()
    {
        // When MultiAndNonMaster is true the step returns early, so the gatekeeper switch and the
        // height change happen only when it is false.
        if (MonoSingleton<GameManager>.instance.MultiAndNonMaster())
            return;
        GameObject enemy = waypointRoute.GetComponent<EnemyInstantiator>().AssignedEnemy;
        enemy.GetComponent<EnemyDataScript>().SwitchToGatekeeper( 1 );
        // The enemy is lowered by 0.25 units; for example, y 10.0 becomes 9.75.
        enemy.transform.position -= Vector3.up *0.25f; //fix height of his pos
    }

    void Step3()
    {
        Camera.main.GetComponent<CameraController>().InitPosRotRelativeToPlayer();
        // The target alpha of 1 makes the tutorial fully opaque.
        tutorialNoise.SetDesiredAlpha(1);
    }
    
}
