using UnityEngine;
/// <summary>
/// Class to Play an audio with the AudioManager
/// </summary>
public class AudioCollisionScript : MonoBehaviour
{

    int                 layerMask;      // Layers where the collider can collide and play the sound audio;
    public string       AudioEventID = string.Empty;      // Audio event id to play
    float forceNeeded = 0.1f;

    // Use this for initialization
    void Start ()
    {
        layerMask = GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.NAVIGATION);
    }

    void OnCollisionEnter(Collision c)
    {
        int colliderLayer = c.gameObject.layer;
        // Contacts slower than forceNeeded play nothing, so gentle touches stay silent.
        if (c.relativeVelocity.magnitude < forceNeeded)
        {
            return;
        }

        // The bit test passes only when the other object's layer is in the NAVIGATION mask.
        if ((layerMask & (1 << colliderLayer)) != 0)
        {
            MonoSingleton<AudioManager>.instance.PostEvent(AudioEventID, gameObject);
        }

    }
}
