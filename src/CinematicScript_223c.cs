/*
 * Closes the knife scene. Step5 turns the player. Step6 hides Yamiko, destroys the knife and
 * restores the CharacterController. Step7 calls NextLevel.
 */
using UnityEngine;
using DG.Tweening;

public class CinematicScript_223c : CinematicScript
{
    public GameObject yamiko;
    public GameObject knife;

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

        AddCinematicStep(Step5);
        AddCinematicStep(Step6);
        AddCinematicStep(Step7);
    }
	
	void Step5()
    {
        TransformCharacter(player, new Vector3(-96.31457f, 3.769742f, 243.1612f), Quaternion.Euler(0, 112.7315f, 0), true);
    }
	
	void Step6()
    {
        yamiko.GetComponent<Yamiko>().SetState(Yamiko.YAMIKO_STATE.INVISIBLE);
        Destroy(knife.gameObject);
        player.GetComponent<CharacterController>().enabled = true;
    }
    
    void Step7()
    {
        // NextLevel is the last queued step, so it runs after the controller has been turned back
        // on.
        NextLevel();
    }
}
