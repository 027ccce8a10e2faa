// Stand-in for Unity Standard Assets image effects (UnityStandardAssets.ImageEffects), written for this game's calls.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    /// <summary>Sun shafts from the sun transform's screen position; the settings are kept, nothing is drawn.</summary>
    public class SunShafts : MonoBehaviour
    {
        public enum SunShaftsResolution
        {
            Low,
            Normal,
            High
        }

        public enum ShaftsScreenBlendMode
        {
            Screen,
            Add
        }

        public SunShaftsResolution resolution = SunShaftsResolution.Normal;
        public ShaftsScreenBlendMode screenBlendMode = ShaftsScreenBlendMode.Screen;
        public Transform sunTransform;
        public int radialBlurIterations = 2;
        public Color sunColor = Color.white;
        public float sunShaftBlurRadius = 2.5f;
        public float sunShaftIntensity = 1.15f;
        public float maxRadius = 0.75f;
    }

    /// <summary>A full-screen blur; only its enabled state matters here.</summary>
    public class BlurOptimized : MonoBehaviour
    {
    }
}
