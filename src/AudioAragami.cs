using UnityEngine;

/// <summary>
/// The player's sounds: the jump and the kills, whose events are named after the kill animation.
/// </summary>
public class AudioAragami : MonoBehaviour
{
    public void PlayJump()
    {
        MonoSingleton<AudioManager>.instance.PostEvent("Aragami/Movements/Jump", gameObject);
    }

    public void KillAudio(string killName)
    {
        MonoSingleton<AudioManager>.instance.PostEvent("Aragami/Kills/" + killName, gameObject);
    }

    /// <summary>
    /// Posts the kill's slow-motion sound event startTime seconds from now; duration is not used.
    /// </summary>
    public void AudioKillSlowMotion(string killName, float startTime, float duration)
    {
        MonoSingleton<AudioManager>.instance.PostEvent("Aragami/Kills/" + killName + "/SlowMotion", gameObject, startTime);
    }
}
