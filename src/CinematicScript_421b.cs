/*
 * Start looks up Yamiko through GameManager. The only registered step re-enables the player's
 * CharacterController, which CinematicScript_421a disabled. It places the player 0.2 units lower
 * than that script did, facing 270 degrees, and hides the emblem.
 */
using UnityEngine;

public class CinematicScript_421b : CinematicScript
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
		AddCinematicStep(Step4);
	}

	void Step4(){
        player.GetComponent<CharacterController>().enabled = true;
        TransformCharacter(player, new Vector3(22.475f, 70.19976f, 319.202f), Quaternion.Euler(0, 270f, 0), true);
		emblem.SetActive (false);
	}

}
