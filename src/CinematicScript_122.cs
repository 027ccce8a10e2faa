/*
 * Runs one step, once per instance, that places the player facing 270 degrees, turns off its
 * CharacterController, and puts the raven object at a fixed spot nearby.
 */
using UnityEngine;
using DG.Tweening;

public class CinematicScript_122 : CinematicScript
{

    public GameObject raven;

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
        Step();
    }

    void Step1()
    {
        TransformCharacter(player, new Vector3(4.877f, -5.430f, 143.564f), Quaternion.Euler(0, 270f, 0), true);
        player.GetComponent<CharacterController>().enabled = false;
        TransformCharacter(raven, new Vector3(2.6747f, -4.4419f, 143.6057f), Quaternion.Euler(0, 180f, 0), true);
    }

}
