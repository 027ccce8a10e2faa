/*
 * Moves the player onto a victim's kill pose and then fires the aerial kill. On enter it records
 * the start position and rotation. It computes the target pose from the victim's transform
 * combined with bestKillInfo.killTranform. Each update recomputes that target, so a moving victim
 * is followed, and blends toward it. When the blend passes 1 it snaps the rotation, triggers
 * AerialKill, has the owning client kill the victim and plays the kill effects on every copy. The
 * CharacterController is kept disabled while the state runs, and exit enables it again.
 */
using UnityEngine;
using InControl;
using DG.Tweening;
public class AerialIdleBehaviour : StateMachineBehaviour {
  public float incEffect;
  public float effect;
  public Transform player;
  public GameObject playerRef;
  private Quaternion lookTo;
  public GameObject currentVictim;
  private Quaternion previousRotation;
  public StealthKillData bestKillInfo;
  private Vector3 from;
  private Vector3 to;
  public float delay = 0.2f;
  public int killSelector;
  public Constants.KillTypes killType;
  override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    player = animator.gameObject.transform;
    // delay is the blend time in seconds. For example, 0.2 gives 5 per second, so effect goes from
    // 0 to 1 in about 0.2 s.
    incEffect = 1.0f / delay;
    effect = 0.0f;
    previousRotation = player.rotation;
    // currentVictim and bestKillInfo are dereferenced here, so they must be assigned before this
    // state is entered. The kill rotation is relative to the victim's rotation.
    lookTo = currentVictim.transform.rotation * bestKillInfo.killTranform.rotation;
    PlayerController playerController = player.GetComponent<PlayerController>();
    playerController.ChangeToHandRotated();
    // When leaping, the blend starts from teleportLocation. The player is turned straight to the
    // kill rotation, so the later rotation lerp has nothing left to turn.
    if (playerController.leaping) {
      from = playerController.teleportLocation;
      player.rotation = lookTo;
      previousRotation = lookTo;
    } else {
      from = player.position;
    }
    to = currentVictim.transform.TransformPoint(bestKillInfo.killTranform.position);
    if (playerController.isMine) {
      player.GetComponent<CharacterController>().enabled = false;

      playerController.targetCamera.GetComponent<CameraController>().SetLookAtTarget(
        currentVictim.transform.position,
        false,
        1.0f,
        true,
        -1.0f,
        10.0f,
        Ease.InQuad,
        Ease.OutQuad
      );
    }
  }

  override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    player = animator.gameObject.transform;
    PlayerController playerController = player.GetComponent<PlayerController>();
    player.GetComponent<CharacterController>().enabled = false;
    // While leaping, the update only holds the rotation and returns. effect does not advance, so
    // the approach waits until leaping is cleared.
    if (playerController.leaping) {
      player.rotation = lookTo;
      return;
    }
    lookTo = currentVictim.transform.rotation * bestKillInfo.killTranform.rotation;

    to = currentVictim.transform.TransformPoint(bestKillInfo.killTranform.position);

    // This runs on the frame after effect first overshoots 1. Clamping effect to exactly 1 makes
    // both branches false from then on, so the trigger, Die and the effects run once per entry.
    if (effect > 1.0f) {
      player.rotation = lookTo;
      effect = 1.0f;
      animator.SetTrigger("AerialKill");
      if (playerController.isMine) {
        // Die is called only on the owning client; the other copies only play the effects.
        currentVictim.GetComponent<EnemyDataScript>().Die(killSelector, killType, 0.5f);
      }
      player.GetComponent<AssassinationSystemsController>().PlayStealthKillEffects(bestKillInfo);
    } else if (effect != 1.0f) {
      effect += incEffect * Time.deltaTime;
      // Squaring effect eases the position in. At effect 0.5 the player has covered a quarter of
      // the distance while the rotation is halfway.
      player.position = Vector3.Lerp(from, to, effect * effect);
      player.rotation = Quaternion.Lerp(previousRotation, lookTo, effect);
    }
  }

  override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    player.GetComponent<CharacterController>().enabled = true;
  }
}
