/*
 * A knife throw followed by a leap. Step1 stops the knife's particles, places the player with the
 * controller off, and puts knife2 on the kunai bone. Step2 and Step5 slow time to 0.25 and back to
 * 1. Step3 moves the knife to the weapon bone. Step4 drops knife2 at a fixed world pose. Step6
 * hides the knife and leaps. Step7 plays the leap and switches level objects.
 */
using UnityEngine;
using DG.Tweening;

public class CinematicScript_222 : CinematicScript
{
    public GameObject knife;
    public GameObject knife2;
    public GameObject lightBarrier;
    public GameObject endOfLevelCollider;
    public GameObject setObjective;
    public GameObject finalCinematic;

    public override void Start()
    {
        base.Start();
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
        AddCinematicStep(Step7);

        Step();
    }

    void Step1()
    {
        // GetComponentInChildren returns one ParticleSystem from the knife or its children, so
        // only that one is stopped.
        ParticleSystem particle = knife.GetComponentInChildren<ParticleSystem>();
        particle.Stop();

        // The transform is set directly, not through TransformCharacter, and the
        // CharacterController is then turned off.
        player.transform.position = new Vector3(37.674f, 10.735f, 150.650f);
        player.transform.rotation = Quaternion.Euler(0, 270, 0);
        player.GetComponent<CharacterController>().enabled = false;

        knife2.transform.SetParent(player.GetComponent<PlayerController>().boneKunai, true);
        knife2.transform.localRotation = Quaternion.Euler(15.43282f, 81.32156f, 268.9285f);
        knife2.transform.localPosition = new Vector3(-0.04099752f, 0.009006086f, 0.2519999f);
        // knife2 is activated only after its local pose on the bone has been set.
        knife2.SetActive(true);
    }
    
    void Step2()
    {
        // Goes from the current Time.timeScale toward 0.25. Step5 makes the matching call back to
        // 1f, so adding steps between them makes the slow motion last longer.
        gm.AnimateTimeScale(Time.timeScale, 0.25f, 0.001f, Ease.OutCubic);
    }

    void Step3()
    {
        knife.transform.SetParent(player.GetComponent<PlayerController>().boneWeapon, true);
        knife.transform.localRotation = Quaternion.Euler(76.63455f, 141.762f, 128.0847f);
        knife.transform.localPosition = new Vector3(-0.08059144f, 0.04047925f, -0.3425251f);
    }

    void Step4()
    {
        // knife2 is detached, and its world rotation and position are then set directly.
        knife2.transform.SetParent(null);
        knife2.transform.rotation = Quaternion.Euler(354.7117f, 91.10467f, 359.9861f);
        knife2.transform.position = new Vector3(36.2178f, 10.7082f, 150.6649f);
    }

    void Step5()
    {
        gm.AnimateTimeScale(Time.timeScale, 1f, 0.001f, Ease.OutCubic);
    }

    void Step6()
    {
        knife.SetActive(false);
        // The teleport type is set to Ground before Leap is called with the fixed target point.
        player.GetComponent<PlayerController>().teleportType = PlayerController.TeleportType.Ground;
        player.GetComponent<ShadowSystemsController>().Leap(new Vector3(32.711f, 4.255f, 147.595f));
    }

    void Step7()
    {
        player.GetComponent<Animator>().SetTrigger("Leap");
        // The light barrier is turned on, the end-of-level collider is turned off, and the
        // objective and final cinematic objects are activated.
        lightBarrier.SetActive(true);
        endOfLevelCollider.SetActive(false);
        setObjective.SetActive(true);
        finalCinematic.SetActive(true);
    }
}
