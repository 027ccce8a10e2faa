/*
 * Handles a doll handoff. Start hides Yamiko. Step1 places the player. Step2 attaches the doll to
 * the weapon bone at a fixed offset and turns on its ragdoll. Step3 moves the player forward.
 * Step4 shows Yamiko as a body. CinematicScript_212c later destroys the doll.
 */
using UnityEngine;
using DG.Tweening;

public class CinematicScript_212a : CinematicScript
{
    public GameObject yamiko;
    public GameObject doll;

    public override void Start()
    {
        base.Start();

        yamiko = gm.GetYamiko();
        yamiko.GetComponent<Yamiko>().SetState(Yamiko.YAMIKO_STATE.INVISIBLE);
    }
	
	public override void ExecuteScript()
    {
        if (executed)
            return;
        executed = true;

        AddCinematicStep(Step1);
        AddCinematicStep(Step2);
        AddCinematicStep(Step3);
        AddCinematicStep(Step4);

        Step();
    }

    void Step1()
    {
        TransformCharacter(player, new Vector3(0.9611f, 16.203f, -145.87f), Quaternion.Euler(0, -10.01559f, 0), true);
    }

    void Step2()
    {
        doll.transform.SetParent(player.GetComponent<PlayerController>().boneWeapon, true);
        doll.transform.localRotation = Quaternion.Euler(330.8795f, 21.65046f, 135.9729f);
        doll.transform.localPosition = new Vector3(-0.02999905f, 0.003004279f, -0.04300679f);
        // A local scale of one makes the doll take on the bone's scale.
        doll.transform.localScale = Vector3.one;

        doll.GetComponent<RagdollEnabler>().EnableRagdoll();
    }

    void Step3()
    {
        // The player moves from z -145.87 to -145, about 0.87 units, while the rotation is kept.
        TransformCharacter(player, new Vector3(1.005f, 16.212f, -145), player.transform.rotation, true);
    }

    void Step4()
    {
        // This pose matches the one CinematicScript_212b Step4 gives Yamiko.
        TransformCharacter(yamiko, new Vector3(-1.638f, 16.151f, -145.674f), Quaternion.Euler(0, 82.51138f, 0), true);
        yamiko.GetComponent<Yamiko>().SetState(Yamiko.YAMIKO_STATE.BODY, Yamiko.YAMIKO_POSE.Idle);
    }
}
