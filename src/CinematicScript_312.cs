/*
 * Stages a four-step flashback. Step1 poses the player and yamiko, and Step2 gives yamiko a body
 * in the Idle2 pose. Step3 freezes the player's animator and hides both characters through the
 * camera's CinematicEventManager. Step4 shows both again, resets the player's cloth and fires
 * yamiko's "Flashback" trigger. The hiding and showing are paired, 0 in Step3 and 1 in Step4, so
 * Step4 must follow Step3.
 */
using UnityEngine;

public class CinematicScript_312 : CinematicScript
{
    GameObject cam, yamiko;

    public override void Start()
    {
        base.Start();
        yamiko = GameManager.instance.GetYamiko();
        cam = GameManager.instance.GetMainCamera();
    }

    public override void ExecuteScript()
    {
        if (executed)
            return;

        executed = true;

        /******************************/
        /*         STEP 1             */
        /******************************/
        AddCinematicStep(Step1);

        /******************************/
        /*         STEP 2             */
        /******************************/
        AddCinematicStep(Step2);

        /******************************/
        /*         STEP 3             */
        /******************************/
        AddCinematicStep(Step3);

        /******************************/
        /*         STEP 4             */
        /******************************/
        AddCinematicStep(Step4);
        Step();
    }

    void Step1()
    {
        TransformCharacter(player, new Vector3(523.73f, 4.34f, 226.35f), Quaternion.Euler(0.0f, 252.1847f, 0.0f));
        TransformCharacter(yamiko, new Vector3(523.854f, 4.341f, 224.2f), Quaternion.Euler(0.0f, 285.0339f, 0.0f));
    }

    void Step2()
    {
        yamiko.GetComponent<Yamiko>().SetState(Yamiko.YAMIKO_STATE.BODY, Yamiko.YAMIKO_POSE.Idle2);
    }

    void Step3()
    {
        // The player's animator is left disabled after this scene; CinematicScript_312b re-enables
        // it.
        player.GetComponent<Animator>().enabled = false;
        cam.GetComponent<CinematicEventManager>().SetYamikoVisible(0);
        cam.GetComponent<CinematicEventManager>().SetAragamiVisible(0);
    }

    void Step4()
    {
        cam.GetComponent<CinematicEventManager>().SetYamikoVisible(1);
        // The cloth is reset while the player's animator is still disabled from Step3.
        player.GetComponent<PlayerController>().ClothReset();
        yamiko.GetComponent<Animator>().SetTrigger("Flashback");
        cam.GetComponent<CinematicEventManager>().SetAragamiVisible(1);
    }
}
