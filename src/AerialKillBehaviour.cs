/*
 * Restores the standing posture when the aerial kill state begins. The owner's camera returns to
 * standing distance, the capsule takes the standing height and center, and Crouch is set to 0.
 * During the state, the vertical adjust float keeps moving the controller.
 */
using UnityEngine;
using InControl;
public class AerialKillBehaviour : StateMachineBehaviour {

  override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    CharacterController controller = animator.gameObject.GetComponent<CharacterController>();
    PlayerController playerController = animator.gameObject.GetComponent<PlayerController>();
    CameraController camera = null;
    // Only the owning client adjusts a camera; on other copies camera stays null.
    if(playerController.isMine) {
      camera = playerController.targetCamera.GetComponent<CameraController>();
    }
    if(camera != null) {
      camera.SetDistanceStand();
    }
    controller.height = playerController.standHeight;
    controller.center = new Vector3(playerController.standCenter.x, playerController.standCenter.y, playerController.standCenter.z);
    animator.SetFloat("Crouch", 0f);
  }

  override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    // Move is skipped whenever the CharacterController is disabled.
    if (!animator.gameObject.GetComponent<CharacterController>().enabled) return;
    animator.gameObject.GetComponent<CharacterController>().Move(new Vector3(0.0f, animator.GetFloat("AerialKillHeightAdjust") * Time.deltaTime, 0.0f));
  }
}
