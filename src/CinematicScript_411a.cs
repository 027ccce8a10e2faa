/*
 * Start looks up Yamiko through GameManager, overwriting any value set on the yamiko field, and
 * hides it as soon as the object starts. ExecuteScript registers Step1, Step2 and Step4 once and
 * calls Step(). These steps place the player, attach the dagger to the player's weapon bone, and
 * then place Yamiko and show it in the Idle pose.
 */
using UnityEngine;

public class CinematicScript_411a : CinematicScript
{
	public GameObject yamiko;
	public GameObject dagger;

	// Use this for initialization
	override public void Start() {
		base.Start();
		yamiko = MonoSingleton<GameManager>.instance.GetYamiko ();
		yamiko.GetComponent<Yamiko> ().SetState (Yamiko.YAMIKO_STATE.INVISIBLE);
	}

	override public void ExecuteScript() {

		if(executed == true){
			return;
		}
		executed = true;

		//Cinematic Steps
		AddCinematicStep(Step1);
		AddCinematicStep(Step2);
		AddCinematicStep(Step4);

		Step();
	}

	void Step1()
    {
		TransformCharacter(player, new Vector3(326.89f, 25.524f, 1288.942f), Quaternion.Euler(0, 0, 0), true);

	}

	void Step2()
    {
		// Passing true keeps the dagger's world pose while reparenting, but the local values set
		// next replace it. They pin the dagger to the bone and reset its scale to one.
		dagger.transform.SetParent (player.GetComponent<PlayerController> ().boneWeapon, true);
		dagger.transform.localRotation = Quaternion.Euler (0, 0, 320);
		dagger.transform.localPosition = new Vector3 (0, 0, 0.085f);
		dagger.transform.localScale = Vector3.one;
	}

	void Step3()
	{
		TransformCharacter (player,new Vector3(326.981f, 25.524f, 1288.878f),player.transform.rotation, true);
	}

	void Step4(){
		TransformCharacter (yamiko, new Vector3 (324.97f, 25.55939f, 1289.326f), Quaternion.Euler (0, 82.51138f, 0), true);
		yamiko.GetComponent<Yamiko> ().SetState (Yamiko.YAMIKO_STATE.BODY, Yamiko.YAMIKO_POSE.Idle);
	}

}
