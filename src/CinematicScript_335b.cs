/*
 * Plays a scene in which Yamiko appears beside Hikaru and the player leaps away. Start caches the
 * main camera so later steps can reach its CinematicEventManager, so Start must run before
 * ExecuteScript. Step1 resets the global FORCE_HIDDEN_STATE to 0, which CinematicScript_335 set to
 * 1, and hides Yamiko. Steps 12, 13 and 2 only animate and return at once when skipping. The
 * remaining steps place the characters, and Step3 also deactivates Hikaru.
 */
using UnityEngine;

public class CinematicScript_335b : CinematicScript
{
	GameObject cam;
    
	public GameObject yamiko;
	public GameObject hikaru;
    public GameObject particleLauncher;

    // Use this for initialization
    override public void Start() {
		base.Start();
		cam = MonoSingleton<GameManager>.instance.GetMainCamera();
	}

	override public void ExecuteScript() {

		if(executed == true){
			return;
		}
		executed = true;

		//Cinematic Steps
		AddCinematicStep(Step1);
        AddCinematicStep(Step12);
        AddCinematicStep(Step13);
		AddCinematicStep(Step2);
		AddCinematicStep(Step3);
		AddCinematicStep(Step4);
		AddCinematicStep(Step5);

		Step();
	}

	void Step1()
	{
        MonoSingleton<GameData>.instance.global.ARAGAMI_DEBUG.FORCE_HIDDEN_STATE = 0;
        yamiko.GetComponent<Yamiko>().SetState(Yamiko.YAMIKO_STATE.INVISIBLE);
	}

    void Step12()
    {
        if (skipping)
            return;

        TransformCharacter(yamiko, new Vector3(24.33f, 1, -28.76f), Quaternion.Euler(0f, 314.0273f, 0f), true);
        yamiko.GetComponent<Yamiko>().SetState(Yamiko.YAMIKO_STATE.BODY);
        yamiko.GetComponent<Animator>().SetTrigger("b");
        hikaru.GetComponent<Animator>().SetTrigger("b");
    }

    void Step13()
    {
        if (skipping)
            return;

        yamiko.GetComponent<Yamiko>().SetState(Yamiko.YAMIKO_STATE.INVISIBLE);
        player.GetComponent<Animator>().SetTrigger("b");
    }

    void Step2()
    {
        if (skipping)
            return;
        
        player.GetComponent<ShadowSystemsController>().LeapCinematic(new Vector3(20.353f, 1f, -13.50f), new Vector3(0, 0, 0), 0f, string.Empty);
        // Aragami is hidden during the leap and shown again by Step3. When skipping, this hide
        // never happens, and Step3 sets visibility either way.
        cam.GetComponent<CinematicEventManager>().SetAragamiVisible(0);
	}

	void Step3()
    {
        cam.GetComponent<CinematicEventManager>().SetAragamiVisible(1);
		yamiko.GetComponent<Animator>().SetTrigger ("Idle");
		hikaru.SetActive (false);
		// Same spot as the leap target in Step2, so the player ends there even when the leap was
		// skipped.
		TransformCharacter (player, new Vector3 (20.353f, 1f, -13.50f), Quaternion.Euler (0, 180, 0), true);
		if(skipping){
			return;
		}
		player.GetComponent<Animator> ().SetTrigger ("c");
	}

	void Step4(){
		TransformCharacter(yamiko, new Vector3(20.627f, 1f, -15.267f), Quaternion.Euler(0, 0, 0), true);
		yamiko.GetComponent<Yamiko> ().SetState (Yamiko.YAMIKO_STATE.BODY);
	}

	void Step5()
	{
		TransformCharacter(player, new Vector3(20.548f, 1f, -13.27f), Quaternion.Euler(0, 180, 0), true);
        // Only when skipping is the particle launcher set to index 17 and advanced three times.
        if (skipping)
        {
            particleLauncher.GetComponent<ParticleLauncher>().SetIndex(17);
            particleLauncher.GetComponent<ParticleLauncher>().NextParticle();
            particleLauncher.GetComponent<ParticleLauncher>().NextParticle();
            particleLauncher.GetComponent<ParticleLauncher>().NextParticle();
        }
    }

}
