/*
 * Places the player and Yamiko side by side with zero yaw. Step2 then shows Yamiko as a body and
 * turns the two to face each other without moving them.
 */
using UnityEngine;
using DG.Tweening;

public class CinematicScript_221 : CinematicScript
{
    GameObject yamiko;
    public Transform yamikoPosition;

    public override void Start()
    {
        base.Start();

        // After base.Start, player is reassigned from the game manager.
        player = gm.GetPlayer();
        yamiko = gm.GetYamiko();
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
        TransformCharacter(player, new Vector3(37.63f, 4.496f, 91.406f), Quaternion.Euler(0, 0, 0), true);
        TransformCharacter(yamiko, new Vector3(36.513f, 4.496f, 91.406f), Quaternion.Euler(0, 0, 0), true);
    }

    void Step2()
    {
        yamiko.GetComponent<Yamiko>().SetState(Yamiko.YAMIKO_STATE.BODY);
        // The positions repeat Step1's. The player at yaw -90 faces -x toward Yamiko at x 36.513,
        // and Yamiko at yaw 90 faces +x toward the player at 37.63.
        TransformCharacter(player, new Vector3(37.63f, 4.496f, 91.406f), Quaternion.Euler(0, -90, 0), true);
        TransformCharacter(yamiko, new Vector3(36.513f, 4.496f, 91.406f), Quaternion.Euler(0, 90, 0), true);
    }
}
