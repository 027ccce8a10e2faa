/*
 * Mirrors this state's entry to other clients. In multiplayer, the owning copy sends
 * SetTriggerRemote with triggerName. Remote copies send nothing, so the trigger goes out once per
 * entry, from the owner.
 */
using UnityEngine;

public class SendTriggerOnEnter : StateMachineBehaviour
{
    public string triggerName;

    public SendTriggerOnEnter()
    {
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!MonoSingleton<GameManager>.instance.GetIsMultiplayer())
        {
            return;
        }
        PlayerController pC = animator.GetComponent<PlayerController>();
        if (pC.isMine)
        {
            pC.pView.RPC("SetTriggerRemote", PhotonTargets.Others, new object[] { triggerName });
        }
    }
}
