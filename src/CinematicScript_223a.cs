/*
 * Sets up the knife scene. Start hides Yamiko. Step1 places the player. Step2 shows Yamiko as a
 * body in the Idle pose. Step3 puts the knife on the weapon bone with the same local offset that
 * CinematicScript_222 Step3 uses. CinematicScript_223c Step6 destroys this knife.
 */
using UnityEngine;
using DG.Tweening;

public class CinematicScript_223a : CinematicScript
{
    public GameObject yamiko;
    public GameObject knife;

    public override void Start()
    {
        base.Start();

        yamiko = gm.GetYamiko();
        yamiko.GetComponent<Yamiko>().SetState(Yamiko.YAMIKO_STATE.INVISIBLE);
    }
    
    public override void ExecuteScript()
    {
        if (executed)
            return;
        executed = true;
        
        AddCinematicStep(Step1);
        AddCinematicStep(Step2);
        AddCinematicStep(Step3);

        Step();
    }
    
    void Step1()
    {
        TransformCharacter(player, new Vector3(-98.085f, 3.765f, 243.4f), Quaternion.Euler(0, 96.32034f, 0), true);
    }
	
	void Step2()
    {
        TransformCharacter(yamiko, new Vector3(-95.69f, 3.78f, 244.86f), Quaternion.Euler(0, 186.4434f, 0), true);
        // She is placed before being made visible, so she appears straight at her pose.
        yamiko.GetComponent<Yamiko>().SetState(Yamiko.YAMIKO_STATE.BODY, Yamiko.YAMIKO_POSE.Idle);
    }
	
	void Step3()
    {
        knife.transform.SetParent(player.GetComponent<PlayerController>().boneWeapon, true);
        knife.transform.localRotation = Quaternion.Euler(76.63455f, 141.762f, 128.0847f);
        knife.transform.localPosition = new Vector3(-0.08059144f, 0.04047925f, -0.3425251f);
        // The knife is shown only after its local pose on the bone has been set.
        knife.SetActive(true);
    }
}
