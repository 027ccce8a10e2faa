/*
 * Drives the game's audio mixers. It sets and clears exposed volume parameters on the main mixer
 * and switches between named snapshots for the Kage, pause and power-scroll effects. Coroutines
 * fade parameters on the aragami and environment mixers over time. Start resolves the main mixer
 * and snapshots and records baseline levels that the crouch and inside fades return to, so those
 * fades need Start to have run first. m_isInKage is shared state that lets the pause and
 * power-scroll effects return to the Kage snapshot instead of the default one.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Audio;

public class AudioMixerManager : MonoBehaviour
{
    public enum SetMixerState { None, Cinematic, CinematicGameOn}
    public  AudioMixer m_mixer;
    public AudioMixer m_aragamiMixer;
    public AudioMixer m_environmentMixer;

    [HideInInspector]public SetMixerState m_setMixerState = SetMixerState.None;

    public AudioMixerSnapshot m_defaultValues;
    public AudioMixerSnapshot m_kageEffect;
    public AudioMixerSnapshot m_pauseEffect;
    public AudioMixerSnapshot m_powerScrollEffect;

    string m_savedParameterName;

    bool m_isInKage;

    string m_masterVol = "masterPlayerVol";
    string m_musicVol = "musicPlayerVol";
    string m_sfxVol = "sfxPlayerVol";
    string m_voiceVol = "voicePlayerVol";
    string m_alertVol = "combatMusicPlayerVol";

    /// <summary>
    /// -80 is the lowest attenuation a Unity mixer volume takes, used here as silence.
    /// </summary>
    float _mute = -80f;
    /// <summary>
    /// Baselines read once in GetMixerFloats; until then they hold 0.
    /// </summary>
    float _aragamiFootsteps;
    float _aragamiFoley;
    float _environmentOutside;

    protected GameManager gm;
    // Use this for initialization
    void Start()
    {
        if (GARRINO.IsDebug())
        {
            Debug.Log("AudioMixerManager - Start - Start - " + Time.realtimeSinceStartup);
        }

        gm = MonoSingleton<GameManager>.instance;
        if (m_mixer == null)
        {
            AudioSource source = GetComponent<AudioSource>();
            // Falls back to the mixer this object's AudioSource outputs to; with neither, m_mixer
            // stays null and FindSnaps leaves unassigned snapshots null.
            m_mixer = (source != null && source.outputAudioMixerGroup != null) ? source.outputAudioMixerGroup.audioMixer : null;
            if (m_mixer != null)
                m_mixer.FindSnapshot("MasterMixer");
        }

        GetMixerFloats();

        if (GARRINO.IsDebug())
        {
            Debug.Log("AudioMixerManager - Start - End - " + Time.realtimeSinceStartup);
        }

        FindSnaps();
    }

    void FindSnaps()
    {
        // Only snapshots not assigned in the inspector are looked up by name.
        if (m_defaultValues == null && m_mixer != null)
        {
            m_defaultValues = m_mixer.FindSnapshot("Default");
        }

        if (m_kageEffect == null && m_mixer != null)
        {
            m_kageEffect = m_mixer.FindSnapshot("KageEffect");
        }

        if (m_pauseEffect == null && m_mixer != null)
        {
            m_pauseEffect = m_mixer.FindSnapshot("PauseEffect");
        }

        if (m_powerScrollEffect == null && m_mixer != null)
        {
            m_powerScrollEffect = m_mixer.FindSnapshot("PowerScrollEffect");
        }
    }

    /// <summary>
    /// Needs the aragami and environment mixers assigned; these reads supply the restore targets
    /// for CrouchMix(false) and Inside(false).
    /// </summary>
    void GetMixerFloats()
    {
        m_aragamiMixer.GetFloat("AragamiFootstepsVol", out _aragamiFootsteps);
        m_aragamiMixer.GetFloat("AragamiFoleyVol", out _aragamiFoley);
        m_environmentMixer.GetFloat("EnvironmentOutsideVol", out _environmentOutside);
    }
   
    public void SetMixerStates()
    {

    }

    /// <summary>
    /// ClearFloat hands the parameter back to the active snapshot, undoing any SetFloat override.
    /// </summary>
    public void ClearVolume(string parameterName)
    {
        m_mixer.ClearFloat(parameterName);
    }  

    public void SetMasterVol( float volume)
    {
        m_mixer.SetFloat(m_masterVol, volume);
    }

    public void SetMusicVol( float volume)
    {
        m_mixer.SetFloat(m_musicVol, volume);
    }

    public void SetSFXVol(float volume)
    {
        m_mixer.SetFloat(m_sfxVol, volume);
    }

    /// <summary>
    /// m_isInKage records the mode so that ending a pause or power-scroll effect returns to the
    /// Kage snapshot rather than Default.
    /// </summary>
    public void SetKageEffect(bool enable)
    {
        if (enable)
        {
            m_kageEffect.TransitionTo(0.6f);
            m_isInKage = true;
        }
        else
        {
            m_defaultValues.TransitionTo(1f);
            m_isInKage = false;
        }
    }
        
    /// <summary>
    /// Ending the pause returns to Default over 0.7 seconds, or to Kage through SetKageEffect(true)
    /// with its 0.6-second transition.
    /// </summary>
    public void SetPauseEffect(bool enable)
    {
        if (enable)
        {
            m_pauseEffect.TransitionTo(0.5f);
        }
        else if(!m_isInKage)
        {
            m_defaultValues.TransitionTo(0.7f);
        }
        else if(m_isInKage)
        {
            SetKageEffect(true);
        }
    }

    public void SetPowerScrollEffect(bool enable)
    {
        if (enable)
        {
            m_powerScrollEffect.TransitionTo(0.3f);
        }
        else if (!m_isInKage)
        {
            m_defaultValues.TransitionTo(0.3f);
        }
        else if (m_isInKage)
        {
            SetKageEffect(true);
        }
    }

    /// <summary>
    /// Off forces the alert level to -80 and sets the MusicManager flag; on clears the flag and
    /// hands the level back to the snapshot.
    /// </summary>
    public void EnableAlertMusic(bool enable)
    {
        if (!enable)
        {
            m_mixer.SetFloat(m_alertVol, -80f);
            MonoSingleton<MusicManager>.instance.m_alertMusicOff = true;
        }
        else
        {
            MonoSingleton<MusicManager>.instance.m_alertMusicOff = false;
            ClearVolume(m_alertVol);
        }
    }

    public void EnableCinematicMusic(bool enable)
    {
        if (!enable)
        {
            m_mixer.SetFloat("cinematicsPlayerVol", -80f);
        }

        if (enable)
        {            
            m_mixer.ClearFloat("cinematicsPlayerVol");
        }
    }

    public void EnableVO(bool enable)
    {
        if (!enable)
        {
            m_mixer.SetFloat(m_voiceVol, -80f);
        }

        if (enable)
        {
            m_mixer.ClearFloat(m_voiceVol);
        }
    }

    /// <summary>
    /// Only true does anything: it clears the five player volume parameters and writes matching
    /// stored settings, with volumes at 0 and alert music and VO on.
    /// </summary>
    public void UseDefaultSettings(bool enable)
    {
        if (enable)
        {
            m_mixer.ClearFloat(m_masterVol);
            m_mixer.ClearFloat(m_musicVol);
            m_mixer.ClearFloat(m_sfxVol);
            m_mixer.ClearFloat(m_alertVol);
            m_mixer.ClearFloat(m_voiceVol);

            gm.data.local.audio_enableAlertMusic = true;
            gm.data.local.audio_enableVO = true;
            gm.data.local.audio_masterVolume = 0f;
            gm.data.local.audio_musicVolume = 0f;
            gm.data.local.audio_sfxVolume = 0f;
        }
    }

    /// <summary>
    /// Crouching fades footsteps and foley to -80; standing fades them back to the levels recorded
    /// at Start. The footsteps level read here is the start point of both fades.
    /// </summary>
    public void CrouchMix(bool setMix, float fadeTime)
    {
        if (setMix)
        {
            float _footsteps = 0.0f;
            m_aragamiMixer.GetFloat("AragamiFootstepsVol", out _footsteps);
            StartCoroutine(Fade("aragami", fadeTime, _footsteps, _mute, "AragamiFootstepsVol"));
            StartCoroutine(Fade("aragami", fadeTime, _footsteps, _mute, "AragamiFoleyVol"));
        }
        else
        {
            float _footsteps = 0.0f;
            m_aragamiMixer.GetFloat("AragamiFootstepsVol", out _footsteps);
            StartCoroutine(Fade("aragami", fadeTime, _footsteps, _aragamiFootsteps, "AragamiFootstepsVol"));
            StartCoroutine(Fade("aragami", fadeTime, _footsteps, _aragamiFoley, "AragamiFoleyVol"));
        }
    }

    /// <summary>
    /// Inside pulls the outside ambience to -25; leaving fades it back to the level recorded at
    /// Start.
    /// </summary>
    public void Inside(bool setMix, float fadeTime)
    {
        if (setMix)
        {
            float _environmentIntensity = 0.0f;
            m_environmentMixer.GetFloat("EnvironmentOutsideVol", out _environmentIntensity);
            StartCoroutine(Fade("environment", fadeTime, _environmentIntensity, -25f, "EnvironmentOutsideVol"));
        }

        if (!setMix)
        {
            float _environmentIntensity = 0.0f;
            m_environmentMixer.GetFloat("EnvironmentOutsideVol", out _environmentIntensity);
            StartCoroutine(Fade("environment", fadeTime, _environmentIntensity, _environmentOutside, "EnvironmentOutsideVol"));
        }
    }

    /// <summary>
    /// Mathf.Lerp clamps its fraction at 1, so once time reaches fadeTime _vol equals target and
    /// the loop ends; e.g. 0 to -80 over 0.5 s gives -40 after 0.25 s. A fadeTime of 0 makes the
    /// fraction infinite on the first frame, which also clamps to target. A mixer name other than
    /// aragami or environment runs the loop without writing anything.
    /// </summary>
    IEnumerator Fade(string mixer, float fadeTime, float start, float target, string paramaterName)
    {
        float _vol = start;
        float time = 0f;
        while (_vol != target)
        {
            time += Time.deltaTime;
            _vol = Mathf.Lerp(start, target, time / fadeTime);
            if (mixer == "aragami")
            {
                m_aragamiMixer.SetFloat(paramaterName, _vol);
            }
            else if (mixer == "environment")
            {
                m_environmentMixer.SetFloat(paramaterName, _vol);
            }

            // Yielding a plain value makes the coroutine wait one frame.
            yield return target;
        }

        if (mixer == "aragami")
        {
            m_aragamiMixer.SetFloat(paramaterName, target);
        }

        else if (mixer == "environment")
        {
            m_environmentMixer.SetFloat(paramaterName, target);
        }
    }
}
