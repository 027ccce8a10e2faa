/*
 * A meeting scene. Step1 puts Yamiko in spirit form and places both characters. Step2 makes her a
 * body in Idle3. Step3 freezes the player's Animator and hides both characters through the
 * camera's CinematicEventManager. Step4 undoes this and resets cloth. Step5 moves the player and
 * triggers Dialog. Step6 places Yamiko.
 */
using UnityEngine;
using DG.Tweening;

public class CinematicScript_231 : CinematicScript
{
    GameObject cam;
    GameObject yamiko;

	public override void Start()
    {
        base.Start();
        yamiko = gm.GetYamiko();
        // The main camera is cached here because Steps 3 and 4 reach the CinematicEventManager
        // through it.
        cam = gm.GetMainCamera();
    }
	
	public override void ExecuteScript()
    {
        if (executed)
            return;
        executed = true;

        AddCinematicStep(Step1);
        AddCinematicStep(Step2);
        AddCinematicStep(Step3);
        AddCinematicStep(Step4);
        AddCinematicStep(Step5);
        AddCinematicStep(Step6);

        Step();
    }

    void Step1()
    {
        yamiko.GetComponent<Yamiko>().SetState(Yamiko.YAMIKO_STATE.SPIRIT);
        TransformCharacter(player, new Vector3(209.625f, 65.026f, -118.802f), Quaternion.Euler(0, 333.3138f, 0), true);
        TransformCharacter(yamiko, new Vector3(210.042f, 64.865f, -120.675f), Quaternion.Euler(0, 315.8052f, 0), true);
    }
	
	void Step2()
    {
        yamiko.GetComponent<Yamiko>().SetState(Yamiko.YAMIKO_STATE.BODY, Yamiko.YAMIKO_POSE.Idle3);
    }
	
	void Step3()
    {
        // Step3 turns off the Animator and sets both visibilities to 0. Step4 turns the Animator
        // back on and sets both visibilities to 1.
        player.GetComponent<Animator>().enabled = false;
        cam.GetComponent<CinematicEventManager>().SetYamikoVisible(0);
        cam.GetComponent<CinematicEventManager>().SetAragamiVisible( 0 );
    }
	
	void Step4()
    {
        player.GetComponent<Animator>().enabled = true;
        cam.GetComponent<CinematicEventManager>().SetYamikoVisible(1);
        // Both cloth resets run after the Animator is back on. Yamiko is made visible before the
        // resets and Aragami after them.
        player.GetComponent<PlayerController>().ClothReset();
        yamiko.GetComponent<Yamiko>().ClothReset();
        cam.GetComponent<CinematicEventManager>().SetAragamiVisible( 1 );
    }

    void Step5()
    {
        TransformCharacter( player, new Vector3( 209.3616f, 65.21862f, -116.7159f ), Quaternion.Euler( 0, 228.1063f, 0 ), true );
        // The Dialog trigger is set after the player is moved, so it plays from the new pose.
        player.GetComponent< Animator >().SetTrigger( "Dialog" );
    }
	
	void Step6()
    {
        // Yamiko is moved last, in her own step after the player's Dialog trigger.
        TransformCharacter(yamiko, new Vector3(207.031f, 65.077f, -118.177f), Quaternion.Euler(0, 48.81497f, 0), true);
    }
}
