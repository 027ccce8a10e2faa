/*
 * Stages a short scene through the base class's step queue. Start fetches yamiko from GameManager
 * and makes it INVISIBLE before any step runs. ExecuteScript queues three steps once, guarded by
 * executed, and starts them with Step(). The steps stop the medallion's particles and pin the
 * player with its CharacterController off, then give yamiko a body beside the player, then attach
 * the medallion to the player's weapon bone.
 */
using UnityEngine;

public class CinematicScript_232a : CinematicScript
{
    public GameObject yamiko;
    public GameObject medallion;

    public override void Start()
    {
        base.Start();
        yamiko = GameManager.instance.GetYamiko();
        yamiko.GetComponent<Yamiko>().SetState(Yamiko.YAMIKO_STATE.INVISIBLE);
    }

    public override void ExecuteScript()
    {
        if (executed)
            return;

        executed = true;

        /******************************/
        /*         STEP 4             */
        /******************************/
        AddCinematicStep(Step1);

        /******************************/
        /*         STEP 5             */
        /******************************/
        AddCinematicStep(Step2);
        AddCinematicStep(Step3);
        Step();
    }

    void Step1()
    {
        ParticleSystem emitter = medallion.GetComponentInChildren<ParticleSystem>();
        // A Unity object converts to false when it is missing, so a medallion with no child
        // ParticleSystem skips the Stop call.
        if (emitter)
            emitter.Stop();

        TransformCharacter(player, new Vector3(98.6665f, 50.36f, 46.7f), Quaternion.Euler(0.0f, 180.0f, 0.0f));
        // The controller stays off after this scene; within this document, the Step4 of
        // CinematicScript_232b and the Step7 of CinematicScript_232c turn it back on.
        player.GetComponent<CharacterController>().enabled = false;
    }

    void Step2()
    {
        yamiko.GetComponent<Yamiko>().SetState(Yamiko.YAMIKO_STATE.BODY, Yamiko.YAMIKO_POSE.Idle);
        TransformCharacter(yamiko, new Vector3(100.366f, 50.35f, 46.05f), Quaternion.Euler(0.0f, 267.691f, 0.0f));
    }

    void Step3()
    {
        // The local rotation and position are set after SetParent, so they are measured in the
        // boneWeapon's space rather than in world space.
        medallion.transform.SetParent(player.GetComponent<PlayerController>().boneWeapon);
        medallion.transform.localRotation = Quaternion.Euler(281.321f, 164.7907f, 207.1459f);
        medallion.transform.localPosition = new Vector3(0.0079f, 0.0066f, -0.0458f);
    }
}
