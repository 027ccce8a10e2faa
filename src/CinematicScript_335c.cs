/*
 * Step1 places Yamiko and the player side by side, then Step2 calls NextLevel. ExecuteScript
 * registers both steps once and calls Step().
 */
using UnityEngine;

public class CinematicScript_335c : CinematicScript
{
	public GameObject yamiko;

	// Use this for initialization
	override public void Start() {
		base.Start();
	}

	override public void ExecuteScript() {
		if(executed == true){
			return;
		}
		executed = true;

		//Cinematic Steps
		AddCinematicStep(Step1);
		AddCinematicStep(Step2);

		Step();
	}

	void Step1()
	{
		TransformCharacter(yamiko, new Vector3(20.353f, 1f, -10.50f), Quaternion.Euler(0, 0, 0), true);
		TransformCharacter(player, new Vector3(21.353f, 1f, -10f), Quaternion.Euler(0, 0, 0), true);
	}

	void Step2()
	{
		NextLevel ();
	}

}
