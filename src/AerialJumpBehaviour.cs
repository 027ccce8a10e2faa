/*
 * Turns the player toward the victim and moves them up and forward at the start of an aerial kill.
 * On enter it plays the aerial kill effects, plays the jump sound for the owner only, and fixes a
 * target rotation. Each update blends toward that rotation over delay seconds and moves the
 * CharacterController by two speeds read from animator floats.
 */
using UnityEngine;
using InControl;
public class AerialJumpBehaviour : StateMachineBehaviour {
  public float incEffect;
  public float effect;
  public Transform player;
  private Quaternion lookTo;
  public GameObject currentVictim;
  private Quaternion previousRotation;
  public float delay = 0.2f;
  public StealthKillData bestKillInfo;
  override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    incEffect = 1.0f / delay;
    effect = 0.0f;
    player = animator.gameObject.transform;
    PlayerController selfStyle = player.GetComponent<PlayerController>();
    player.GetComponent<AssassinationSystemsController>().PlayAerialKillEffects(bestKillInfo);

    if (selfStyle.isMine) {
      selfStyle.m_aragamiAudio.PlayJump();
    }
    previousRotation = player.rotation;
    // Both vectors are flattened to the horizontal plane, so the turn has no pitch toward a victim
    // above or below.
    Vector3 from = player.forward;
    from.y = 0;
    Vector3 to = currentVictim.transform.position - player.position;
    to.y = 0;
    lookTo = player.rotation * Quaternion.FromToRotation(from, to);
  }

  override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    // effect is clamped at 1, so after delay seconds (0.2 by default) the rotation holds at
    // lookTo.
    effect += incEffect * Time.deltaTime;
    if (effect > 1.0f) {
      effect = 1.0f;
    }
    player.rotation = Quaternion.Lerp(previousRotation, lookTo, effect);
    // The animator floats act as speeds. Multiplying by deltaTime turns them into this frame's
    // distance, and the second move goes along the player's current forward.
    animator.gameObject.GetComponent<CharacterController>().Move(new Vector3(0.0f, animator.GetFloat("AerialKillHeightAdjust") * Time.deltaTime, 0.0f));
    animator.gameObject.GetComponent<CharacterController>().Move(player.transform.forward * animator.GetFloat("AerialKillForwardAdjust") * Time.deltaTime);
  }

  override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
  }
}
