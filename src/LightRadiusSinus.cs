using UnityEngine;

/// <summary>
/// Makes a light's range breathe: range = original range + amplitude * sin(time * frequency).
/// PointLightScript turns it off while the light is off and enables it again once lit.
/// </summary>
public class LightRadiusSinus : MonoBehaviour
{
    public float amplitude = 0.5f;
    /// <summary>
    /// In radians per second.
    /// </summary>
    public float frequency = 2f;

    Light myLight;
    float originalRange;
    float time;

    void Awake()
    {
        myLight = GetComponent<Light>();
        originalRange = myLight.range;
    }

    void Update()
    {
        time += Time.deltaTime;
        myLight.range = originalRange + amplitude * Mathf.Sin(time * frequency);
    }

    /// <summary>
    /// Stops the breathing and gives the light back its original range.
    /// </summary>
    public void TurnOff()
    {
        enabled = false;
        if (myLight != null)
        {
            myLight.range = originalRange;
        }
    }
}
