/*
 * Plays a three-step scene: Step5 poses the player, turns on the light destroyer and freezes both
 * animators, Step6 unfreezes them and resets cloth, and Step7 hides yamiko, destroys the pendant
 * and re-enables the player's CharacterController. ExecuteScript queues these steps once, guarded
 * by executed, and starts them with Step().
 */
using UnityEngine;

public class CinematicScript_232c : CinematicScript
{
    public GameObject yamiko;
    public GameObject pendant;
    public LightDestroyer2 lightDestroyer;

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
        /*         STEP 6             */
        /******************************/
        AddCinematicStep(Step5);

        /******************************/
        /*         STEP 7             */
        /******************************/
        AddCinematicStep(Step6);

        /******************************/
        /*         STEP 8             */
        /******************************/
        AddCinematicStep(Step7);
        Step();
    }

    void Step5()
    {
        // This is the same pose that the Step4 of CinematicScript_232b sets, position (98.464,
        // 50.347, 46.819) and yaw 90.
        TransformCharacter(player, new Vector3(98.464f, 50.347f, 46.819f), Quaternion.Euler(0.0f, 90.0f, 0.0f));
        player.GetComponent<PlayerController>().ClothReset();
        lightDestroyer.TurnOn();
        // Both animators stay disabled only until Step6, which re-enables them and resets the
        // cloth of both characters.
        yamiko.GetComponent<Animator>().enabled = false;
        player.GetComponent<Animator>().enabled = false;

        // The camera shake is left out when skipping is set, so a skipped scene does not start a
        // shake.
        if (!skipping)
            Camera.main.GetComponent<CameraSettings>().ShakeCamera2(4.0f, 0.1f, 9.0f);
    }

    void Step6()
    {
        yamiko.GetComponent<Animator>().enabled = true;
        player.GetComponent<Animator>().enabled = true;
        player.GetComponent<PlayerController>().ClothReset();
        yamiko.GetComponent<Yamiko>().ClothReset();
    }

    void Step7()
    {
        yamiko.GetComponent<Yamiko>().SetState(Yamiko.YAMIKO_STATE.INVISIBLE);
        // Because pendant is already a GameObject, pendant.gameObject is the same object, and the
        // whole object is destroyed.
        Destroy(pendant.gameObject);
        player.GetComponent<CharacterController>().enabled = true;
    }
}
