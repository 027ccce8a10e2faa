/*
 * Runs a four-step cinematic once per instance. The player and yamiko are placed (yamiko at an
 * inspector-set transform), and yamiko switches to its BODY state. The player's animator is then
 * disabled and both characters hidden, and the last step makes both visible again.
 */
using UnityEngine;
using DG.Tweening;

public class CinematicScript_121 : CinematicScript
{
    GameObject cam;
    GameObject yamiko;
    public Transform yamikoPosition;

    // Use this for initialization
    public override void Start()
    {
        base.Start();
        // Player, yamiko and the main camera are taken from gm after base.Start; the steps reach
        // the CinematicEventManager through cam.
        player = gm.GetPlayer();
        yamiko = gm.GetYamiko();
        cam = gm.GetMainCamera();
    }


    public override void ExecuteScript()
    {
        if(executed == true)
        {
            return;
        }
        executed = true;

        AddCinematicStep(Step1);
        AddCinematicStep(Step2);
        AddCinematicStep(Step3);
        AddCinematicStep(Step4);

        Step();
    }

    void Step1()
    {
        TransformCharacter(player, new Vector3(37.85f, 2.45f, 8.2f), Quaternion.Euler(0.0f, -135.0f, 0.0f), true);
        TransformCharacter(yamiko, yamikoPosition.position, yamikoPosition.rotation, true);
    }

    void Step2()
    {
        yamiko.GetComponent<Yamiko>().SetState(Yamiko.YAMIKO_STATE.BODY);
    }

    void Step3()
    {   
        player.GetComponent<Animator>().enabled = false;
        cam.GetComponent<CinematicEventManager>().SetYamikoVisible(0);
        cam.GetComponent<CinematicEventManager>().SetAragamiVisible(0);
    }

    void Step4()
    {
        cam.GetComponent<CinematicEventManager>().SetYamikoVisible(1);
        cam.GetComponent<CinematicEventManager>().SetAragamiVisible(1);
    }
}
