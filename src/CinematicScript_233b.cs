/*
 * Finishes the tower scene. ExecuteScript queues four steps once, guarded by executed, and starts
 * them with Step(). Step2 freezes the animators of yamiko and the player, and Step3 unfreezes them
 * and resets the player's cloth. Step9 sends yamiko along cinePath, and Step10 loads the next
 * level.
 */
using UnityEngine;

public class CinematicScript_233b : CinematicScript
{
    GameObject yamiko;
    public SpiritPath cinePath;

    public override void Start()
    {
        base.Start();
        yamiko = GameManager.instance.GetYamiko();
    }

    public override void ExecuteScript()
    {
        if (executed)
            return;

        executed = true;

        /******************************/
        /*         STEP 2             */
        /******************************/
        AddCinematicStep(Step2);

        /******************************/
        /*         STEP 3             */
        /******************************/
        AddCinematicStep(Step3);

        /******************************/
        /*         STEP 9            */
        /******************************/
        AddCinematicStep(Step9);

        /******************************/
        /*         STEP 10            */
        /******************************/
        AddCinematicStep(Step10);
        Step();
    }

    void Step2()
    {
        Debug.Log("Step 2");
        yamiko.GetComponent<Animator>().enabled = false;
        player.GetComponent<Animator>().enabled = false;
    }

    void Step3()
    {
        Debug.Log("Step 3");
        yamiko.GetComponent<Animator>().enabled = true;
        player.GetComponent<Animator>().enabled = true;
        // The cloth is reset after the animator is re-enabled, so the cloth starts again from the
        // restarted pose.
        player.GetComponent<PlayerController>().ClothReset();
    }

    void Step9()
    {
        Debug.Log("Step 9");
        // StartPathCine receives the SpiritPath component itself. It is not given a point list
        // from GetPath().
        yamiko.GetComponent<Yamiko>().StartPathCine(cinePath);
    }

    /// <summary>
    /// This step is queued last, so NextLevel runs only after every other step has run.
    /// </summary>
    void Step10()
    {
        Debug.Log("Step 10");
        NextLevel();
    }
}
