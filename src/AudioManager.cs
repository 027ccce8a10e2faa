using System.Collections;
using UnityEngine;

/// <summary>
/// The game's door to Fabric. Every sound of the game is an event posted by name (a path such as
/// "Enemies/Warrior/Attacks/CloseAttack/Attack") on a GameObject; an event posted without one
/// plays on this object. Music goes through MusicManager, which keeps track of the theme; the
/// ambience, the cinematics' audio and the mixer presets are kept here.
/// </summary>
public class AudioManager : MonoSingleton<AudioManager>
{
    #region ENUMS

    public enum EventAction
    {
        Play,
        Stop,
        Pause,
        Resume,
        SetSwitch,
    }

    /// <summary>
    /// The game states the audio follows (the callers pass them as ints too).
    /// </summary>
    public enum GameState
    {
        Loading,
        Pause,
        LevelEnd,
    }

    #endregion

    #region PUBLIC_VARIABLES

    public AudioMixerManager m_mixerManager;

    /// <summary>
    /// Delay of the loops that objects start when the level starts.
    /// </summary>
    public float m_atStartWaitTime;

    public bool m_debugCinematicDialogue;

    /// <summary>
    /// Set while the level was started from a continue; cleared by the next load.
    /// </summary>
    public bool m_startFromContinue;

    public string m_currentAmbienceEventName = string.Empty;

    /// <summary>
    /// Stingers that cinematics may silence (StopDefaultStingers).
    /// </summary>
    public string[] m_defaultStingers = new string[0];

    public GameState m_currentGameState;

    #endregion

    #region PRIVATE_VARIABLES

    private string m_currentCinematicEventName = string.Empty;
    private string m_currentCinematicPreset = string.Empty;

    #endregion

    #region UNITY_MESSAGES

    protected override void Awake()
    {
        base.Awake();

        if (m_mixerManager == null)
        {
            m_mixerManager = FindObjectOfType<AudioMixerManager>();
        }
    }

    #endregion

    #region EVENTS

    public static Fabric.EventAction ToFabricAction(EventAction eventAction)
    {
        switch (eventAction)
        {
            case EventAction.Stop:
                return Fabric.EventAction.StopSound;
            case EventAction.Pause:
                return Fabric.EventAction.PauseSound;
            case EventAction.Resume:
                return Fabric.EventAction.UnpauseSound;
            case EventAction.SetSwitch:
                return Fabric.EventAction.SetSwitch;
            default:
                return Fabric.EventAction.PlaySound;
        }
    }

    public void PostEvent(string eventName)
    {
        PostEvent(eventName, gameObject);
    }

    public void PostEvent(string eventName, GameObject go)
    {
        if (string.IsNullOrEmpty(eventName))
        {
            return;
        }

        Fabric.EventManager.Instance.PostEvent(eventName, go);
    }

    /// <summary>
    /// Posts the event delay seconds from now.
    /// </summary>
    public void PostEvent(string eventName, GameObject go, float delay)
    {
        if (delay <= 0f)
        {
            PostEvent(eventName, go);
            return;
        }

        StartCoroutine(PostEventDelayed(eventName, EventAction.Play, null, go, delay));
    }

    public void PostEvent(string eventName, EventAction eventAction, GameObject go)
    {
        PostEvent(eventName, eventAction, null, go);
    }

    /// <summary>
    /// parameter is the switch's child component name for SetSwitch.
    /// </summary>
    public void PostEvent(string eventName, EventAction eventAction, string parameter, GameObject go)
    {
        if (string.IsNullOrEmpty(eventName))
        {
            return;
        }

        Fabric.EventManager.Instance.PostEvent(eventName, ToFabricAction(eventAction), parameter, go);
    }

    public void PostEvent(string eventName, EventAction eventAction, string parameter, GameObject go, float delay)
    {
        if (delay <= 0f)
        {
            PostEvent(eventName, eventAction, parameter, go);
            return;
        }

        StartCoroutine(PostEventDelayed(eventName, eventAction, parameter, go, delay));
    }

    IEnumerator PostEventDelayed(string eventName, EventAction eventAction, string parameter, GameObject go, float delay)
    {
        yield return new WaitForSeconds(delay);
        PostEvent(eventName, eventAction, parameter, go);
    }

    /// <summary>
    /// Stops an event posted without a GameObject.
    /// </summary>
    public void StopEvent(string eventName)
    {
        PostEvent(eventName, EventAction.Stop, gameObject);
    }

    public void SetParameter(string eventName, string parameterName, float value, GameObject go)
    {
        if (string.IsNullOrEmpty(eventName))
        {
            return;
        }

        Fabric.EventManager.Instance.SetParameter(eventName, parameterName, value, go);
    }

    #endregion

    #region PRESETS

    public void AddPreset(string presetName)
    {
        if (string.IsNullOrEmpty(presetName))
        {
            return;
        }

        Fabric.EventManager.Instance.PostEvent(presetName, Fabric.EventAction.AddPreset);
    }

    public void AddPreset(string presetName, float delay)
    {
        StartCoroutine(PresetDelayed(presetName, true, delay));
    }

    public void RemovePreset(string presetName)
    {
        if (string.IsNullOrEmpty(presetName))
        {
            return;
        }

        Fabric.EventManager.Instance.PostEvent(presetName, Fabric.EventAction.RemovePreset);
    }

    public void RemovePreset(string presetName, float delay)
    {
        StartCoroutine(PresetDelayed(presetName, false, delay));
    }

    IEnumerator PresetDelayed(string presetName, bool add, float delay)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }

        if (add)
        {
            AddPreset(presetName);
        }
        else
        {
            RemovePreset(presetName);
        }
    }

    #endregion

    #region AMBIENCE

    /// <summary>
    /// The ambience is one event at a time: a new one stops the previous one. The same name again
    /// keeps it playing.
    /// </summary>
    public void PlayAmbience(string ambienceEventName)
    {
        if (ambienceEventName == m_currentAmbienceEventName)
        {
            return;
        }

        StopAmbience();

        m_currentAmbienceEventName = ambienceEventName;
        PostEvent(ambienceEventName, gameObject);
    }

    public void PlayAmbience(string ambienceEventName, float delay)
    {
        StartCoroutine(PlayAmbienceDelayed(ambienceEventName, delay));
    }

    IEnumerator PlayAmbienceDelayed(string ambienceEventName, float delay)
    {
        yield return new WaitForSeconds(delay);
        PlayAmbience(ambienceEventName);
    }

    void StopAmbience()
    {
        if (!string.IsNullOrEmpty(m_currentAmbienceEventName))
        {
            PostEvent(m_currentAmbienceEventName, EventAction.Stop, gameObject);
        }

        m_currentAmbienceEventName = string.Empty;
    }

    #endregion

    #region MUSIC

    public void PlayMusic(string musicEventName)
    {
        MonoSingleton<MusicManager>.instance.Play(musicEventName, true);
    }

    public void PlayMusic(string musicEventName, float delay)
    {
        MonoSingleton<MusicManager>.instance.Play(musicEventName, delay);
    }

    /// <summary>
    /// For the events that use the music switch container: musicChildComponentName is the child
    /// to switch to.
    /// </summary>
    public void PlayMusic(string musicEventName, EventAction eventAction, string musicChildComponentName, GameObject go = null)
    {
        MonoSingleton<MusicManager>.instance.Play(musicEventName, eventAction, musicChildComponentName, go);
    }

    /// <summary>
    /// Stops the theme, the combat music and a music still waiting for its delay.
    /// </summary>
    public void StopMusic()
    {
        MusicManager musicManager = MonoSingleton<MusicManager>.instance;
        musicManager.StopDelayedMusic();
        musicManager.StopCombatMusicOnly();
        musicManager.Stop();
    }

    public void StopDefaultStingers()
    {
        for (int i = 0; i < m_defaultStingers.Length; i++)
        {
            PostEvent(m_defaultStingers[i], EventAction.Stop, gameObject);
        }
    }

    #endregion

    #region CINEMATICS

    /// <summary>
    /// Plays the cinematic's audio event with the mixer preset that keeps the game audio and/or
    /// the in-game music heard under it ("Cinematic" silences both).
    /// </summary>
    public void PlayCinematic(string cinematicEventName, bool gameAudioOn, bool inGameMusicOn = false)
    {
        StopCinematic();

        if (gameAudioOn && inGameMusicOn)
        {
            m_currentCinematicPreset = "Cinematic_BothOn";
        }
        else if (gameAudioOn)
        {
            m_currentCinematicPreset = "Cinematic_GameAudioOn";
        }
        else if (inGameMusicOn)
        {
            m_currentCinematicPreset = "Cinematic_InGameMusicOn";
        }
        else
        {
            m_currentCinematicPreset = "Cinematic";
        }

        AddPreset(m_currentCinematicPreset);

        m_currentCinematicEventName = cinematicEventName;
        PostEvent(cinematicEventName, gameObject);
    }

    public void StopCinematic()
    {
        if (!string.IsNullOrEmpty(m_currentCinematicEventName))
        {
            PostEvent(m_currentCinematicEventName, EventAction.Stop, gameObject);
        }

        if (!string.IsNullOrEmpty(m_currentCinematicPreset))
        {
            RemovePreset(m_currentCinematicPreset);
        }

        m_currentCinematicEventName = string.Empty;
        m_currentCinematicPreset = string.Empty;
    }

    #endregion

    #region GAME_STATES

    public void AudioGameStates(int state)
    {
        AudioGameStates((GameState)state);
    }

    /// <summary>
    /// Loading and LevelEnd silence the level (music, ambience, cinematic). Pause follows the
    /// pause menu and the skill screen: the pause effect is on while either is open.
    /// </summary>
    public void AudioGameStates(GameState state)
    {
        m_currentGameState = state;

        switch (state)
        {
            case GameState.Loading:
                m_startFromContinue = false;
                StopMusic();
                StopAmbience();
                StopCinematic();
                break;
            case GameState.Pause:
                if (m_mixerManager == null)
                {
                    m_mixerManager = FindObjectOfType<AudioMixerManager>();
                }
                GameManager gm = MonoSingleton<GameManager>.instance;
                if (m_mixerManager != null)
                {
                    m_mixerManager.SetPauseEffect(gm.gamePaused || gm.gameSkillScreen);
                }
                break;
            case GameState.LevelEnd:
                StopMusic();
                StopAmbience();
                break;
        }
    }

    #endregion
}
