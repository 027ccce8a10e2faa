// Stand-in for Unity Standard Assets cinematic effects (UnityStandardAssets.CinematicEffects), written for this game's calls.
using UnityEngine;

namespace UnityStandardAssets.CinematicEffects
{
    // Bloom, DepthOfField and MotionBlur live here only (not in ImageEffects): the game reads the
    // cinematic DepthOfField's focus settings, and a file importing both namespaces needs one of each.

    public class AntiAliasing : MonoBehaviour
    {
        /// <summary>Index of the anti-aliasing method in use (0 = SMAA, 1 = FXAA).</summary>
        public int method { get; set; }
    }

    public class Bloom : MonoBehaviour
    {
    }

    public class MotionBlur : MonoBehaviour
    {
    }

    public class AmbientOcclusion : MonoBehaviour
    {
    }

    public class ScreenSpaceReflection : MonoBehaviour
    {
    }

    public class DepthOfField : MonoBehaviour
    {
        public struct FocusSettings
        {
            /// <summary>When set, the focus plane follows this transform.</summary>
            public Transform transform;
            public float plane;
            public float fStops;
            public float rangeAdjustment;
        }

        public FocusSettings focus = new FocusSettings { plane = 2f, fStops = 5f, rangeAdjustment = 0.9f };
    }

    public class LensAberrations : MonoBehaviour
    {
        public struct VignetteSettings
        {
            public bool enabled;
            public Color color;
            public float blur;
            public float radius;
        }

        public VignetteSettings vignette = new VignetteSettings { enabled = false, color = new Color(0f, 0f, 0f, 1f), blur = 0f, radius = 1f };
    }

    public class TonemappingColorGrading : MonoBehaviour
    {
        public struct BasicsSettings
        {
            public float saturation;
            public float gamma;
        }

        public struct ColorGradingSettings
        {
            public bool enabled;
            public BasicsSettings basics;
        }

        private ColorGradingSettings m_ColorGrading = new ColorGradingSettings
        {
            enabled = false,
            basics = new BasicsSettings { saturation = 1f, gamma = 1f }
        };

        /// <summary>A copy of the grading settings; assign a changed copy back to apply it.</summary>
        public ColorGradingSettings colorGrading
        {
            get { return m_ColorGrading; }
            set { m_ColorGrading = value; }
        }
    }

    public class StylisticFog : MonoBehaviour
    {
        public struct DistanceFogSettings
        {
            public bool enabled;
            public float startDistance;
            public float endDistance;
        }

        public struct ColorSourceSettings
        {
            public Gradient gradient;
        }

        private const int k_GradientSamples = 256;

        public DistanceFogSettings distanceFog = new DistanceFogSettings { enabled = true, startDistance = 0f, endDistance = 100f };
        public ColorSourceSettings distanceColorSource = new ColorSourceSettings { gradient = new Gradient() };

        // The fog colour by distance, baked from the gradient by UpdateProperties.
        private Color[] m_DistanceColors;

        private void OnEnable()
        {
            UpdateProperties();
        }

        /// <summary>Bakes the colour source's gradient into the fog's colour table.</summary>
        public void UpdateProperties()
        {
            if (m_DistanceColors == null)
            {
                m_DistanceColors = new Color[k_GradientSamples];
            }
            Gradient gradient = distanceColorSource.gradient;
            for (int i = 0; i < k_GradientSamples; i++)
            {
                float t = i / (float)(k_GradientSamples - 1);
                m_DistanceColors[i] = gradient != null ? gradient.Evaluate(t) : Color.white;
            }
        }
    }
}
