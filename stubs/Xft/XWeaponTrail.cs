// Stand-in for X-WeaponTrail (Xft), written for this game's calls.
using UnityEngine;

namespace Xft
{
    /// <summary>
    /// A weapon trail that holds for fadeDelay seconds and then fades out over Fadetime seconds.
    /// Nothing is drawn; the settings are kept.
    /// </summary>
    public class XWeaponTrail : MonoBehaviour
    {
        public float Fadetime = 1f;
        public float fadeDelay;
    }
}
