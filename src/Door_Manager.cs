/*
 * Defines an empty MonoBehaviour with no fields or behaviour.
 */
using UnityEngine;

public class Door_Manager : MonoBehaviour {
}
