/*
 * Queues two steps without calling Step. The first places Yamiko as a body in the Idle pose; the
 * second places the player facing her.
 */
using UnityEngine;
using DG.Tweening;

public class CinematicScript_131b : CinematicScript
{
    public GameObject yamiko;

    public override void Start()
    {
        base.Start();
        yamiko = gm.GetYamiko();
    }

    public override void ExecuteScript()
    {
        if (executed)
            return;
        executed = true;

        AddCinematicStep(Step3);
        AddCinematicStep(Step4);
    }

    void Step3()
    {
        TransformCharacter(yamiko, new Vector3(88.48f, -12.56f, -77.194f), Quaternion.Euler(0, 268.4538f, 0), true);
        yamiko.GetComponent<Yamiko>().SetState(Yamiko.YAMIKO_STATE.BODY, Yamiko.YAMIKO_POSE.Idle);
    }

    void Step4()
    {
        // The player stands at x 87 with yaw 90 and faces +x, toward Yamiko at x 88.48. She has
        // yaw about 268, so she faces back toward -x.
        TransformCharacter(player, new Vector3(87f, -12.61f, -77.194f), Quaternion.Euler(0, 90, 0), true);
    }
}
