/*
 * Registers one step, once per instance, which calls NextLevel. Start fetches Yamiko from
 * GameManager.
 */
using UnityEngine;

public class CinematicScript_421c : CinematicScript
{
	public GameObject yamiko;
	public GameObject emblem;

	// Use this for initialization
	override public void Start() {
		base.Start();
		yamiko = MonoSingleton<GameManager>.instance.GetYamiko ();

	}

	override public void ExecuteScript() {
		if(executed == true){
			return;
		}
		executed = true;

		//Cinematic Steps
		AddCinematicStep(Step5);
	}
	void Step5()
	{
		NextLevel();
	}

}
