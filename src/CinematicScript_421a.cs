/*
 * Start looks up Yamiko through GameManager and hides it. Steps are registered in the order Step1,
 * Step3, Step2, so the names do not give the run order. Step1 stops the emblem's child particle
 * system if one exists and places the player with its CharacterController disabled. Step3 attaches
 * the emblem to the player's weapon bone. Step2 places Yamiko and shows it in the Idle pose.
 */
using UnityEngine;

public class CinematicScript_421a : CinematicScript
{
	public GameObject yamiko;
	public GameObject emblem;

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
		AddCinematicStep(Step3);
		AddCinematicStep(Step2);

		Step();
	}

	void Step1()
	{
        ParticleSystem part = emblem.GetComponentInChildren<ParticleSystem>();
        if (part)
        {
            part.Stop();
        }
        TransformCharacter(player, new Vector3(22.475f, 70.39976f, 319.202f), Quaternion.Euler(0, 0, 0), true);
        // CinematicScript_421b turns this controller back on.
        player.GetComponent<CharacterController>().enabled = false;
    }

    void Step2()
    {
		TransformCharacter(yamiko, new Vector3(21.03f, 70.43476f, 319.65f), Quaternion.Euler(0, 80.531f, 0), true);
		yamiko.GetComponent<Yamiko> ().SetState (Yamiko.YAMIKO_STATE.BODY, Yamiko.YAMIKO_POSE.Idle);
	}
	void Step3()
	{
		emblem.transform.SetParent (player.GetComponent<PlayerController> ().boneWeapon, true);
		emblem.transform.localRotation = Quaternion.Euler (281.321f, 164.7907f, 334.3207f);
		emblem.transform.localPosition = new Vector3 (0.0079f, 0.0066f, -0.0458f);
    }

}
