/*
 * Start looks up Yamiko through GameManager. ExecuteScript registers only Step4, which hides the
 * dagger and places the player and Yamiko. It reuses Yamiko's position and rotation from
 * CinematicScript_411a Step4.
 */
using UnityEngine;

public class CinematicScript_411b : CinematicScript
{
	public GameObject yamiko;
	public GameObject dagger;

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
		dagger.SetActive (false);
		TransformCharacter (player,new Vector3(326.981f, 25.524f, 1288.878f),Quaternion.Euler(0, 280f, 0), true);
		TransformCharacter (yamiko, new Vector3 (324.97f, 25.55939f, 1289.326f), Quaternion.Euler (0, 82.51138f, 0), true);
	}

}
