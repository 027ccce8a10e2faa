/*
 * Step1 repositions Hikaru and disables its behavior. Step2 re-enables the behavior and sets off
 * the fast orb explosion unless one has already started. ExecuteScript registers both steps once
 * and calls Step().
 */
using UnityEngine;

public class CinematicScript_334 : CinematicScript
{
	public GameObject hikaru;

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

        hikaru.GetComponent<EnemyDataScript>().SetPosAndRot(new Vector3(23.03f, 1.029906f, -28.06f), Quaternion.Euler(0, 200, 0));
        hikaru.GetComponent<EnemyDataScript>().DisableBT();

	}

    void Step2()
    {

        hikaru.GetComponent<EnemyDataScript>().EnableBT();

        if (!hikaru.GetComponent<HikaruFXController>().ExplosionStarted())
            hikaru.GetComponent<HikaruFXController>().ExplodeOrbFast();

    }

}
