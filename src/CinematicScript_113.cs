/*
 * Runs a seven-step cinematic once per instance. The player is placed facing one way, then the
 * other, and walks. Its animator is then frozen while depth of field focuses on the sword, and a
 * sheathe animation plays. The sword object is reparented onto the weapon bone, replaced by the
 * player's own sword model (also on the second player in multiplayer) and destroyed. The last step
 * re-enables the CharacterController that Step4 turned off, clears two forced-hidden flags and
 * re-anchors the camera to the player.
 */
using UnityEngine;

public class CinematicScript_113 : CinematicScript
{
    public Transform sword;
    CameraSettings camSettings;
    Animator anim;

    public override void Start()
    {
        base.Start();
        anim = player.GetComponent<Animator>();
        camSettings = gm.GetMainCamera().GetComponent<CameraSettings>();
    }

    public override void ExecuteScript()
    {
        if (executed == true)
        {
            return;
        }
        executed = true;

        // Fetched again in case Start left it null, since Step2 to Step4 use it directly.
        if (anim == null)
        {
            anim = player.GetComponent<Animator>();
        }

        AddCinematicStep(Step1);
        AddCinematicStep(Step2);
        AddCinematicStep(Step3);
        AddCinematicStep(Step4);
        AddCinematicStep(Step5);
        AddCinematicStep(Step6);
        AddCinematicStep(Step7);

        Step();
    }

    void Step1()
    {
        TransformCharacter(player, new Vector3(79f, -2.065f, 26f), Quaternion.Euler(0f, 90, 0f), true);
    }

    void Step2()
    {
        TransformCharacter(player, new Vector3(79f, -2.065f, 26f), Quaternion.Euler(0f, -90, 0f), true);
        anim.SetTrigger("Walk");
    }

    void Step3()
    {
        anim.enabled = false;
        camSettings.SetDOFFocus(sword);
    }

    void Step4()
    {
        anim.enabled = true;
        player.GetComponent<CharacterController>().enabled = false;
        TransformCharacter(player, new Vector3(76.165f, -2.065f, 26.133f), Quaternion.Euler(0.05245458f, 268.7089f, 2.326054f), true);
        anim.SetTrigger("Sheathe");
    }

    public void Step5()
    {
        if (sword)
        {
            Transform tDest = pController.boneWeapon;
            // worldPositionStays is true, but the next three lines overwrite rotation, local
            // position and scale, so the sword ends up exactly on the bone.
            sword.SetParent(tDest, true);
            sword.transform.rotation = tDest.transform.rotation;
            sword.transform.localPosition = Vector3.zero;
            sword.transform.localScale = Vector3.one;
        }
    }

    public void Step6()
    {
        pController.SetSwordVisible(true);

        if (gm.GetIsMultiplayer())
        {
            SwordVisibleOtherAragami();
        }

        if(sword != null)
            Destroy(sword.gameObject);
    }

    public void Step7()
    {
        TransformCharacter(player, new Vector3(77.09f, -2.065f, 26.133f), Quaternion.Euler(0, 90, 0), true);
        player.GetComponent<CharacterController>().enabled = true;
        MonoSingleton<GameData>.instance.global.forceAragamiHiddenVisuals = 0;
        MonoSingleton<GameData>.instance.global.ARAGAMI_DEBUG.FORCE_HIDDEN_STATE = 0;
        Camera.main.GetComponent<CameraController>().InitPosRotRelativeToPlayer();
    }

    public void SwordVisibleOtherAragami()
    {
        // Returns unchanged in single player or when no second player is found, logging a warning
        // in the second case.
        if (!MonoSingleton<GameManager>.instance.GetIsMultiplayer())
        {
            return;
        }

        GameObject aragamiObj = null;
        aragamiObj = MonoSingleton<GameManager>.instance.GetOtherPlayer2P();

        if(!aragamiObj)
        {
            Debug.LogWarning("Cant find Other Aragami");
            return;
        }

        aragamiObj.GetComponent<PlayerController>().SetSwordVisible(true);
    }
}
