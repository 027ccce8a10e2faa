/*
 * Plays a four-step cinematic once per instance. The player is placed while yamiko follows
 * cinePath, a character title is shown and then removed, and both are snapped to end positions.
 * Start caches yamiko and its animator; ExecuteScript disables that animator before queuing the
 * steps. Step4 forces the path to complete in the BODY state.
 */
using UnityEngine;
using Pathfinding;
using UnityEngine.UI;
using DG.Tweening;

public class CinematicScript_112 : CinematicScript
{
    GameObject yamiko;
    Animator animYamiko;
    public GameObject characterTitle;

    public SpiritPath cinePath;

    public int timesSkipped = 0;

    public override void Start()
    {
        base.Start();
        yamiko = gm.GetYamiko();
        animYamiko = yamiko.GetComponent<Yamiko>().yamikoAnimator;
    }

    public override void ExecuteScript()
    {
        if (executed == true)
        {
            return;
        }
        executed = true;

        pController.cinematic = false;

        animYamiko.enabled = false;

        AddCinematicStep(Step1);
        AddCinematicStep(Step2);
        AddCinematicStep(Step3);
        AddCinematicStep(Step4);  
        
        
        Step();
    }

    public override void EndScript()
    {
        base.EndScript();
    }

    void Step1()
    {
        TransformCharacter(player, new Vector3(36.08f, 0.02f, 1.76f), Quaternion.Euler(0, 0, 0), true);
        yamiko.GetComponent<Yamiko>().StartPathCine(cinePath);
    }

    void Step2()
    {
        // The title only appears when not skipping; Step3 checks activeSelf, so it deletes the
        // title only if it is showing.
        if (characterTitle && !skipping)
        {
            characterTitle.SetActive(true);
        }
    }

    void Step3()
    {
        if (characterTitle && characterTitle.activeSelf)
        {
            characterTitle.GetComponent<UICharacterTitle>().DeleteUITitle();
        }
    }

    void Step4()
    {
        TransformCharacter(player, new Vector3(36.03414f, 0.04413624f, 1.655037f), Quaternion.Euler(0, 0, 0), true);
        yamiko.GetComponent<Yamiko>().ForceComplete(cinePath, Yamiko.YAMIKO_STATE.BODY);
    }
}
