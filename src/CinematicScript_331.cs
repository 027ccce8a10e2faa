/*
 * Scripts the cinematic that leads into the Hikaru boss fight. ExecuteScript registers its steps
 * once, in the order Step0, Step00, Step1, Step01, Step2, Step3, Step4, Step5, and then calls
 * Step(). Step0 fetches hikaru from the HikaruBossFight singleton into a field that Step2, Step3
 * and Step4 read, so Step0 must stay first. Character placement runs even while skipping, but
 * animator triggers and the leap run only when not skipping.
 */
using UnityEngine;

public class CinematicScript_331 : CinematicScript
{
	GameObject hikaru;

	public GameObject lightBarrier;
	public GameObject colPhysicalAnticastingNoShadow;

	public Transform aragamiTransformEnd;

	// Use this for initialization
	override public void Start() {
		base.Start();
	}

	override public void ExecuteScript() {

		// Once executed is set, later calls return without registering the steps a second time.
		if(executed == true){
			return;
		}
		executed = true;

		//Cinematic Steps
		AddCinematicStep(Step0);
        AddCinematicStep(Step00);
		AddCinematicStep(Step1);

        AddCinematicStep(Step01);

        AddCinematicStep(Step2);
		AddCinematicStep(Step3);
        AddCinematicStep(Step4);
        AddCinematicStep(Step5);

        Step();
	}

	void Step0()
	{
        hikaru = MonoSingleton<HikaruBossFight>.instance.hikaruController.gameObject;
		TransformCharacter(player, new Vector3(25.78f, 6.73f, -54.85f), Quaternion.Euler(0, -4.2143f, 0), true);
		TransformCharacter(hikaru, new Vector3(20.89363f, 1.029906f, -28.39f), Quaternion.Euler(0, 180, 0), true);
        hikaru.GetComponent<EnemyDataScript>().DisableBT();

        colPhysicalAnticastingNoShadow.SetActive(false);         
	}

    void Step00()
    {
		if(!skipping){
			player.GetComponent<Animator>().SetTrigger("c");
		}
    }

    void Step01()
    {

    }

	void Step1(){ 
		TransformCharacter(player, new Vector3(20.481f, 5.75f, -48.63f), Quaternion.Euler(0f,0f,0f), true); 
		if(!skipping){
			player.GetComponent<Animator>().SetTrigger("a");
		}
	}

	void Step2(){
		if(!skipping){
			hikaru.GetComponent<Animator>().SetTrigger("b");		
		}
	}

	void Step3(){
        hikaru.GetComponent<HikaruController>().SwitchSwordToHand();
        hikaru.GetComponent<HikaruController>().EnableLightBubble();         
	}

    void Step4()
    {
		if(!skipping){
			player.GetComponent<ShadowSystemsController>().LeapCinematic(new Vector3(30.81f, 1f, -48.191f), new Vector3(0, 90, 0),0f, string.Empty);
			player.GetComponent<Animator>().SetTrigger("b");
		}
		// The barrier and the fight start sit outside the skipping check, so a skipped cinematic
		// still leaves the fight running.
		lightBarrier.SetActive(true);
        MonoSingleton<HikaruBossFight>.instance.StartBossFight();
    }

	void Step5() {
		TransformCharacter (player, aragamiTransformEnd.position, aragamiTransformEnd.rotation, true);
	}

}
