/*
 * Start builds an attachment point on the player's left lower arm. The cinematic then links the
 * raven onto its coming path, perches it on that point, releases it onto a leaving path, and
 * finally hides it and brings Yamiko in as a body. The anchor is created once in Start and
 * destroyed in Step4, so Step3 has to run before Step4.
 */
using UnityEngine;
using DG.Tweening;

public class CinematicScript_123b : CinematicScript
{
    public GameObject raven;
    GameObject ravenArmPosition;
    public Transform leftLowerArm;
    Raven ravenScript;
    public SpiritPath ravenComingPath;
    public SpiritPath ravenLeavingPath;
    public GameObject SetObjectiveTrigger;

    public override void Start()
    {
        base.Start();
        raven = gm.GetRaven();
        ravenScript = raven.GetComponent<Raven>();

        // If the bone is not assigned in the Inspector, it is searched for by name under the
        // player and returned through the ref argument.
        if (leftLowerArm == null)
            player.transform.FindChildRecursive("aragami:L_lower_arm", ref leftLowerArm);

        // An empty child with a fixed local offset marks where the raven perches. SetParent with
        // true keeps the world pose, but the local values set right after it replace that pose.
        ravenArmPosition = new GameObject();
        ravenArmPosition.transform.SetParent(leftLowerArm, true);
        ravenArmPosition.transform.localRotation = Quaternion.Euler(-81.64029f, -148.4569f, 156.1205f);
        ravenArmPosition.transform.localPosition = new Vector3(-0.1397003f, -0.009494783f, -0.04409987f);
        ravenArmPosition.transform.localScale = Vector3.one;
    }

    public override void ExecuteScript()
    {
        if (executed)
            return;
        executed = true;

        AddCinematicStep(Step2_2);
        AddCinematicStep(Step3);
        AddCinematicStep(Step4);
        AddCinematicStep(Step5);

        Step();
    }

    void Step2_2()
    {
        Debug.Log("2_2");
        ravenScript.easeType = ravenComingPath.easeType;
        // LinkFly takes the whole SpiritPath, whereas FlyPath takes separate points and a
        // duration.
        ravenScript.LinkFly(ravenComingPath);

        // ResumeAragami is reached through the CinematicEventManager on the main camera.
        gm.GetMainCamera().GetComponent<CinematicEventManager>().ResumeAragami();

        TransformCharacter(player, new Vector3(69.48f, 6.381674f, 161.2707f), Quaternion.Euler(0, 40, 0), true);
    }

    void Step3()
    {
        Debug.Log("3");
        // The raven is parented to the anchor with zero local position and unit local scale, so it
        // sits exactly on the anchor and copies the anchor's world rotation.
        raven.transform.SetParent(ravenArmPosition.transform);
        raven.transform.rotation = ravenArmPosition.transform.rotation;
        raven.transform.localPosition = Vector3.zero;
        raven.transform.localScale = Vector3.one;

        // Kills every active DOTween tween whose id is RavenPath, after the raven has been
        // parented.
        DOTween.Kill("RavenPath");
    }

    void Step4()
    {
        Debug.Log("4");
        // The raven is unparented before the anchor is destroyed, because destroying a parent
        // GameObject also destroys its children.
        raven.transform.SetParent(null);
        Destroy(ravenArmPosition);
        // A zero-duration DOLookAt turns the raven at once toward the first point of the leaving
        // path. The Y constraint limits the change to yaw.
        raven.transform.DOLookAt(ravenLeavingPath.GetPath()[0], 0, AxisConstraint.Y);
        ravenScript.FlyPath(ravenLeavingPath.GetPath(), ravenLeavingPath.pathDuration, 0f);
    }

    void Step5()
    {
        Debug.Log("5");
        // The raven is hidden, the objective trigger is switched on, and Yamiko appears as a body
        // at a fixed pose.
        raven.SetActive(false);
        SetObjectiveTrigger.SetActive(true);
        gm.GetYamiko().GetComponent<Yamiko>().SetState(Yamiko.YAMIKO_STATE.BODY);
        TransformCharacter(gm.GetYamiko(), new Vector3(71.309f, 6.436f, 162.49f), Quaternion.Euler(0, 237.3036f, 0), true);
    }
    
}
