/*
 * Drives level music through the AudioManager singleton, posting play, stop, pause and parameter
 * changes on its own GameObject. It tracks one main event name and one combat event name. In a
 * game scene, Update reads the alert state of the player's current playground each frame and sends
 * changes to SetMusicAlertState, unless a playground alert's hold timer is running or alert music
 * is off. Enemy events switch a noticed layer on and off, while setNormalLayer and the objective
 * counter change which calm layer counts as normal. The Play overloads skip an event that is
 * already playing, and delayed plays run through a stored coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MusicManager : MonoSingleton<MusicManager>
{
    public enum MUSIC_ALERT_STATE
    {
        NORMAL,
        CAUTION,
        ALERT,
    }

    /// <summary>
    /// Counts down in Update, and playground state changes are held back while it is above zero.
    /// EventPlaygroundAlert sets it to individualSrcWaitTime (10 seconds by default).
    /// </summary>
    public float individualSrcTimer;
    public float individualSrcWaitTime = 10.0f;
    /// <summary>
    /// Read in EventPlaygroundAlert to decide whether to post the alert sting.
    /// </summary>
    public MUSIC_ALERT_STATE currentMusicAlertState;
    /// <summary>
    /// State last applied by SetMusicAlertState; Update compares it each frame with lastAlertState,
    /// which is read from the playground.
    /// </summary>
    public LevelState.PlaygroundInfo.ALERT_STATE currentAlertState;
    LevelState.PlaygroundInfo.ALERT_STATE lastAlertState;
    [SerializeField]
    public string m_currentPlayingEventName;
    /// <summary>
    /// Combat event stopped by Stop, Resume and StopCombatMusicOnly; set to the alert theme on
    /// ALERT and cleared by StopCombatMusicOnly.
    /// </summary>
    public string m_currentPlayingCombatMusic;
    public string m_lastPlayingEventName;
    /// <summary>
    /// Objective counter for layered music; musicalObjectiveEvent increments it, and
    /// musicLayeringByEventNumber can overwrite it.
    /// </summary>
    public int m_eventNumber;
    /// <summary>
    /// Calm layer parameter currently treated as normal; SetNoticedMusicLayer and setNormalLayer
    /// branch on its value.
    /// </summary>
    public string m_normalParameterName;
    private string m_noticedEventName = "Music/System/Noticed";
    /// <summary>
    /// Layer that setNormalLayer last switched on, so the next call can switch it off; Play resets
    /// it to the normal layer.
    /// </summary>
    private string m_lastParameterName;

    public bool m_isPaused;
    /// <summary>
    /// Set the first time ALERT is applied, so the alert theme is posted once until NORMAL or
    /// StopCombatMusicOnly clears it.
    /// </summary>
    private bool m_hasBeenAlerted;
    public bool m_alertMusicOff;
    public bool _isBoss;

    GameObject player;
    PlayerController playerController;
    GARRINOSceneManager sceneManager;
    LevelState levelState;

    /// <summary>
    /// Latest delayed-play coroutine, kept so that StopDelayedMusic or a forced Play can cancel it.
    /// </summary>
    public Coroutine co;
    /// <summary>
    /// Pending return from CAUTION; it is cancelled on ALERT and replaced on each new CAUTION.
    /// </summary>
    private Coroutine combatNormal;

    private void Start()
    {
        sceneManager = MonoSingleton<GARRINOSceneManager>.instance;
        levelState = MonoSingleton<LevelState>.instance;

        // Default used when the inspector leaves the name empty.
        if (string.IsNullOrEmpty(m_normalParameterName))
        {
            m_normalParameterName = "normal";
        }
    }

    private void Update()
    {
        // Outside game scenes the cached player is dropped, so it is looked up again in the next
        // game scene.
        if(!levelState.currentSceneData.isGameScene)
        {
            player = null;
            playerController = null;

            return;
        }

        // The lookup repeats every frame until the game manager returns a player.
        if(player == null)
        {
            player = MonoSingleton<GameManager>.instance.GetPlayer();
            
            if(player != null)
            {
                playerController = player.GetComponent<PlayerController>();
            }
        }

        if(player == null || playerController == null)
        {
            return;
        }

        // With no current playground, lastAlertState keeps its previous value.
        if(playerController.currentPlayground != null)
        {
            lastAlertState = playerController.currentPlayground.alertState;
        }
        
        // While the hold timer runs, the playground's own state cannot overwrite an alert just
        // forced by EventPlaygroundAlert. Example: an alert sets the timer to 10, so playground
        // changes wait about 10 seconds of frames.
        if (currentAlertState != lastAlertState && individualSrcTimer <= 0.0f && !m_alertMusicOff)
        {
            SetMusicAlertState(lastAlertState);
        }

        if(individualSrcTimer > 0.0f)
        {
            individualSrcTimer -= Time.deltaTime;
        }

        // Checked every frame, so combat music stops as soon as the player dies; once the combat
        // name is empty, later calls do nothing.
        if(playerController.isDead())
        {
            StopCombatMusicOnly();
        }
    }

    public void Play(string musicEventName) // NOTE: Use this if the event only uses a single track.
    {
        // The same name is a no-op, so repeated calls do not restart the track; a new name first
        // stops the main and combat events.
        if (musicEventName != m_currentPlayingEventName)
        {
            Stop();
            MonoSingleton<AudioManager>.instance.PostEvent(musicEventName, gameObject);
            m_currentPlayingEventName = musicEventName;
            // A new event starts with the normal layer as the one setNormalLayer will switch off
            // next.
            m_lastParameterName = m_normalParameterName;
        }
    }

    public void Play(string musicEventName,float delay)
    {
        // The name is checked when the play is scheduled; PostAfterDelay then calls Play, which
        // checks again when the delay ends.
        if(musicEventName != m_currentPlayingEventName)
        {
            co = StartCoroutine(PostAfterDelay(musicEventName,delay));
        }
    }

    public void Play(string musicEventName, bool forcePlay) // NOTE: Use this if the event only uses a single track.
    {
        // Without forcePlay this overload does nothing. With it, the event plays at once and any
        // pending delayed play is cancelled, so that play cannot replace this track later.
        if (forcePlay)
        {
            if (string.IsNullOrEmpty(musicEventName))
            {
                Debug.LogError("Music Event is null!");
                return;
            }

            Play(musicEventName);

            if (co != null)
            {
                StopCoroutine(co);
            }
        }
    }

    public void Play(string musicEventName, AudioManager.EventAction eventAction, string musicChildComponentName, GameObject gameObject)
    {
        // The gameObject parameter hides the component's own gameObject, so the event is posted on
        // the caller's object. Both names must be non-empty, and m_currentPlayingEventName is left
        // unchanged.
        if (!string.IsNullOrEmpty(musicEventName) && !string.IsNullOrEmpty(musicChildComponentName)) // NOTE: Use this if the event uses the Music Switch Container.
        {
            MonoSingleton<AudioManager>.instance.PostEvent(musicEventName, eventAction, musicChildComponentName, gameObject);
            m_currentSwitchInMusic = musicChildComponentName;
        }
    }

    public void Play(string musicEventName, AudioManager.EventAction eventAction, string musicChildComponentName, GameObject gameObject, float delay)
    {
        if (!string.IsNullOrEmpty(musicEventName) && !string.IsNullOrEmpty(musicChildComponentName)) // NOTE: Use this if the event uses the Music Switch Container.
        {
            // Same as the overload above, but passes the delay on to AudioManager.
            MonoSingleton<AudioManager>.instance.PostEvent(musicEventName, eventAction, musicChildComponentName, gameObject,delay);
            m_currentSwitchInMusic = musicChildComponentName;
        }
    }

    IEnumerator PostAfterDelay(string _musicEventName, float _delay)
    {
        yield return new WaitForSeconds(_delay);
        Play(_musicEventName);
    }


    /// <summary>
    /// Child of the switch-container event posted last; Stop and ClearMusicSwitchString clear it.
    /// </summary>
    public string m_currentSwitchInMusic;
    public void ClearMusicSwitchString()
    {
        m_currentSwitchInMusic = string.Empty;
    }

    public void SetNoticedMusicLayer(bool _enableLayer)
    {
        // The values depend on whether the normal layer is normal or layer_1, or another layer.
        // Disabling sets noticed to 0, and sets the layer to 0 in the first group or 1 otherwise.
        // Enabling sets noticed to 1 and flips the layer value. Example: with layer_3 as normal,
        // enabling sets layer_3 to 0 and noticed to 1.
        if (!_enableLayer)
        {
            if (m_normalParameterName == "normal" || m_normalParameterName == "layer_1")
            {
                MonoSingleton<AudioManager>.instance.SetParameter(m_noticedEventName, m_normalParameterName, 0.0f, gameObject);
                MonoSingleton<AudioManager>.instance.SetParameter(m_noticedEventName, "noticed", 0.0f, gameObject);
            }

            if (m_normalParameterName != "normal" && m_normalParameterName != "layer_1")
            {
                MonoSingleton<AudioManager>.instance.SetParameter(m_noticedEventName, m_normalParameterName, 1.0f, gameObject);
                MonoSingleton<AudioManager>.instance.SetParameter(m_noticedEventName, "noticed", 0.0f, gameObject);
            }
        }
        else if (_enableLayer)
        {
            if (m_normalParameterName == "normal" || m_normalParameterName == "layer_1")
            {
                MonoSingleton<AudioManager>.instance.SetParameter(m_noticedEventName, m_normalParameterName, 1.0f, gameObject);
                MonoSingleton<AudioManager>.instance.SetParameter(m_noticedEventName, "noticed", 1.0f, gameObject);
            }

            if (m_normalParameterName != "normal" && m_normalParameterName != "layer_1")
            {
                MonoSingleton<AudioManager>.instance.SetParameter(m_noticedEventName, m_normalParameterName, 0.0f, gameObject);
                MonoSingleton<AudioManager>.instance.SetParameter(m_noticedEventName, "noticed", 1.0f, gameObject);
            }
        }
    }

    public void setNormalLayer(string parameterName)
    {
        m_normalParameterName = parameterName;

        // Example: going from normal to layer_2 sets layer_2 to 1, and normal to 0 and then back
        // to 1. Going from layer_2 to layer_3 sets layer_3 to 1 and layer_2 to 0. Choosing normal
        // sets both names to 0.
        if (parameterName == "normal")
        {
            MonoSingleton<AudioManager>.instance.SetParameter(m_currentPlayingEventName, parameterName, 0.0f, gameObject);
            MonoSingleton<AudioManager>.instance.SetParameter(m_currentPlayingEventName, m_lastParameterName, 0.0f, gameObject);
        }
        else
        {
            MonoSingleton<AudioManager>.instance.SetParameter(m_currentPlayingEventName, parameterName, 1.0f, gameObject);
            MonoSingleton<AudioManager>.instance.SetParameter(m_currentPlayingEventName, m_lastParameterName, 0.0f, gameObject);

            if(m_lastParameterName == "normal")
            {
                MonoSingleton<AudioManager>.instance.SetParameter(m_currentPlayingEventName, m_lastParameterName, 1.0f, gameObject);
            }
        }

        // Recorded so the next call can switch this layer off.
        m_lastParameterName = m_normalParameterName;
    }

    public void Stop()
    {

        // Nothing happens while no main event is recorded. Otherwise the main and combat events
        // are both stopped; the combat name and InCombat preset are only cleared by
        // StopCombatMusicOnly.
        if (m_currentPlayingEventName != string.Empty)
        {

            MonoSingleton<AudioManager>.instance.PostEvent(m_currentPlayingEventName, AudioManager.EventAction.Stop, gameObject);
            MonoSingleton<AudioManager>.instance.PostEvent(m_currentPlayingCombatMusic, AudioManager.EventAction.Stop, gameObject);
            m_currentPlayingEventName = string.Empty;

            if(!string.IsNullOrEmpty(m_currentSwitchInMusic))
            {
                m_currentSwitchInMusic = string.Empty;
            }
        }

    }
    public void StopCombatMusicOnly()
    {
        // Acts only while a combat event is recorded. It stops that event, removes the InCombat
        // preset, drops the noticed layer and re-arms the one-time alert theme.
        if (m_currentPlayingCombatMusic != string.Empty)
        {
            MonoSingleton<AudioManager>.instance.PostEvent(m_currentPlayingCombatMusic, AudioManager.EventAction.Stop, gameObject);
            m_currentPlayingCombatMusic = string.Empty;
            RemoveCombatPreset();
            SetNoticedMusicLayer(false);
            m_hasBeenAlerted = false;
        }
    }

    public void StopDelayedMusic()
    {
        if (co != null)
        {
            StopCoroutine(co);
        }
    }

    public void Pause()
    {
        // m_isPaused is set only when a main event is recorded.
        if(m_currentPlayingEventName != string.Empty)
        {
            MonoSingleton<AudioManager>.instance.PostEvent(m_currentPlayingEventName, AudioManager.EventAction.Pause, gameObject);
            m_isPaused = true;
        }
    }

    public void Resume()
    {
        // Posts resume even when no main event is recorded, and stops the combat event instead of
        // resuming it.
        MonoSingleton<AudioManager>.instance.PostEvent(m_currentPlayingEventName, AudioManager.EventAction.Resume,gameObject);
        MonoSingleton<AudioManager>.instance.PostEvent(m_currentPlayingCombatMusic, AudioManager.EventAction.Stop, gameObject);
        m_isPaused = false;
    }

    public void AddCombatPreset()
    {
        // With alert music off, the InCombat preset is never added.
        if(m_alertMusicOff)
        {
            return;
        }

        MonoSingleton<AudioManager>.instance.AddPreset("InCombat");
    }

    public void RemoveCombatPreset()
    {
        MonoSingleton<AudioManager>.instance.RemovePreset("InCombat");
    }

    public void EventNotice(EnemyDataScript ed)
    {

    }

    public void EventSuspect(EnemyDataScript ed)
    {
        // The noticed layer switches on at once and off after the enemy's searchTime in seconds.
        // Each call starts its own timer, so the first timer to finish turns the layer off.
        SetNoticedMusicLayer(true);
        StartCoroutine(TurnNoticedFalseTimer(ed.searchTime));
    }

    public void EventAlert(EnemyDataScript ed)
    {
        
    }

    public void EventPlaygroundAlert(int playgroundID)
    {
        if (_isBoss)
        {
            return;
        }

        if(m_alertMusicOff)
        {
            return;
        }

        // The hold timer is set before ALERT is applied, so Update does not replace the alert with
        // the playground's state for individualSrcWaitTime seconds.
        individualSrcTimer = individualSrcWaitTime;
        SetMusicAlertState(LevelState.PlaygroundInfo.ALERT_STATE.ALERT);

        // The sting is posted without a target object whenever currentMusicAlertState is not
        // ALERT.
        if(currentMusicAlertState != MUSIC_ALERT_STATE.ALERT)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Misc/Alert");
        }
    }

    IEnumerator TurnNoticedFalseTimer(float delay)
    {
        yield return new WaitForSeconds(delay);
        SetNoticedMusicLayer(false);
    }

    /// <summary>
    /// Ignored for bosses, for a repeat of the current state, and for a dead player. ALERT posts
    /// the alert theme only once until a reset, then zeroes calm and alert and cancels any pending
    /// return to normal. CAUTION sets both to 1 and stops combat music after 10 to 20 seconds.
    /// NORMAL resets everything.
    /// </summary>
    void SetMusicAlertState(LevelState.PlaygroundInfo.ALERT_STATE state)
    {
        if (_isBoss)
        {
            return;
        }

        if(currentAlertState == state)
        {
            return;
        }

        if(playerController.isDead())
        {
            return;
        }

        if (state == LevelState.PlaygroundInfo.ALERT_STATE.ALERT)
        {
            // Set on every ALERT, so StopCombatMusicOnly always has an event to stop afterwards.
            m_currentPlayingCombatMusic = "Music/Themes/Alert";

            if (!m_hasBeenAlerted)
            {
                MonoSingleton<AudioManager>.instance.PostEvent("Music/Themes/Alert", gameObject);
                AddCombatPreset();
                m_hasBeenAlerted = true;
            }

            // Also runs right after the block above, because that block has just set the flag.
            if (m_hasBeenAlerted)
            {
                MonoSingleton<AudioManager>.instance.SetParameter("Music/System/Alert", "calm", 0.0f,gameObject);
                MonoSingleton<AudioManager>.instance.SetParameter("Music/System/Alert", "alert", 0.0f, gameObject);

                if (combatNormal != null)
                    StopCoroutine(combatNormal);
            }
        }
        else if (state == LevelState.PlaygroundInfo.ALERT_STATE.CAUTION)
        {
            // Random hold of 10 to 20 seconds; for example, 14.2 means DelayToNormal stops combat
            // music after 14.2 seconds unless ALERT or a new CAUTION cancels it first.
            float combatTimer = UnityEngine.Random.Range(10.0f, 20.0f);
            MonoSingleton<AudioManager>.instance.SetParameter("Music/System/Alert", "calm", 1.0f, gameObject);
            MonoSingleton<AudioManager>.instance.SetParameter("Music/System/Alert", "alert", 1.0f, gameObject);

            if(playerController.isDead())
            {
                return;
            }

            if (combatNormal != null)
                StopCoroutine(combatNormal);

            combatNormal = StartCoroutine(DelayToNormal(combatTimer));
        }
        else if (state == LevelState.PlaygroundInfo.ALERT_STATE.NORMAL)
        {
            StopCombatMusicOnly();
            // The alert theme is stopped again by name, which covers the case where
            // StopCombatMusicOnly found no combat name.
            MonoSingleton<AudioManager>.instance.PostEvent("Music/Themes/Alert", AudioManager.EventAction.Stop, gameObject);
            RemoveCombatPreset();
            SetNoticedMusicLayer(false);
            m_hasBeenAlerted = false;
        }

        // Reached only without an early return, so a dead player leaves the state unchanged and
        // Update retries on later frames.
        currentAlertState = state;
    }

    IEnumerator DelayToNormal(float delay)
    {
        yield return new WaitForSeconds(delay);
        // Only combat music stops here; currentAlertState stays CAUTION until the playground
        // reports another state.
        StopCombatMusicOnly();
    }

    public void musicalObjectiveEvent()
    {
        // The counter grows without limit; values above 4 match no case and change nothing.
        m_eventNumber += 1;

        musicLayeringByEventNumber(m_eventNumber);
    }

    public void musicLayeringByEventNumber(int eventNumber)
    {
        // Acts only in the scene named Level_2-3; in other scenes the counter still increments but
        // no layer changes.
        if (sceneManager.currentSceneName == "Level_2-3")
        {
            m_eventNumber = eventNumber;

            switch (eventNumber)
            {
                // Event 0 sets every layer to 0 and names layer_1 as normal. Each event N from 1
                // to 4 turns on layer_1 and layer_(N+1) and names layer_(N+1) as normal. Example:
                // event 2 sets layer_1 and layer_3 to 1.
                case 0:
                    MonoSingleton<AudioManager>.instance.SetParameter("Music/Level/06/Stealth/2", "layer_1", 0.0f, gameObject);
                    MonoSingleton<AudioManager>.instance.SetParameter("Music/Level/06/Stealth/2", "layer_2", 0.0f, gameObject);
                    MonoSingleton<AudioManager>.instance.SetParameter("Music/Level/06/Stealth/2", "layer_3", 0.0f, gameObject);
                    MonoSingleton<AudioManager>.instance.SetParameter("Music/Level/06/Stealth/2", "layer_4", 0.0f, gameObject);
                    MonoSingleton<AudioManager>.instance.SetParameter("Music/Level/06/Stealth/2", "layer_5", 0.0f, gameObject);
                    m_normalParameterName = "layer_1";
                    break;
                case 1:
                    MonoSingleton<AudioManager>.instance.SetParameter("Music/Level/06/Stealth/2", "layer_1", 1.0f, gameObject);
                    MonoSingleton<AudioManager>.instance.SetParameter("Music/Level/06/Stealth/2", "layer_2", 1.0f, gameObject);
                    MonoSingleton<AudioManager>.instance.SetParameter("Music/Level/06/Stealth/2", "layer_3", 0.0f, gameObject);
                    MonoSingleton<AudioManager>.instance.SetParameter("Music/Level/06/Stealth/2", "layer_4", 0.0f, gameObject);
                    MonoSingleton<AudioManager>.instance.SetParameter("Music/Level/06/Stealth/2", "layer_5", 0.0f, gameObject);
                    m_normalParameterName = "layer_2";
                    break;
                case 2:
                    MonoSingleton<AudioManager>.instance.SetParameter("Music/Level/06/Stealth/2", "layer_1", 1.0f, gameObject);
                    MonoSingleton<AudioManager>.instance.SetParameter("Music/Level/06/Stealth/2", "layer_2", 0.0f, gameObject);
                    MonoSingleton<AudioManager>.instance.SetParameter("Music/Level/06/Stealth/2", "layer_3", 1.0f, gameObject);
                    MonoSingleton<AudioManager>.instance.SetParameter("Music/Level/06/Stealth/2", "layer_4", 0.0f, gameObject);
                    MonoSingleton<AudioManager>.instance.SetParameter("Music/Level/06/Stealth/2", "layer_5", 0.0f, gameObject);
                    m_normalParameterName = "layer_3";
                    break;
                case 3:
                    MonoSingleton<AudioManager>.instance.SetParameter("Music/Level/06/Stealth/2", "layer_1", 1.0f, gameObject);
                    MonoSingleton<AudioManager>.instance.SetParameter("Music/Level/06/Stealth/2", "layer_2", 0.0f, gameObject);
                    MonoSingleton<AudioManager>.instance.SetParameter("Music/Level/06/Stealth/2", "layer_3", 0.0f, gameObject);
                    MonoSingleton<AudioManager>.instance.SetParameter("Music/Level/06/Stealth/2", "layer_4", 1.0f, gameObject);
                    MonoSingleton<AudioManager>.instance.SetParameter("Music/Level/06/Stealth/2", "layer_5", 0.0f, gameObject);
                    m_normalParameterName = "layer_4";
                    break;
                case 4:
                    MonoSingleton<AudioManager>.instance.SetParameter("Music/Level/06/Stealth/2", "layer_1", 1.0f, gameObject);
                    MonoSingleton<AudioManager>.instance.SetParameter("Music/Level/06/Stealth/2", "layer_2", 0.0f, gameObject);
                    MonoSingleton<AudioManager>.instance.SetParameter("Music/Level/06/Stealth/2", "layer_3", 0.0f, gameObject);
                    MonoSingleton<AudioManager>.instance.SetParameter("Music/Level/06/Stealth/2", "layer_4", 0.0f, gameObject);
                    MonoSingleton<AudioManager>.instance.SetParameter("Music/Level/06/Stealth/2", "layer_5", 1.0f, gameObject);
                    m_normalParameterName = "layer_5";
                    break;
            }

        }
    }
}
