/*
 * Prepares a bells handoff. Start hides Yamiko. Step1 turns off the player's bells and puts the
 * player at a fixed pose with the CharacterController off. Step2 attaches the scene's bells object
 * to the player's weapon bone.
 */
using UnityEngine;
using DG.Tweening;

public class CinematicScript_131a : CinematicScript
{
    public GameObject yamiko;
    public GameObject bells;

    public override void Start()
    {
        base.Start();

        yamiko = gm.GetYamiko();
        // Yamiko is made invisible as soon as the component starts, before any step runs.
        yamiko.GetComponent<Yamiko>().SetState(Yamiko.YAMIKO_STATE.INVISIBLE);
    }

    public override void ExecuteScript()
    {
        if (executed)
            return;
        executed = true;

        AddCinematicStep(Step1);
        AddCinematicStep(Step2);

        Step();
    }

    void Step1()
    {
        gm.GetPlayer().GetComponent<PlayerController>().EnableBells(false);
        TransformCharacter(player, new Vector3(86.24f, -12.61f, -76.82f), Quaternion.Euler(0, 180, 0), true);
        // The controller is turned off after the player is placed and stays off here.
        // CinematicScript_131c turns it back on in Step6.
        player.GetComponent<CharacterController>().enabled = false;
    }

    void Step2()
    {
        // With true, the world pose is kept at first, then the local rotation and position below
        // replace it with a fixed offset on the bone.
        bells.transform.SetParent(player.GetComponent<PlayerController>().boneWeapon, true);
        bells.transform.localRotation = Quaternion.Euler(335.0674f, 91.93015f, 168.7626f);
        bells.transform.localPosition = new Vector3(-0.0141f, -0.0082f, -0.0354f);
    }
}
