/*
 * Makes the Yamiko character appear once when the local player enters, either in place through
 * SetState or at appearTransform through AppearAt, with the chosen state, pose and duration (and
 * emotion for AppearAt). Its own hasTriggerEnter flag blocks repeats until TriggerReset clears it.
 * Leaving turns Yamiko invisible only when disappearOnExit is set and
 * disableWhenConversationFinishes is not.
 */
using UnityEngine;

public class TriggerYamikoApparition : SafeTrigger
{
    private GameObject yamikoGO;
    private Yamiko yamiko;

    public Yamiko.YAMIKO_STATE state = Yamiko.YAMIKO_STATE.BODY;
    public Yamiko.YAMIKO_POSE pose = Yamiko.YAMIKO_POSE.Idle;

    public float duration = 5f;
    private bool hasTriggerEnter = false;
    public bool disableWhenConversationFinishes = true;

    public BlendShapesScript.EMOTION emotion = BlendShapesScript.EMOTION.Normal;
    public bool disappearOnExit = false;
    public Transform appearTransform;

    public override void Start()
    {
        base.Start();
        yamikoGO = GameManager.instance.GetYamiko();
        yamikoGO.SetActive(true);
        yamiko = yamikoGO.GetComponent<Yamiko>();
        typeTrigger = TRIGGER_TARGET.MINE;
        if (disappearOnExit)
        {
            // disappearOnExit overrides any configured duration with 0.
            duration = 0f;
        }
    }


    protected override void DoTriggerEnter(Collider c)
    {
        if (hasTriggered)
        {
            return;
        }
        // hasTriggered is never set here, so this flag alone stops repeated appearances.
        if (hasTriggerEnter)
        {
            return;
        }
        if (!isEnabled)
        {
            return;
        }
        hasTriggerEnter = true;
        ReseteableTriggered();
        
        if (appearTransform == null)
        {
            yamiko.SetState(state, pose, false, duration, disableWhenConversationFinishes);
        }
        else
        {
            yamiko.AppearAt(appearTransform.position, appearTransform.rotation, state, pose, duration, emotion, disableWhenConversationFinishes);
        }
    }

    protected override void DoTriggerExit(Collider c)
    {
        if(!hasTriggerEnter)
        {
            return;
        }
        if(!disappearOnExit)
        {
            return;
        }
        if(disableWhenConversationFinishes)
        {
            return;
        }
        yamiko.SetState(Yamiko.YAMIKO_STATE.INVISIBLE);
    }

    /// <summary>
    /// Empty override, so staying inside does nothing.
    /// </summary>
    protected override void DoTriggerStay(Collider c)
    {
        
    }


    public override void TriggerReset()
    {
        base.TriggerReset();
        hasTriggerEnter = false;
    }
}
