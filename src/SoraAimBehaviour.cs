using UnityEngine;

public class SoraAimBehaviour : StateMachineBehaviour
{
    ArcherController ac = null;

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (!ac)
        {
            // Cached on first update. The Animator's GameObject must carry an ArcherController.
            ac = animator.GetComponent<ArcherController>();
        }

        ac.isAiming = true;//sora always aims while in this state
    }
}
