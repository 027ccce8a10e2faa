/*
 * When its animator state is entered, this has the VR manager check again whether the level can be
 * played and published.
 */
using UnityEngine;

public class VRMenuButtonsChecker : StateMachineBehaviour {

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        MonoSingleton<VRManager>.instance.checkCanPlay();
        MonoSingleton<VRManager>.instance.CheckCanPublish();
    }
}
