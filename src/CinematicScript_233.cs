/*
 * Runs a nine-step tower scene. Start caches yamiko and the main camera, and the steps use the
 * camera's CinematicEventManager to toggle the visibility of the two characters. The steps switch
 * the animators of the player and yamiko on and off in a fixed pattern: each freeze is undone by a
 * later step, so the order in ExecuteScript matters. Step1 also turns on lightIndise, hides yamiko
 * and turns the light destroyer off, and Step2 turns on lightTower.
 */
using UnityEngine;

public class CinematicScript_233 : CinematicScript
{
    GameObject cam, yamiko;
    public SpiritPath cinePath;

    public GameObject lightDestroyer;
    public GameObject lightTower;
    public GameObject lightIndise;
    public GameObject moon;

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

        /******************************/
        /*         STEP 5             */
        /******************************/
        AddCinematicStep(Step5);

        /******************************/
        /*         STEP 6             */
        /******************************/
        AddCinematicStep(Step6);

        /******************************/
        /*         STEP 61            */
        /******************************/
        AddCinematicStep(Step61);

        /******************************/
        /*         STEP 7            */
        /******************************/
        AddCinematicStep(Step7);

        /******************************/
        /*         STEP 8            */
        /******************************/
        AddCinematicStep(Step8);
        Step();
    }

    void Step1()
    {
        Debug.Log("Step 1");
        // The player is detached from any parent first, so the TransformCharacter call that
        // follows places the player in world space.
        player.transform.parent = null;
        lightIndise.SetActive(true);
        yamiko.GetComponent<Yamiko>().SetState(Yamiko.YAMIKO_STATE.INVISIBLE);
        TransformCharacter(player, new Vector3(99f, 74.07f, 31.44f), Quaternion.Euler(0.0f, 180.0f, 0.0f));
        yamiko.GetComponent<Animator>().enabled = false;
        TransformCharacter(yamiko, new Vector3(92.924f, 74.07f, 19.299f), Quaternion.Euler(0.0f, 270.0f, 0.0f));
        lightDestroyer.GetComponent<LightDestroyer2>().TurnOff();
    }

    void Step2()
    {
        Debug.Log("Step 2");
        lightTower.SetActive(true);
        // Yamiko's animator was already disabled in Step1. The player's animator is disabled here
        // and re-enabled in Step3, while yamiko's stays off until Step4.
        yamiko.GetComponent<Animator>().enabled = false;
        player.GetComponent<Animator>().enabled = false;
    }

    void Step3()
    {
        Debug.Log("Step 3");
        player.GetComponent<Animator>().enabled = true;
        player.GetComponent<PlayerController>().ClothReset();
    }

    void Step4()
    {
        Debug.Log("Step 4");
        yamiko.GetComponent<Animator>().enabled = true;
        // Yamiko gets its body back only after its animator is re-enabled on the line above, and
        // its cloth is reset once it is visible.
        yamiko.GetComponent<Yamiko>().SetState(Yamiko.YAMIKO_STATE.BODY, Yamiko.YAMIKO_POSE.Idle2);
        yamiko.GetComponent<Yamiko>().ClothReset();
    }

    void Step5()
    {
        Debug.Log("Step 5");
        // The player moves along z in three steps: 19 here, 12 in Step6 and 11.31 in Step7. The x
        // coordinate stays 98.56 and the yaw stays 180.
        TransformCharacter(player, new Vector3(98.56f, 74.07f, 19f), Quaternion.Euler(0.0f, 180.0f, 0.0f));
        player.GetComponent<Animator>().SetTrigger("b");
    }

    void Step6()
    {
        Debug.Log("Step 6");
        TransformCharacter(player, new Vector3(98.56f, 74.07f, 12f), Quaternion.Euler(0.0f, 180.0f, 0.0f));
        player.GetComponent<Animator>().enabled = false;
        // A yaw of 515 degrees is one full turn plus 155 degrees, so yamiko ends up facing 155.
        yamiko.GetComponent<Animator>().SetTrigger("b");
        cam.GetComponent<CinematicEventManager>().SetYamikoVisible(1);
        TransformCharacter(yamiko, new Vector3(95.19f, 74.07f, 17.38f), Quaternion.Euler(0.0f, 515.0f, 0.0f));
    }

    /// <summary>
    /// This step exists only to re-enable the player's animator one step after Step6 disabled it.
    /// </summary>
    void Step61()
    {
        player.GetComponent<Animator>().enabled = true;
    }

    void Step7()
    {
        Debug.Log("Step 7");
        // Both characters are hidden by passing 0 here, and Step8 shows them again by passing 1.
        cam.GetComponent<CinematicEventManager>().SetYamikoVisible(0);
        cam.GetComponent<CinematicEventManager>().SetAragamiVisible(0);
        player.GetComponent<Animator>().enabled = false;
        TransformCharacter(player, new Vector3(98.56f, 74.07f, 11.31f), Quaternion.Euler(0.0f, 180.0f, 0.0f));
    }

    void Step8()
    {
        Debug.Log("Step 7");
        cam.GetComponent<CinematicEventManager>().SetYamikoVisible(1);
        cam.GetComponent<CinematicEventManager>().SetAragamiVisible(1);
    }
}
