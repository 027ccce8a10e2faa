/*
 * Lets a silent kill chain into a second kill. While the MultiKill bool is set, each update looks
 * for a base-kill victim. The first victim found puts the owner's camera into reflex mode and is
 * stored in targetEnemies[1], and a later Assassinate press starts the multi-kill. When MultiKill
 * turns off, reflex mode and slot 1 are reset.
 */
using UnityEngine;
using InControl;
public class SilentKillBehaviour : StateMachineBehaviour {
  /// <summary>
  /// Both flags persist across updates and are reset on exit, so each entry starts with them false.
  /// </summary>
  public bool multiKill = false;
  public bool reflexMode = false;

  override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    animator.SetBool("MultiKill", false);
  }

  override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    if (animator.GetBool("MultiKill")) {
      AssassinationSystemsController assassinationSystem = animator.GetComponent<AssassinationSystemsController>();
      AssassinationSystemsController.VictimInfo vInfo = new AssassinationSystemsController.VictimInfo();
      // The victim is looked up again each frame. The one passed to StartMultiKill is whoever is
      // found on the frame of the press, not necessarily the one the camera was given.
      assassinationSystem.getBaseKillVictim(ref vInfo, assassinationSystem.playerController.boneEyes.position, false, true);
      GameObject gameObjectRef = vInfo.victim;
      if (gameObjectRef) {
        if (!reflexMode) {
          if(animator.GetComponent<PlayerController>().isMine) {
            CameraController mainCamera = animator.GetComponent<PlayerController>().targetCamera.GetComponent<CameraController>();
            mainCamera.ActivateReflexMode(gameObjectRef.transform, 1.0f);
            // reflexMode is set only on the owner. On other copies it stays false, so this branch
            // repeats and rewrites slot 1 every frame.
            reflexMode = true;
          }
          AssassinationSystemsController.VictimInfo vi = new AssassinationSystemsController.VictimInfo();
          vi.victim = gameObjectRef.gameObject;
          vi.killType = Constants.KillTypes.Base;
          assassinationSystem.targetEnemies[1] = vi;
        } else {
          // multiKill limits this to one StartMultiKill per entry.
          if (!multiKill && MonoSingleton<GameManager>.instance.playerInput.Assassinate.WasPressed) {
            Debug.Log("MultiKill victim: " + gameObjectRef + " location " + animator.transform.position);
            animator.GetComponent<AssassinationSystemsController>().StartMultiKill(animator.transform.position, gameObjectRef);
            multiKill = true;
          }
        }
      }
    } else {
      if (reflexMode) {
        if(animator.GetComponent<PlayerController>().isMine) {
          CameraController mainCamera = animator.GetComponent<PlayerController>().targetCamera.GetComponent<CameraController>();
          mainCamera.DisableReflexMode();
          reflexMode = false;
        }
        // This is reached only where reflexMode was set, so only the owner clears slot 1 here.
        AssassinationSystemsController.VictimInfo vi = new AssassinationSystemsController.VictimInfo();
        animator.GetComponent<AssassinationSystemsController>().targetEnemies[1] = vi;
      }
    }
  }

  override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    multiKill = false;
    reflexMode = false;
    animator.SetBool("MultiKill", false);
  }
}
