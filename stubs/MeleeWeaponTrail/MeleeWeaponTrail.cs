// Stand-in for Melee Weapon Trail (MeleeWeaponTrail), written for this game's calls.
using UnityEngine;

/// <summary>A sword trail that is drawn while Emit is on; nothing is drawn here, the switch is kept.</summary>
public class MeleeWeaponTrail : MonoBehaviour
{
    private bool m_Emit = true;

    public bool Emit
    {
        get { return m_Emit; }
        set { m_Emit = value; }
    }
}
