using UnityEngine;

public class DeathsBehaviour : StateMachineBehaviour {
    EnemyDataScript eds;
    WarriorController wc;
    bool swordAuraEnabled = true;

    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (!eds)
            eds = animator.GetComponentInParent<EnemyDataScript>();
        if (!wc)
            wc = eds.enemyController as WarriorController;

        if (eds == null) {
            Debug.LogError("EnemyDataScript is null!");
            return;
        }

        // DieSync runs on every peer, before the host-only check below.
        eds.DieSync();
        // Re-armed on each entry so the effects are disabled once per death.
        swordAuraEnabled = true;
    }

    // OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // Clients skip this, and the host's RPC disables their weapon effects.
        if (MonoSingleton<GameManager>.instance.MultiAndNonMaster()) {
            return;
        }
        if (!eds)
            eds = animator.GetComponentInParent<EnemyDataScript>();

        if (eds == null) {
            Debug.LogError("EnemyDataScript is null!");
            return;
        }

        // Disable sword effects
        if (eds.IsWarrior() && stateInfo.normalizedTime > 0.5f && swordAuraEnabled) {
            swordAuraEnabled = false;
            wc.DisableWeaponEffects();
            if (MonoSingleton<GameManager>.instance.GetIsMultiplayer()) {
                wc.pView.RPC("DisableWeaponEffectsRemote", PhotonTargets.Others);
            }
        }

        eds.enemyHeadController.SetIdle();
    }
}
