/*
 * Drives one step of a GARRINO_Cinematic2 sequence through a fixed start and end path.
 * StartSegment marks the step triggered, can fade the camera, and sets up cinematic sound, music
 * and mix presets. It then runs the attached CinematicScript and marks the step playing, after
 * which Update counts elapsed time. EndSegment clears the playing flag, applies end-of-step audio
 * changes, resets subtitles, ends the script and, unless skipping is set, asks the cinematic for
 * its next segment. Reset returns all run state so the step can be played again, and SetIndex
 * stores the step's position for GetIndex.
 */
using UnityEngine;

/// <summary>
/// One step of an GARRINO_Cinematic2, found on this object or else on its parent. Starting runs the
/// fade and audio, then the script; ending restores audio, then hands control back to the parent.
/// </summary>
public class CinematicSegment : MonoBehaviour {
    [Header("System")]
    public GARRINO_Cinematic2 cinematic;
    /// <summary>
    /// An inspector value is kept; otherwise Awake looks on this object only. Every use checks it
    /// first, so a segment can run with no script.
    /// </summary>
    public CinematicScript cinematicScript;

    [Header("Options")]
    public bool skippeable = true;
    public bool fadeOnStart;
    public bool fadeOnEnd;
    public float fadeOnEndTimeCustom;
    public float fadeOnInTimeCustom;

    [Header("Audio")]
    public string audioFabricEventName;
    public string musicFabricEventName;
    public bool _gameAudioOn = false; //decide if the cinematic will leave the game audio on over the sound!
    public bool _inGameMusicOn = false; //decide if the cinematic will leave the in game music on over the sounds or not
    public bool _inGameAmbienceOn = false; //decide if the cinematic will leave the in game ambience on over the sound, but will remove the dynamic music!
    public bool _playMusicOnEnd;
    /// <summary>
    /// Passed as the second argument to PlayMusic only when the music starts with the segment;
    /// music deferred to the end is played without it.
    /// </summary>
    public float _playMusicOnTime;
    public bool _stopDefaultStingers = false;
    /// <summary>
    /// Checked twice: at start before any new music is played, and again in EndSegment just before
    /// EndSegmentPost.
    /// </summary>
    public bool _stopMusic;
    public bool _stopMusicOnEnd;
    public bool _isMusicSwitch;
    public string _musicComponentChildName;
    public string _presetEffectName;
    public float _addPresetEffectOnTime;
    public float _removePresetEffectOnTime;
    public bool _removePresetOnEnd;

    [Header("State")]
    public bool isPlaying;
    public bool triggered;
    public float timeElapsed;
    protected bool fadeInTriggered;
    protected bool fadeOutTriggered;
    public bool skipping;
    /// <summary>
    /// Stays -1 until SetIndex is called, and Reset puts it back to -1.
    /// </summary>
    private int segment_index = -1;

    public virtual void Awake()
    {
        //assign cinematic parent
        cinematic = GetComponent<GARRINO_Cinematic2>();
      
        if (cinematic == null)
        {
            // Fallback when this object has no GARRINO_Cinematic2 of its own.
            cinematic = transform.parent.GetComponent<GARRINO_Cinematic2>();
        }
        if (cinematic == null)
        {
            Debug.LogError("Can't find 'GARRINO_Cinematic2' script in " + gameObject.name);
        }
      
        if (cinematicScript == null)
        {
            cinematicScript = GetComponent<CinematicScript>();
        }
    }

    //make sure we always default back to whatever the parent cinematic is set to
    public virtual void Start()
    {
        // Only a false value is replaced, so a segment can turn in-game music on over its parent's
        // setting but cannot turn it off when the parent has it on. This runs after Awake, so
        // cinematic must have been found by then.
        if (!_inGameMusicOn)
        {
            _inGameMusicOn = cinematic._inGameMusicOn;
        }
    }

    /// <summary>
    /// Unity also calls a method with this name in the editor when the component is added or reset
    /// from the inspector.
    /// </summary>
    public virtual void Reset()
    {
        //state
        isPlaying       = false;
        triggered       = false;
        timeElapsed     = 0.0f;
        fadeInTriggered = false;
        fadeOutTriggered= false;
        skippeable      = true;
        skipping        = false;
        segment_index = -1;
        if(cinematicScript)
        {
            cinematicScript.Reset();
        }
    }

    public virtual void Update()
    {
        //don't go if we aren't playing!
        if(!isPlaying || !triggered)
        {
            return;
        }
        
        // Time accrues only after StartSegmentPre sets triggered and StartSegmentPost sets
        // isPlaying, and stops once EndSegmentPre clears isPlaying; Reset zeroes it.
        timeElapsed += Time.deltaTime;
    }

    public virtual void InjectAragami()
    {
          
    }
    
    //start segment + default actions
    public virtual void StartSegment()
    {
        // Pre must come first: it sets triggered and the audio, while Post runs the script and
        // sets isPlaying.
        StartSegmentPre();
        StartSegmentPost();
    }
    
    public virtual void StartSegmentPre()
    {
        triggered = true;
       
        // fadeInTriggered prevents a second fade if StartSegmentPre runs again before Reset.
        if (fadeOnStart && !fadeInTriggered)
        {
            fadeInTriggered = true;
            // Sets the fade fully on and kills running fades before starting the new one. Example:
            // fadeOnInTimeCustom 0 gives a 2 second InCubic fade; 0.5 gives 0.5 seconds.
            GameManager.instance.SetCameraFade(1.0f);
            GameManager.instance.KillFades();
            GameManager.instance.CameraFadeToWhite(fadeOnInTimeCustom > 0 ? fadeOnInTimeCustom : 2.0f, 0, false, DG.Tweening.Ease.InCubic);
            
        }

        PlayCinematicAudio();
    }

    public void PlayCinematicAudio()
    {
        //this is for firing an event - may be used for other things as well
        if (!string.IsNullOrEmpty(audioFabricEventName))
        {
            AudioManager.instance.PlayCinematic(audioFabricEventName, _gameAudioOn, _inGameMusicOn);
             
        }
        if (_stopDefaultStingers)
        {
            MonoSingleton<AudioManager>.instance.StopDefaultStingers();
        }

        if (_stopMusic)
        {
            MonoSingleton<AudioManager>.instance.StopMusic();
        }

        //this is for starting music up - may be used for other things as well
        if (!string.IsNullOrEmpty(musicFabricEventName) && !_playMusicOnEnd)
        {
            AudioManager.instance.PlayMusic(musicFabricEventName, _playMusicOnTime);
        }
        // Sets a switch on the event MusicManager reports as currently playing, naming
        // _musicComponentChildName; at start this needs _isMusicSwitch, at the end only
        // _playMusicOnEnd.
        if (!string.IsNullOrEmpty(_musicComponentChildName) && (_isMusicSwitch) && !_playMusicOnEnd)
        {
            AudioManager.instance.PlayMusic(MusicManager.instance.m_currentPlayingEventName, AudioManager.EventAction.SetSwitch, _musicComponentChildName, null);
        }

        if (!string.IsNullOrEmpty(_presetEffectName))
        {
            // A positive time uses the timed overload; zero or negative adds the preset without a
            // time.
            if (_addPresetEffectOnTime > 0)
            {
                AudioManager.instance.AddPreset(_presetEffectName, _addPresetEffectOnTime);
            }
            else
            {
                AudioManager.instance.AddPreset(_presetEffectName);
                print("duck");
            }
        }

        // Each block below strips the other cinematic mix presets and adds one, so later matching
        // blocks override earlier ones. Example: ambience on with music and game audio off first
        // adds "Cinematic", then the ambience block removes it and adds
        // "Cinematic_GameAmbienceOn". With game audio on, no ambience block matches, so
        // _inGameAmbienceOn has no effect.
        if ((!_gameAudioOn) && (!_inGameMusicOn))
        {
            AudioManager.instance.RemovePreset("Cinematic_GameAudioOn");
            AudioManager.instance.RemovePreset("Cinematic_InGameMusicOn");
            AudioManager.instance.RemovePreset("Cinematic_BothOn");
            AudioManager.instance.RemovePreset("Cinematic_GameAmbienceOn");
            AudioManager.instance.AddPreset("Cinematic");
        }
        if ((_inGameMusicOn) && (!_gameAudioOn))
        {
            AudioManager.instance.RemovePreset("Cinematic");
            AudioManager.instance.RemovePreset("Cinematic_BothOn");
            AudioManager.instance.RemovePreset("Cinematic_GameAudioOn");
            AudioManager.instance.RemovePreset("Cinematic_GameAmbienceOn");
            AudioManager.instance.AddPreset("Cinematic_InGameMusicOn");
        }
        if ((_gameAudioOn) && (!_inGameMusicOn))
        {
            AudioManager.instance.RemovePreset("Cinematic_BothOn");
            AudioManager.instance.RemovePreset("Cinematic_InGameMusicOn");
            AudioManager.instance.RemovePreset("Cinematic");
            AudioManager.instance.RemovePreset("Cinematic_GameAmbienceOn");
            AudioManager.instance.AddPreset("Cinematic_GameAudioOn");
        }
        if ((_inGameMusicOn) && (_gameAudioOn))
        {
            AudioManager.instance.RemovePreset("Cinematic");
            AudioManager.instance.RemovePreset("Cinematic_InGameMusicOn");
            AudioManager.instance.RemovePreset("Cinematic_GameAudioOn");
            AudioManager.instance.RemovePreset("Cinematic_GameAmbienceOn");
            AudioManager.instance.AddPreset("Cinematic_BothOn");
        }
        if ((_inGameAmbienceOn) && (!_inGameMusicOn) && (!_gameAudioOn))
        {
            AudioManager.instance.RemovePreset("Cinematic");
            AudioManager.instance.RemovePreset("Cinematic_InGameMusicOn");
            AudioManager.instance.RemovePreset("Cinematic_GameAudioOn");
            AudioManager.instance.RemovePreset("Cinematic_BothOn");
            AudioManager.instance.AddPreset("Cinematic_GameAmbienceOn");
        }
        // The music-only block above has already added "Cinematic_InGameMusicOn"; it is removed
        // here in favour of the combined preset.
        if ((_inGameAmbienceOn) && (_inGameMusicOn) && (!_gameAudioOn))
        {
            AudioManager.instance.RemovePreset("Cinematic");
            AudioManager.instance.RemovePreset("Cinematic_InGameMusicOn");
            AudioManager.instance.RemovePreset("Cinematic_GameAudioOn");
            AudioManager.instance.RemovePreset("Cinematic_BothOn");
            AudioManager.instance.RemovePreset("Cinematic_GameAmbienceOn");
            AudioManager.instance.AddPreset("Cinematic_GameAmbienceOnAndMusic");
        }
    }
    /// <summary>
    /// Plays only the music event held back by _playMusicOnEnd; it does not apply the switch or
    /// preset changes that EndSegmentPost handles.
    /// </summary>
    public void StopCinematicAudio()
    {
        if (!string.IsNullOrEmpty(musicFabricEventName) && _playMusicOnEnd)
        {
            AudioManager.instance.PlayMusic(musicFabricEventName);
        }
    }




   
    public virtual void StartSegmentPost()
    {
        //begin script
        if(cinematicScript)
        {
            // ExecuteScript runs before isPlaying becomes true, so anything reading isPlaying
            // during that call still sees false.
            cinematicScript.ExecuteScript();
        }
        
        isPlaying = true;
    }
    public virtual void EndSegment()
    {
        EndSegmentPre();
        // This runs before EndSegmentPost, so the play-on-end music and the next segment's music
        // that it starts keep playing.
        if (_stopMusic)
        {
            AudioManager.instance.StopMusic();
        }
        EndSegmentPost();
    }

    public virtual void EndSegmentPre()
    {
        // Clearing isPlaying freezes timeElapsed. CancelInvoke drops any pending Invoke of
        // EndSegment on this behaviour, so a scheduled end cannot fire again after this one.
        isPlaying = false;
        CancelInvoke("EndSegment");
    }
   
    public virtual void EndSegmentPost()
    {
        //this is for firing an event - may be used for other things as well
        if (!string.IsNullOrEmpty(audioFabricEventName))
        {
            // Called only when a cinematic event name is set, matching the PlayCinematic call at
            // start.
            AudioManager.instance.StopCinematic();
        }
        if (!string.IsNullOrEmpty(musicFabricEventName) && _playMusicOnEnd)
        {
            AudioManager.instance.PlayMusic(musicFabricEventName);
        }

        if (!string.IsNullOrEmpty(_musicComponentChildName) && (_playMusicOnEnd))
        {
            AudioManager.instance.PlayMusic(MusicManager.instance.m_currentPlayingEventName, AudioManager.EventAction.SetSwitch, _musicComponentChildName, null);
        }
        // Applied after the play-on-end music above, so with both flags set the music just started
        // is stopped.
        if (_stopMusicOnEnd)
        {
            AudioManager.instance.StopMusic();
        }

        // Both removals can run: with _removePresetOnEnd and a positive _removePresetEffectOnTime,
        // RemovePreset is called once immediately and once with the time.
        if (!string.IsNullOrEmpty(_presetEffectName) && _removePresetOnEnd)
        {
            AudioManager.instance.RemovePreset(_presetEffectName);
            print("byebye");
        }
        if (!string.IsNullOrEmpty(_presetEffectName) && _removePresetEffectOnTime > 0)
        {
            AudioManager.instance.RemovePreset(_presetEffectName, _removePresetEffectOnTime);

        }

        // Clears the shown-subtitle record on every end, skipping included.
        GameManager.instance.GetSubtitleScript().ResetSubtitlesShown();

        //stop script
        if (cinematicScript)
        {
            cinematicScript.EndScript();
        }

        //move onto next segment (but only if we aren't skipping)
        if(!skipping)
        {
            cinematic.NextSegment();
        }
    }

    //Next
    public void Step()
    {
        // Forwards to the script; with no script this does nothing.
        if(cinematicScript)
        {
            cinematicScript.Step();
        }
    }

    //Skippable?
    public bool isSkippeable()
    {
        return skippeable;
    }
    
    //********************************************************
    ///Subtitles, for epic moments when the player is stuck in a cinematic!
    public void NextSubtitle()
    {
        Debug.LogError("Next Subtitle???");
        // Picks a random line from conversation 3 of the enemy category and queues it at
        // enemy-comment priority; a null line is logged instead of shown.
        SubtitleScript subtitle_script = GameManager.instance.GetSubtitleScript();

        ConversationSet enemies = GameManager.instance.conversationsDatabase.GetItemByCateogry(ConversationSet.Conversation_Category.Enemies);

        ConversationData aragami_comments =  enemies.GetConversation(3);
        ConversationData.D_Line character_line = aragami_comments.GetRandomLine();
        
        if(character_line != null)
        {
            subtitle_script.AddLine(character_line, SubtitleScript.subPriority.ENEMY_COMMENT, false, false, null);
        }
        else
        {
            Debug.LogError("Error! Enemy comment line not found!");
        }
    }
    public int GetIndex()
    {
        return segment_index;
    }
    public void SetIndex(int index)
    {
        segment_index = index;
    }
    //********************************************************
}
