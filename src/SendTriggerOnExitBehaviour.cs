/*
 * Sends animator triggers to other clients in multiplayer when the owning copy leaves this state,
 * and optionally when it enters. Both paths use SetTriggerRemote, and remote copies send nothing.
 */
using UnityEngine;

public class SendTriggerOnExitBehaviour : StateMachineBehaviour
{
    public string triggerName;
    public string triggerEnterName;
    /// <summary>
    /// When sendOnEnter is false, entry sends nothing and triggerEnterName is not used.
    /// </summary>
    public bool sendOnEnter;

    public SendTriggerOnExitBehaviour()
    {
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!MonoSingleton<GameManager>.instance.GetIsMultiplayer() || !sendOnEnter)
        {
            return;
        }
        PlayerController pC = animator.GetComponent<PlayerController>();
        if (pC.isMine)
        {
            pC.pView.RPC("SetTriggerRemote", PhotonTargets.Others, new object[] { triggerEnterName });
        }
    }

    /// <summary>
    /// Exit does not depend on sendOnEnter: triggerName is sent on every owner exit in multiplayer.
    /// </summary>
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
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
