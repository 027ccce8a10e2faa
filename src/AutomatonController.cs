/*
 * Tracks which state and transition the animator's base layer is in, and exposes them as hash
 * values. Start checks that the animator has exactly the layers listed in AnimatorLayers, gives
 * every layer above Base full weight, and starts at idleState. Each Update reads the base layer's
 * full path hash. When that hash changes to one registered through AddAutomatonState, it becomes
 * the value GetAutomatonState returns. Transition hashes are sampled only while the base layer is
 * in a transition. The static hashes are full-path names that callers compare those values
 * against.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;

public class AutomatonController : MonoBehaviour {
  
  /// <summary>
  /// Holds the last registered base state entered. Unregistered states never overwrite it, so it
  /// can differ from the animator's current state.
  /// </summary>
  private int m_CurrentState;

  public Animator animator;

  public AnimatorStateInfo currentBaseStateInfo;
  public AnimatorStateInfo previousBaseStateInfo;
  public AnimatorStateInfo currentDecoyStateInfo;
  public AnimatorStateInfo previousDecoyStateInfo;

  public int currentBaseState;
  public int previousBaseState;

  public int currentDecoyState;
  public int previousDecoyState;

  public AnimatorTransitionInfo currentBaseTransitionInfo;
  public int currentBaseTransition;
  public int previousBaseTransition;

  public int currentDecoyTransition;
  public int previousDecoyTransition;

  /// <summary>
  /// Keyed by full path hash. Update only calls ContainsKey on it to decide whether a state change
  /// counts.
  /// </summary>
  private Dictionary<int, Action> m_StateMap = new Dictionary<int, Action>();

  public float animSpeed = 1.0f;

  /// <summary>
  /// The values are animator layer indices, so their order must match the controller's layer list.
  /// Length (8) is the expected layer count.
  /// </summary>
  public enum AnimatorLayers {
    Base,
    Decoy,
    Turn,
    TurnLegs,
    Kill,
    ShadowPower,
    RightCover,
    LeftCover,
    Length
  }

  /// <summary>
  /// fullPathHash values for comparison with currentBaseState and GetAutomatonState. A hash matches
  /// only if the path string is exactly the animator's path.
  /// </summary>
  static public int idleState = Animator.StringToHash("Base Layer.Locomotion.Idles.Idle");
  static public int inactiveState = Animator.StringToHash("Base Layer.Locomotion.Idles.IdleInactive");
  static public int rebornState = Animator.StringToHash("Base Layer.Locomotion.Idles.RebornCG");
  static public int rechargeState = Animator.StringToHash("Base Layer.Locomotion.Idles.RechargeCG");
  static public int idleCGState = Animator.StringToHash("Base Layer.Locomotion.Idles.IdleCG");

  static public int doorCGState = Animator.StringToHash("Base Layer.Locomotion.Idles.DoorCG");

  static public int walkState = Animator.StringToHash("Base Layer.Locomotion.Walk");

  static public int summonState = Animator.StringToHash("Base Layer.SummonRaven");
  static public int deathState = Animator.StringToHash("Base Layer.Death");
  static public int jumpState = Animator.StringToHash("Base Layer.Jump");

  static public int accelerateState = Animator.StringToHash("Base Layer.Locomotion.Run.Accelerate");
  static public int runState = Animator.StringToHash("Base Layer.Locomotion.Run.Run");
  static public int brakeState = Animator.StringToHash("Base Layer.Locomotion.Run.Brake");

  static public int idleDecoyState = Animator.StringToHash("Decoy Layer.Idle");
  static public int decoyState = Animator.StringToHash("Decoy Layer.Decoy");

  static public int fallingState = Animator.StringToHash("Base Layer.Locomotion.Fall.Falling");
  static public int leapWallState = Animator.StringToHash("Base Layer.Locomotion.Fall.LeapWall");
  static public int landState = Animator.StringToHash("Base Layer.Locomotion.Fall.Land");

  static public int idleShadowPowerState = Animator.StringToHash("ShadowPower Layer.Idle");
  static public int choosingShadowPowerState = Animator.StringToHash("ShadowPower Layer.ChoosingShadowPower");

  // State transition IDs
  static public int landToIdle = Animator.StringToHash("Base Layer.Fall.Land -> Base Layer.Idles.Idle");
  /// <summary>
  /// Transition hashes built from "source -&gt; destination" names, for comparison with
  /// GetAutomatonTransition.
  /// </summary>
  static public int landToWalk = Animator.StringToHash("Base Layer.Fall.Land -> Base Layer.Walk");
  static public int landToAccelerate = Animator.StringToHash("Base Layer.Fall.Land -> Base Layer.Run.Accelerate");

  static public int anyToFalling = Animator.StringToHash("AnyState -> Base Layer.Fall.Falling");
  static public int anyToLand = Animator.StringToHash("AnyState -> Base Layer.Fall.Land");

  static public int idleToWalk = Animator.StringToHash("Base Layer.Idles.Idle -> Base Layer.Walk");
  static public int walkToIdle = Animator.StringToHash("Base Layer.Walk -> Base Layer.Idles.Idle");

  static public int idleToAccelerate = Animator.StringToHash("Base Layer.Idles.Idle -> Base Layer.Run.Accelerate");
  static public int inactiveToAccelerate = Animator.StringToHash("Base Layer.Idles.IdleInactive -> Base Layer.Run.Accelerate");
  static public int walkToAccelerate = Animator.StringToHash("Base Layer.Walk -> Base Layer.Run.Accelerate");

  static public int jumpToAerialIdle = Animator.StringToHash("Base Layer.Kills.AerialKills.AerialJump -> Base Layer.Kills.AerialKills.AerialIdle");

  static public int idleTochoosingShadowPower = Animator.StringToHash("ShadowPower Layer.Idle -> ShadowPower Layer.ChoosingShadowPower");
  static public int choosingShadowPowerToIdle = Animator.StringToHash("ShadowPower Layer.ChoosingShadowPower -> ShadowPower Layer.Idle");


  // Use this for initialization
  void Awake() {
    // Cached here so Start and Update can use it; an Animator must be on the same object.
    animator = GetComponent<Animator>();
  }

  // Use this for initialization
  void Start() {
    // The weights are set only when the layer count matches exactly. Otherwise an error is logged
    // and the weights stay as the controller defines them.
    if (animator.layerCount == (int)AnimatorLayers.Length) {
      animator.SetLayerWeight((int)AnimatorLayers.Decoy, 1);
      animator.SetLayerWeight((int)AnimatorLayers.Turn, 1);
      animator.SetLayerWeight((int)AnimatorLayers.TurnLegs, 1);
      animator.SetLayerWeight((int)AnimatorLayers.Kill, 1);
      animator.SetLayerWeight((int)AnimatorLayers.ShadowPower, 1);
      animator.SetLayerWeight((int)AnimatorLayers.RightCover, 1);
      animator.SetLayerWeight((int)AnimatorLayers.LeftCover, 1);
    } else {
      Debug.LogError("Check Player Layers.");
    }
    // This is the starting value before Update sees any registered state; idleState does not need
    // to be registered for it.
    SetAutomatonState(AutomatonController.idleState);
  }

  // Update is called once per frame
  void Update() {
    // previousBaseState holds last frame's hash, so the check below passes only on the first frame
    // of a new state.
    previousBaseState = currentBaseState;
    currentBaseStateInfo = animator.GetCurrentAnimatorStateInfo((int)AnimatorLayers.Base);
    currentBaseState = currentBaseStateInfo.fullPathHash;

    if (previousBaseState != currentBaseState && m_StateMap.ContainsKey(currentBaseState)) {
      SetAutomatonState(currentBaseState);
    }

    // Outside transitions these keep the last transition's values, so GetAutomatonTransition keeps
    // returning that hash after the transition ends. It is 0 before the first transition.
    if (animator.IsInTransition((int)AnimatorLayers.Base)) {
      previousBaseTransition = currentBaseTransition;
      currentBaseTransitionInfo = animator.GetAnimatorTransitionInfo((int)AnimatorLayers.Base);
      currentBaseTransition = currentBaseTransitionInfo.fullPathHash;
    }
  }

  public void SetAutomatonState(int state) {
    m_CurrentState = state;
  }


  public void AddAutomatonState(int state, Action stateHandler) {
    // A duplicate is logged, but the new handler still replaces the old one.
    if (m_StateMap.ContainsKey(state)) {
      Debug.LogError("AddAutomatonState: State " + state + " already exist.");
    }
    m_StateMap[state] = stateHandler;
  }

  public int GetAutomatonState() {
    return m_CurrentState;
  }

  public int GetAutomatonTransition() {
    return currentBaseTransition;
  }

  public AnimatorTransitionInfo GetAutomatonTransitionInfo() {
    return currentBaseTransitionInfo;
  }
}
