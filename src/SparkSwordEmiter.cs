using UnityEngine;

/// <summary>
/// Sparks off a blade: callEmitSpark bursts sparks at the given distance along the blade, measured
/// from this transform along its local bladeAxis. Animation events of Sora's fight call it for
/// Ryo's sword and Sora's bow.
/// </summary>
public class SparkSwordEmiter : MonoBehaviour
{
    public ParticleSystem sparks;
    public Vector3 bladeAxis = Vector3.up;
    public int sparkCount = 20;

    public void callEmitSpark(float distance)
    {
        sparks.transform.position = transform.position + transform.TransformDirection(bladeAxis.normalized) * distance;
        sparks.Emit(sparkCount);
    }
}
