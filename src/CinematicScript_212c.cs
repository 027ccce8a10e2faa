/*
 * Queues one step that switches Yamiko to her spirit state and destroys the doll that
 * CinematicScript_212a attached to the player's weapon bone.
 */
using UnityEngine;
using DG.Tweening;

public class CinematicScript_212c : CinematicScript
{
    public GameObject yamiko;
    public GameObject doll;
	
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
    }
	
	void Step5()
    {
        yamiko.GetComponent<Yamiko>().SetState(Yamiko.YAMIKO_STATE.SPIRIT);
        Destroy(doll.gameObject);
    }

}
