using UnityEngine;

public class VRAutoScrollItemPanel : StateMachineBehaviour 
{
    bool done = false;
    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Reset on every entry, so AutoScroll runs once each time the state is entered.
        done = false;
    }

    // OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!done)
        {
            AnimatorStateInfo animatorStateInfo = animator.GetCurrentAnimatorStateInfo(0);
            // normalizedTime above 1 means the clip has played through once. Layer 0 is checked
            // whatever layer this behaviour sits on.
            if (animatorStateInfo.normalizedTime > 1 && !animator.IsInTransition(0))
            {
                MonoSingleton<VRManager>.instance.subCategoriesController.AutoScroll();
                done = true;
            }
        }

    }
}
