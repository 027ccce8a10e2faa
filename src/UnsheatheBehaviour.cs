/*
 * Declares a state machine behaviour with no overridden callbacks, so it adds no logic.
 */
using UnityEngine;

public class UnsheatheBehaviour : StateMachineBehaviour {
}
