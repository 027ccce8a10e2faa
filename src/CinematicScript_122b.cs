/*
 * Runs a two-step cinematic that opens a cage and flies the raven along a set path, then gives the
 * player a fixed facing and turns the CharacterController back on. Step1 uses the Raven component
 * that Start caches.
 */
using UnityEngine;
using DG.Tweening;

public class CinematicScript_122b : CinematicScript {
    public GameObject raven;
    Raven ravenScript;
    public SpiritPath ravenPath;
    public GameObject cage;

    public override void Start()
    {
        base.Start();
        // raven is public, but this line overwrites it with the game manager's raven, so any value
        // set in the Inspector is replaced.
        raven = gm.GetRaven();
        ravenScript = raven.GetComponent<Raven>();
    }

    public override void ExecuteScript()
    {
        // The executed flag turns repeated calls into no-ops, so the steps are queued and started
        // only once.
        if (executed)
            return;
        executed = true;

        AddCinematicStep(Step1);
        AddCinematicStep(Step2);

        Step();
    }

    void Step1()
    {
        cage.GetComponent<Animator>().SetTrigger("Open");
        player.GetComponent<Animator>().SetTrigger("Open");

        // The ease type, the points and the duration all come from the same SpiritPath, and the
        // ease type is set before the flight starts.
        ravenScript.easeType = ravenPath.easeType;
        ravenScript.FlyPath(ravenPath.GetPath(), ravenPath.pathDuration);
    }

    void Step2()
    {
        player.transform.rotation = Quaternion.Euler(0, 45, 0);
        player.GetComponent<CharacterController>().enabled = true;

    }
}
