/*
 * Component holding a public list of Xft.XWeaponTrail references, no behaviour.
 */
using UnityEngine;
using System.Collections.Generic;
public class KunaiFlying : MonoBehaviour {
  public List<Xft.XWeaponTrail> trails;
}
