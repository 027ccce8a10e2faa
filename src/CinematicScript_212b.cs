/*
 * Queues one step that places both characters. Yamiko's pose matches CinematicScript_212a Step4,
 * so she stays where she was.
 */
using UnityEngine;
using DG.Tweening;

public class CinematicScript_212b : CinematicScript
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
        // The player at x -0.15 with yaw about 267 faces -x, toward Yamiko at x -1.638.
        TransformCharacter(player, new Vector3(-0.15f, 16.18f, -145.63f), Quaternion.Euler(0, 267.3559f, 0), true);
        TransformCharacter(yamiko, new Vector3(-1.638f, 16.151f, -145.674f), Quaternion.Euler(0, 82.51138f, 0), true);
    }
}
