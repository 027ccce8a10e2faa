/*
 * Closes the bells scene. Step5 hides Yamiko, destroys the scene bells, sets the save flag and
 * turns on the player's bells. Step6 restores the CharacterController and enables the next
 * cinematic component.
 */
using UnityEngine;
using DG.Tweening;

public class CinematicScript_131c : CinematicScript
{
    public GameObject yamiko;
    public GameObject bells;
    public GARRINO_Cinematic2 cinematic132;

    public override void Start()
    {
        base.Start();
        yamiko = gm.GetYamiko();
    }

    public override void ExecuteScript()
    {
        if (executed)
            return;
        executed = true;

        AddCinematicStep(Step5);
        AddCinematicStep(Step6);
    }

    void Step5()
    {
        yamiko.GetComponent<Yamiko>().SetState(Yamiko.YAMIKO_STATE.INVISIBLE);
        Destroy(bells.gameObject);
        // The bells are recorded as obtained in the game manager's save data before the player's
        // bells are switched on.
        gm.data.save.bellsObtained = true;
        gm.GetPlayer().GetComponent<PlayerController>().EnableBells(true);
    }

    void Step6()
    {
        player.GetComponent<CharacterController>().enabled = true;
        // Enabling cinematic132 happens only after movement is restored, and it chains into the
        // next cinematic.
        cinematic132.enabled = true;
    }
}
