/*
 * Declares a component with no members of its own.
 */
using UnityEngine;
using DG.Tweening;

public class DestroyEnabledTweens : MonoBehaviour {
}
