/*
 * Puts the player and the raven at fixed world poses, then flies the raven along ravenComingPath,
 * then pauses it and snaps it to another pose. The steps run in the order they are queued: Step1,
 * then Step2, then Step2_1.
 */
using UnityEngine;
using DG.Tweening;

public class CinematicScript_123 : CinematicScript
{
    public GameObject raven;
    Raven ravenScript;
    public SpiritPath ravenComingPath;

    public override void Start()
    {
        base.Start();
        raven = gm.GetRaven();
        ravenScript = raven.GetComponent<Raven>();
    }

    public override void ExecuteScript()
    {
        if (executed)
            return;
        executed = true;

        AddCinematicStep(Step1);
        AddCinematicStep(Step2);
        AddCinematicStep(Step2_1);

        Step();
    }

    void Step1()
    {
        Debug.Log("1");
        // Only the yaw of each rotation is set, so both characters stay upright at these world
        // positions.
        TransformCharacter(player, new Vector3(69.167f, 6.358f, 160.742f), Quaternion.Euler(0, 41.33963f, 0), true);
        TransformCharacter(raven, new Vector3(72.35f, 9.475f, 167.157f), Quaternion.Euler(0f, 180f, 0f), true);
    }

    void Step2()
    {
        Debug.Log("2");
        ravenScript.easeType = ravenComingPath.easeType;
        ravenScript.FlyPath(ravenComingPath.GetPath(), ravenComingPath.pathDuration);
    }

    void Step2_1()
    {
        Debug.Log("2_1");
        // The pause comes before the teleport, so the pose set next is applied after the flight
        // started in Step2 is halted.
        ravenScript.Pause();
        TransformCharacter(raven, new Vector3(71.77737f, 9.571631f, 164.908f), Quaternion.Euler(0f, 203.0843f, 0), true);
    }
}
