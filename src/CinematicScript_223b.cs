/*
 * Queues one step that turns the player and places Yamiko again at the pose CinematicScript_223a
 * Step2 gave her.
 */
using UnityEngine;
using DG.Tweening;

public class CinematicScript_223b : CinematicScript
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
        
        AddCinematicStep(Step4);
    }

    void Step4()
    {
        // The player moves from x -98.085 to -96.314, and the yaw changes from about 96 to about
        // 357.
        TransformCharacter( player, new Vector3( -96.314f, 3.75436f, 243.0777f ), Quaternion.Euler( 0, 357.4143f, 0 ), true );
        TransformCharacter(yamiko, new Vector3(-95.69f, 3.78f, 244.86f), Quaternion.Euler(0, 186.4434f, 0), true);
    }
}
