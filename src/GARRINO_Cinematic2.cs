/*
 * Plays a cinematic built from an ordered array of CinematicSegment entries. It starts when
 * FixedUpdate sees a collider newly staying in the trigger, or when StartCinematic is called:
 * player control, camera and level state switch to cinematic mode, the cinematic registers itself
 * as current on the GameManager and CinematicEventManager, audio presets are set and segment 0
 * plays. Segments advance through NextSegment and PlaySegment, and going past the last or onto a
 * null entry calls EndCinematic, which undoes that setup. In multiplayer the master sends start
 * and skip RPCs carrying this object's name, while non-master peers ignore the trigger and get a
 * can't-skip prompt.
 */
using UnityEngine;
using DG.Tweening;

public class GARRINO_Cinematic2 : MonoBehaviour
{
    GameManager gm;
    CinematicEventManager eventMgr;


    #region Options
    [Header("Cinematic Segments")]
    public CinematicSegment[] segments;
    /// <summary>
    /// Position of the segment being played; PlaySegment sets it, NextSegment advances from it, and
    /// SkipSegmentsTo can change it without changing currentSegment.
    /// </summary>
    public int currentSegmentPos;
    public CinematicSegment currentSegment;

    [Header("Audio")]
    public string audioFabricEventName;
    public string _musicFabricEventName;
    public bool _gameAudioOn;
    public bool _inGameMusicOn;
    public bool _inGameAmbienceOn;
    public bool _stopDefaultStingers;
    public bool _isMusicSwitch;
    public bool _stopCurrentMusic;
    public bool _letCinematicPlayToEnd;
    public string _musicEventNameOnEnd;
    public bool _musicEndOnlyOnSkip;
    public string _musicComponentChildName;
    bool _hasCinematicEnded;
    public bool _awakeMusicTrigger;
    public GameObject _objectToAwake;
    AudioCinematicManager m_audioCinematicManager;
    MusicOnTrigger m_audioMusicOnTrigger;

    [Header("Options")]
    public bool fadeFromBlackOnEnd = true;
    public bool isSkippeable = true;

    #endregion
    #region States/Flags
    [Header("Trigger Flags")]
    public bool isReady;
    public bool triggered;
    /// <summary>
    /// Set by OnTriggerStay and consumed by FixedUpdate, which copies it into playerInside;
    /// playerInsidePrevious keeps the value from the step before, so a start needs an
    /// outside-to-inside change.
    /// </summary>
    public bool playerInsideFlag;
    public bool playerInside;
    public bool playerInsidePrevious;
    [Header("State")]
    public bool isPlaying;
    #endregion



    void Start()
    {
        gm = MonoSingleton<GameManager>.instance;
        eventMgr = gm.GetMainCamera().GetComponent<CinematicEventManager>();
        m_audioCinematicManager = (AudioCinematicManager)FindObjectOfType(typeof(AudioCinematicManager));
    }
    public void InjectAragamiInSegments()
    {
        foreach(CinematicSegment c in segments)
        {
            c.InjectAragami();
        }
    }
    /// <summary>
    /// Clears the trigger state so the cinematic can start again, disables the component so Update
    /// and FixedUpdate do nothing, and resets every segment.
    /// </summary>
    public void Reset()
    {
        triggered = false;
        playerInside = false;
        playerInsideFlag = false;
        playerInsidePrevious = false;
        enabled = false;
        foreach(CinematicSegment segment in segments){ segment.Reset(); }
    }

    /// <summary>
    /// Index given by SetIndex; -1 until then.
    /// </summary>
    int m_index = -1;
    #region UPDATES
    void Update()
    {
        if(!enabled) return;
        if(!isPlaying) return;
        if(!triggered) return;

            // Debug-only shortcut: Interact, MenuAccept or a left click ends just the current
            // segment, if it is skippable and no game dialog is open; a non-master multiplayer
            // peer gets the can't-skip prompt instead.
            if (GARRINO.IsDebug() && currentSegment.isSkippeable())
            {
                if (gm.playerInput.Interact.WasPressed || gm.playerInput.MenuAccept.WasPressed || Input.GetMouseButtonDown(0))
                {
                    if (!gm.gameDialog)
                    {
                        if (gm.MultiAndNonMaster())
                        {
                            gm.GetCantSkipUI().ShowPrompt();
                        }
                        else
                        {
                            SkipCurrentSegment();
                        }
                    }
                }
            }

        
        // Hold-to-skip for the whole cinematic: MenuCancel, Start or Assassinate shows the skip
        // prompt and starts a HoldingButton coroutine on MenuCancel. It passes SkipCineAndSend as
        // the action, a callback that zeroes the prompt's hold bar, one that feeds it progress x,
        // and 0.5f as the last argument. Each new press starts another coroutine.
        if (isSkippeable)
        {
            if (gm.playerInput.MenuCancel.WasPressed || 
                gm.playerInput.Start.WasPressed || 
                gm.playerInput.Assassinate.WasPressed)
            {
                if (gm.MultiAndNonMaster())
                {
                    gm.GetCantSkipUI().ShowPrompt();
                }
                else
                {
                    gm.GetSkipUI().ShowPrompt();
                    StartCoroutine(GARRINO.HoldingButton(gm.playerInput.MenuCancel, () => true, SkipCineAndSend, () =>
                    {
                        gm.GetSkipUI().SetHoldValue(0);
                    }, (x) =>
                    {
                        gm.GetSkipUI().SetHoldValue(x);
                    }, 0.5f));
                }
            }
        }
    }
    /// <summary>
    /// The multiplayer master tells the other peers to skip the cinematic with this object's name
    /// before skipping locally; the SKIP achievement is triggered on every call.
    /// </summary>
    public void SkipCineAndSend()
    {
        if (gm.GetIsMultiplayer() && gm.MultiAndMaster())
        {
            gm.GetNetworkManager().GetComponent<PhotonView>().RPC("SkipCinematicRPC", PhotonTargets.Others, name);
        }

        gm.TriggerAchievement(GameManager.ACHIEVEMENTS.SKIP);
        SkipCinematic();
    }
    void FixedUpdate()
    {
        if(!enabled)
            return;

        if (MonoSingleton<GameManager>.instance.MultiAndNonMaster()) return;

            #region
            // Turns the per-step stay flag into an entry edge: StartCinematic runs only on a step
            // where a stay was reported, none was reported on the step before, and the cinematic
            // was not already triggered. Non-master peers return above, so they never start it
            // from the trigger.
            if (playerInsideFlag)
            {
                if (!playerInsidePrevious && !triggered)
                {
                    StartCinematic();
                }
                playerInside = true;
                playerInsideFlag = false;
            }
            else
            {
                playerInside = false;
            }
            playerInsidePrevious = playerInside;
            #endregion
    }
    /// <summary>
    /// Any collider staying in the trigger sets the flag; FixedUpdate reads and clears it.
    /// </summary>
    void OnTriggerStay(Collider c)
    {
        if (MonoSingleton<GameManager>.instance.MultiAndNonMaster()) return;

        playerInsideFlag = true;
    }
    #endregion
    #region PLAYERS_INTERACTION
    #endregion

    /// <summary>
    /// Runs before this cinematic registers itself as current: in multiplayer, another cinematic
    /// still registered on the GameManager is skipped to its end first, so its EndCinematic clears
    /// the shared state before this one sets it.
    /// </summary>
    public void PreventMultiBug()
    {
        if (!gm.GetIsMultiplayer()) return;
        
        if (! gm.gameCinematic) return; //If there is no cine, return

        if (gm.currentCinematic == null) return; // no current cinematic, means, already ended the another cine.
        
            gm.currentCinematic.SkipCinematic();
    }
    public void StartCinematic()
    {

        // triggered and isPlaying make a repeat call return at once; gm is also looked up here
        // because this can run before Start.
        if(triggered) 
            return;

        if(isPlaying) 
            return;

        if(gm == null) 
            gm = MonoSingleton<GameManager>.instance;

        PreventMultiBug();
        if(GARRINO.IsDebug()) Debug.Log("Starting cine " + name);
        #region
        triggered = true;
        isPlaying = true;
       
        //FORCE INTERRUPT ALL STATES AND CINE STATES

        PlayerController pc = MonoSingleton<GameManager>.instance.GetPlayer().GetComponent<PlayerController>();

        // A leap in progress is completed, and the leap tweens and player coroutines are killed,
        // so no pending movement or callback acts on the player during the cinematic.
        if (pc.leaping) pc.shadowSystemsController.CompleteLeap();

        DOTween.Kill("AragamiLeap");
        DOTween.Kill("YamiLeap");

        //Kill all events, co-routines, future calls, etc
        pc.StopAllCoroutines();
        pc.shadowSystemsController.StopAllCoroutines();

        //ensure shutdown of assassination if Kage
        if (pc.shadowSystemsController.IsKage())
            gm.GetPlayer().GetComponent<ShadowSystemsController>().KageEnd();

        pc.StopControl();
        pc.cinematic = true;
        pc.assassinationSystemsController.SetActive(false);
        gm.GetSkipUI().SetHoldValue(0);


        Camera.main.GetComponent<CameraSettings>().SelectCameraType(CameraSettings.CAMERA_TYPE.STATIC, false);
        MonoSingleton<LevelState>.instance.ResetTemporaryFolder();
        Camera.main.GetComponent<CameraSettings>().SetVignetteMode(CameraSettings.VIGNETTE_MODE.NORMAL);
        gm.GetPlayer().GetComponent<ShadowSystemsController>().particlesShadows.gameObject.SetActive(false);

        MonoSingleton<LevelState>.instance.DisableAllCorpseAspects();

        MonoSingleton<LevelState>.instance.ResetTemporaryFolder();
        MonoSingleton<LevelState>.instance.RestoreAliveEnemies();

        if (eventMgr== null) eventMgr = gm.GetMainCamera().GetComponent<CinematicEventManager>();


// Multiplayer: unpause, let the master tell the other peers to start the cinematic of the same
// name, hide player UIs, reset the local player, and put the other player, if present, into its
// pre-cinematic state with its name label hidden.
if(gm.GetIsMultiplayer()) 
{
    

    if (gm.gamePaused) {
        gm.PauseGame(false);
    }

    if(gm.MultiAndMaster())
        MonoSingleton<GameManager>.instance.GetNetworkManager().GetComponent<PhotonView>().RPC("StartCinematicRemote", PhotonTargets.Others, name);

    MonoSingleton<ObjectiveManager>.instance.ShowPlayerUIs(false);

    
    gm.GetPlayer().GetComponent<PlayerController>().Reset(true);
    //Reset multiplayer shadows;
    GameObject g2p = gm.GetOtherPlayer2P();

    if (g2p != null) {
        g2p.GetComponent<ShadowSystemsController>().PreCineOtherAragamis();
        g2p.GetComponent<PlayerController>().EnableNameLabel(false);
    }
}
        
        gm.GetMainCamera().GetComponent<CameraSettings>().ResetFOVPreCineSafe();

        // EndCinematic clears these; the next cinematic's PreventMultiBug reads
        // gm.currentCinematic.
        gm.gameCinematic = true;
        gm.currentCinematic = this;
        eventMgr.currentCinematic = this;

        SafeTrigger st;

        if((st=GetComponent<SafeTrigger>()))
            st.TriggerStart();



        MonoSingleton<ObjectiveManager>.instance.SetVisibility(false);   

        // Audio is set before the first segment; PlaySegment(0) ends the cinematic at once when
        // segments is empty or its first entry is null.
        PlayCinematicAudio();

        PlaySegment(0);
    }

    #endregion
    #region LIVE_UPDATE_ROUTINES
    #endregion
    #region DATA AND STATES

    /// <summary>
    /// Fires the optional cinematic, music and music-switch events, the optional stops and the
    /// object to awaken, then picks one mixer preset for the flag combination and removes the
    /// others. Example: with neither _gameAudioOn nor _inGameMusicOn it adds "Cinematic"; with
    /// _inGameAmbienceOn also set, the last blocks swap that for "Cinematic_GameAmbienceOn".
    /// Ambience with music only turns "Cinematic_InGameMusicOn" into
    /// "Cinematic_GameAmbienceOnAndMusic". With _gameAudioOn set, ambience gets no preset of its
    /// own.
    /// </summary>
    public void PlayCinematicAudio()
    {
        if (!string.IsNullOrEmpty(audioFabricEventName))
        {
            MonoSingleton<AudioManager>.instance.PlayCinematic(audioFabricEventName, _gameAudioOn, _inGameMusicOn);
        }

        if (!string.IsNullOrEmpty(_musicFabricEventName))
        {
            MonoSingleton<AudioManager>.instance.PlayMusic(_musicFabricEventName);
        }

        if (_isMusicSwitch && !string.IsNullOrEmpty(_musicComponentChildName))
        {
            MonoSingleton<AudioManager>.instance.PlayMusic(MonoSingleton<MusicManager>.instance.m_currentPlayingEventName, AudioManager.EventAction.SetSwitch, _musicComponentChildName);
        }

        if (_stopCurrentMusic)
        {
            MonoSingleton<AudioManager>.instance.StopMusic();
        }

        if (_stopDefaultStingers)
        {
            MonoSingleton<AudioManager>.instance.StopDefaultStingers();
        }

        if (_awakeMusicTrigger && _objectToAwake != null)
        {
            _objectToAwake.SetActive(true);
        }

        if (!_gameAudioOn && !_inGameMusicOn)
        {
            MonoSingleton<AudioManager>.instance.RemovePreset("Cinematic_GameAudioOn");
            MonoSingleton<AudioManager>.instance.RemovePreset("Cinematic_InGameMusicOn");
            MonoSingleton<AudioManager>.instance.RemovePreset("Cinematic_BothOn");
            MonoSingleton<AudioManager>.instance.AddPreset("Cinematic");
        }

        if (_inGameMusicOn && !_gameAudioOn)
        {
            MonoSingleton<AudioManager>.instance.RemovePreset("Cinematic");
            MonoSingleton<AudioManager>.instance.RemovePreset("Cinematic_BothOn");
            MonoSingleton<AudioManager>.instance.RemovePreset("Cinematic_GameAudioOn");
            MonoSingleton<AudioManager>.instance.AddPreset("Cinematic_InGameMusicOn");
        }

        if (_gameAudioOn && !_inGameMusicOn)
        {
            MonoSingleton<AudioManager>.instance.RemovePreset("Cinematic_BothOn");
            MonoSingleton<AudioManager>.instance.RemovePreset("Cinematic_InGameMusicOn");
            MonoSingleton<AudioManager>.instance.RemovePreset("Cinematic");
            MonoSingleton<AudioManager>.instance.AddPreset("Cinematic_GameAudioOn");
        }

        if (_inGameMusicOn && _gameAudioOn)
        {
            MonoSingleton<AudioManager>.instance.RemovePreset("Cinematic");
            MonoSingleton<AudioManager>.instance.RemovePreset("Cinematic_InGameMusicOn");
            MonoSingleton<AudioManager>.instance.RemovePreset("Cinematic_GameAudioOn");
            MonoSingleton<AudioManager>.instance.AddPreset("Cinematic_BothOn");
        }

        if (_inGameAmbienceOn && !_inGameMusicOn && !_gameAudioOn)
        {
            MonoSingleton<AudioManager>.instance.RemovePreset("Cinematic");
            MonoSingleton<AudioManager>.instance.RemovePreset("Cinematic_InGameMusicOn");
            MonoSingleton<AudioManager>.instance.RemovePreset("Cinematic_GameAudioOn");
            MonoSingleton<AudioManager>.instance.RemovePreset("Cinematic_BothOn");
            MonoSingleton<AudioManager>.instance.AddPreset("Cinematic_GameAmbienceOn");
        }

        if (_inGameAmbienceOn && _inGameMusicOn && !_gameAudioOn)
        {
            MonoSingleton<AudioManager>.instance.RemovePreset("Cinematic");
            MonoSingleton<AudioManager>.instance.RemovePreset("Cinematic_InGameMusicOn");
            MonoSingleton<AudioManager>.instance.RemovePreset("Cinematic_GameAudioOn");
            MonoSingleton<AudioManager>.instance.RemovePreset("Cinematic_BothOn");
            MonoSingleton<AudioManager>.instance.AddPreset("Cinematic_GameAmbienceOnAndMusic");
        }
    }

    public void EndCinematic()
    {
        // The isPlaying guard makes the restore run once, even though both PlaySegment and
        // SkipCinematic can call this.
        if(!isPlaying){ return; }
        isPlaying = false;   
        if(GARRINO.IsDebug()) Debug.Log("Ending cine " + name);

        gm.GetSkipUI().HidePrompt();
        gm.GetSubtitleScript().ResetSubtitlesShown();
        MonoSingleton<LevelState>.instance.ResetTemporaryFolder();
        Camera.main.GetComponent<CameraSettings>().SelectCameraType(CameraSettings.CAMERA_TYPE.GAME, false);
        Camera.main.GetComponent<CameraSettings>().StopSteadicam();
        Camera.main.GetComponent<CameraSettings>().CleanFlashbackEffectAragami();
        MonoSingleton<GameManager>.instance.SetTimeScale(1);
        gm.gameCinematic = false;
        gm.currentCinematic = null;

        gm.GetPlayer().GetComponent<PlayerController>().cinematic = false;
        gm.GetPlayer().GetComponent<ShadowSystemsController>().SyncVignetteWithHiddenStatus();


        gm.GetPlayer().GetComponent<ShadowSystemsController>().particlesShadows.gameObject.SetActive(true);
        gm.GetPlayer().GetComponent<ShadowSystemsController>().particlesShadows.EnableEmission(false);

        gm.GetPlayer().GetComponent<PlayerController>().ResetExtraBones();
        gm.GetPlayer().GetComponent<AssassinationSystemsController>().SetActive(true);

        // The other player gets back its post-cinematic state, resurrection, transform sync and
        // name label.
        if(gm.GetIsMultiplayer()){

            GameObject g2p = gm.GetOtherPlayer2P();

            MonoSingleton<ObjectiveManager>.instance.ShowPlayerUIs(true);
            

            if (g2p != null)
            {   
                g2p.GetComponent<ShadowSystemsController>().PostCineOtherAragamis();  
                g2p.GetComponent<NetworkPlayer>().ResurrectRemote();
                g2p.GetComponent<NetworkPlayer>().EnableTransformSync();
                g2p.GetComponent<PlayerController>().EnableNameLabel(true);
            }

        }
        eventMgr.currentCinematic = null;

        // With neither _letCinematicPlayToEnd nor _musicEndOnlyOnSkip, the end music plays now
        // through MusicManager. With _letCinematicPlayToEnd, it is queued on an active
        // AudioCinematicManager, or played directly if that manager is inactive, and nothing plays
        // when Start found none. With only _musicEndOnlyOnSkip, SkipCinematic plays it instead.
        if (!string.IsNullOrEmpty(_musicEventNameOnEnd))
        {
            _hasCinematicEnded = true;

            if (_hasCinematicEnded)
            {
                if (!_letCinematicPlayToEnd && !_musicEndOnlyOnSkip) {
                    MonoSingleton<MusicManager>.instance.Play(_musicEventNameOnEnd, true); // true to stop scheduled music 
                }

                if (_letCinematicPlayToEnd)
                {
                    if (m_audioCinematicManager != null)
                    {
                        if (m_audioCinematicManager.m_isComponentActive) { m_audioCinematicManager.QueCinematicMusicEvent(_musicEventNameOnEnd); }
                        else { MonoSingleton<AudioManager>.instance.PlayMusic(_musicEventNameOnEnd); }
                    }
                }

            }
        }
        // The fade back runs only when fadeFromBlackOnEnd is set; SkipCinematic always sets it.
        gm.SetCameraFade(1f);

        if (fadeFromBlackOnEnd) gm.CameraFadeToWhite(1f, 0, false, Ease.InCubic);

        Camera.main.GetComponent<CameraSettings>().StopSteadicam();

        Camera.main.GetComponent<CameraSettings>().SetDOFMediumSize();
        Camera.main.GetComponent<CinematicEventManager>().SetAragamiVisible(1);
        Camera.main.GetComponent<CinematicEventManager>().SetYamikoVisible(1);
        if (!string.IsNullOrEmpty(audioFabricEventName))
        {
            MonoSingleton<AudioManager>.instance.StopCinematic();
        }
        // Every preset PlayCinematicAudio may have added is removed, whichever was chosen, with
        // 0.5f passed to each call.
        MonoSingleton<AudioManager>.instance.RemovePreset("Cinematic", 0.5f);
        MonoSingleton<AudioManager>.instance.RemovePreset("Cinematic_GameAudioOn", 0.5f);
        MonoSingleton<AudioManager>.instance.RemovePreset("Cinematic_InGameMusicOn", 0.5f);
        MonoSingleton<AudioManager>.instance.RemovePreset("Cinematic_BothOn", 0.5f);
        MonoSingleton<AudioManager>.instance.RemovePreset("Cinematic_GameAmbienceOn", 0.5f);
        MonoSingleton<AudioManager>.instance.RemovePreset("Cinematic_GameAmbienceOnAndMusic", 0.5f);
        MonoSingleton<ObjectiveManager>.instance.SetVisibility(true);
    }

    /// <summary>
    /// Clears subtitles, records n, and ends the cinematic when n is past the last segment or the
    /// entry is null. Example: with three segments, NextSegment from position 2 calls
    /// PlaySegment(3), which ends the cinematic.
    /// </summary>
    public void PlaySegment(int n)
    {
        if(GARRINO.IsDebug()) Debug.Log("Playing Segment " + n + " on cine" + name);

        gm.GetSubtitleScript().ResetSubtitlesShown();
        currentSegmentPos = n;
        currentSegment = null;

        if (n >= segments.Length)
        {
            EndCinematic();
            return;
        }

        currentSegment = segments[n];

        if (currentSegment == null)
            EndCinematic();
        else
            currentSegment.StartSegment();
    }
    public void NextSegment()
    {
        currentSegmentPos++;
        PlaySegment(currentSegmentPos);
    }
    public void EndCurrentSegment()
    {
        if (currentSegment == null)
        {
            Debug.LogError("EndCurrentSegment was called and currentSegment is Null");
            return;
        }
        currentSegment.EndSegment();

    }
    /// <summary>
    /// The master sends the skip, with this object's name and the current position, before the null
    /// check, so peers receive it even when nothing is skipped locally.
    /// </summary>
    public void SkipCurrentSegment()
    {
        if(gm.MultiAndMaster())
        {
            gm.GetNetworkManagerRaw().pView.RPC("SkipCurrentSegmentRemote", PhotonTargets.Others, name, currentSegmentPos);
        }
        if (currentSegment == null) { Debug.LogError("SkipCurrentSegment called and currentSegment is Null"); return;  }
        if (currentSegment.cinematicScript)
            currentSegment.cinematicScript.skipping = true;
        currentSegment.EndSegment();

    }
    /// <summary>
    /// Only currentSegmentPos changes: the segment that ends is still the current one, while the
    /// RPC and any later NextSegment use whichSegment.
    /// </summary>
    public void SkipSegmentsTo(int whichSegment)
    {
        if (currentSegment != segments[whichSegment])
        {
            currentSegmentPos = whichSegment;
        }
        SkipCurrentSegment();
    }
    /// <summary>
    /// Ends every segment in skip mode, including ones already played or not yet started, then
    /// plays the skip-only end music, stops delayed music and ends the cinematic with the fade back
    /// forced on.
    /// </summary>
    public void SkipCinematic()
    {
        foreach (CinematicSegment cs in segments)
        {
            SkipSegment(cs);
        }
        fadeFromBlackOnEnd = true;

        if (_musicEndOnlyOnSkip && !string.IsNullOrEmpty(_musicEventNameOnEnd)) {MonoSingleton<AudioManager>.instance.PlayMusic(_musicEventNameOnEnd); }

        MonoSingleton<MusicManager>.instance.StopDelayedMusic();
        EndCinematic();
    }
    /// <summary>
    /// The script's skipping flag is set before ExecuteScript, and the segment's own flag before
    /// EndSegment, so both calls see it set.
    /// </summary>
    public void SkipSegment(CinematicSegment cs)
    {
        if(cs.cinematicScript) { cs.cinematicScript.skipping = true; cs.cinematicScript.ExecuteScript();  }
        cs.skipping = true;
        
        cs.EndSegment();
    }


   public int GetIndex() { return m_index; }
    public void SetIndex(int index) { m_index = index; }

    /// <summary>
    /// Gives each segment its position in the array as its index.
    /// </summary>
    public void IndexSegments()
    {
        for (int i = 0; i < segments.Length; i++) { segments[i].SetIndex(i); }
    }
        
    public CinematicSegment GetSegment(int index)
    {
        return segments[index]; 
    }
}
#endregion
