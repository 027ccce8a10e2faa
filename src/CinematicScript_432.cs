/*
 * Step0 stops Sora aiming, shrinks its sniper laser to zero thickness and places it. It points the
 * SoraFX leap from Sora's own transform to leapEnd and creates a light arrow if none exists.
 * Step69 disables Sora's behavior, clears its shine and deactivates it.
 */
using UnityEngine;

public class CinematicScript_432 : CinematicScript
{
	public GameObject sora;

	public Transform leapEnd;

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
		AddCinematicStep(Step0);
		AddCinematicStep(Step69);

		Step();
	}

	void Step0() {

		sora.GetComponent<SoraController>().isAiming = false;
		sora.GetComponent<SoraController>().sniperLaser_Mesh.ScaleSniperLaserThickness(0);
		TransformCharacter(sora, new Vector3(-28.111f,56.863f,287.131f), Quaternion.Euler(0,180,0f), true);

		sora.GetComponent<SoraFX>().LeapOrigin = sora.transform;
		sora.GetComponent<SoraFX>().LeapEnd = leapEnd;
		// This check keeps a second arrow from being created.
		if(!sora.GetComponent<SoraFX>().lightArrow)
			sora.GetComponent<SoraFX>().CreateLightArrow();
	}
	

	void Step69()
    {
        sora.GetComponent<SoraController>().eds.DisableBT();
        sora.GetComponent<SoraFX>().SetShine(0f);
        sora.SetActive(false);
	}

}
