/*
 * Queues one step that turns the player's CharacterController back on, poses the player and
 * yamiko, and hides the medallion; ExecuteScript makes no Step() call here.
 */
using UnityEngine;

public class CinematicScript_232b : CinematicScript
{
    public GameObject yamiko;
    public GameObject medallion;

    public override void Start()
    {
        base.Start();
        yamiko = GameManager.instance.GetYamiko();
    }

    public override void ExecuteScript()
    {
        if (executed)
            return;

        executed = true;

        /******************************/
        /*         STEP 7             */
        /******************************/
        AddCinematicStep(Step4);
    }

    void Step4()
    {
        player.GetComponent<CharacterController>().enabled = true;

        TransformCharacter(player, new Vector3(98.464f, 50.347f, 46.819f), Quaternion.Euler(0.0f, 90.0f, 0.0f));
        // Yamiko gets the same position and yaw, 267.691, that the Step2 of CinematicScript_232a
        // gave it, so this step does not visibly move it.
        TransformCharacter(yamiko, new Vector3(100.366f, 50.35f, 46.05f), Quaternion.Euler(0.0f, 267.691f, 0.0f));
        medallion.SetActive(false);
    }
}
