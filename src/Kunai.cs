/*
 * Component holding one public GameObject reference and no behaviour.
 */
using UnityEngine;
public class Kunai : MonoBehaviour {
  public GameObject kunaiGameObject;
}
