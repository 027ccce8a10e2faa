/*
 * Start fills the yamiko field from GameManager, and Step5 depends on it. ExecuteScript registers
 * Step4, which shows the dagger again, and Step5, which hides Yamiko and destroys the dagger. It
 * then calls Step().
 */
using UnityEngine;

public class CinematicScript_411c : CinematicScript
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
		AddCinematicStep(Step5);

		Step ();
	}

	void Step4(){
		dagger.SetActive (true);
	}

	void Step5()
	{
		yamiko.GetComponent<Yamiko> ().SetState(Yamiko.YAMIKO_STATE.INVISIBLE);
		Destroy (dagger.gameObject);
	}

}
