using UnityEngine;

public class AudioObjectAnimations : MonoBehaviour
{

    /// <summary>
    /// Turns bamboo-fountain animation event names into audio events posted on this object;
    /// FountainHit1, FountainHit2 and FountainWater each map to one path, and any other name posts
    /// nothing.
    /// </summary>
    public void BambooFountain(string animEventName)
    {
        if (animEventName == "FountainHit1")
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Environment/Water/BambooFountain/Hit/1", gameObject);
        }

        if (animEventName == "FountainHit2")
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Environment/Water/BambooFountain/Hit/2", gameObject);
        }

        if (animEventName == "FountainWater")
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Environment/Water/BambooFountain/Water", gameObject);
        }
    }
}
