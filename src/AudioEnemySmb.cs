/*
 * Plays enemy audio from animator states. On entering or leaving a state it posts up to two fixed
 * event names through the AudioManager singleton. On entry it can also post a voice-over event
 * whose path is built from the enemy's name and voice number. Those two values and the enemy
 * object come from the AudioEnemyManager on the animator's object and are cached in this behaviour
 * once read. m_onFunction picks the callback: StateEnter skips exit, StateExit skips entry, and
 * none lets both post.
 */
using UnityEngine;
using DG.Tweening;

public class AudioEnemySmb : StateMachineBehaviour
{
    public specialFunction m_specialFunction;
    public OnFunction m_onFunction;
    public string m_fabricEventName;
    public string m_fabricEventName2;
    [Header("VO event")]
	public voEvent m_voEvent;
    public deathNumber m_deathNumber;
    /// <summary>
    /// Filled by GetVoEvent; stays null while m_voEvent is none.
    /// </summary>
    string m_voEventName;
    /// <summary>
    /// Suffix written by SetEnumNumber; it keeps its last value when m_deathNumber is none.
    /// </summary>
    string m_deathString;
    GameObject enemy;
    string enemyName;
    string enemyVoiceNumber;
    public enum OnFunction { none, StateEnter, StateExit }
    public enum specialFunction { none}
    public enum voEvent {none, PlayerSpotted , Death }
    /// <summary>
    /// _1 to _13 become two-digit suffixes and the named values become their own names; none picks
    /// the voice-over path without a suffix.
    /// </summary>
    public enum deathNumber { none, _1, _2, _3, _4, _5, _6, _7, _8, _9, _10, _11, _12,_13,  BigSnake, Dragon, Aerial, KunaiHit}

   public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {    
        base.OnStateEnter(animator, stateInfo, layerIndex);

        if (m_onFunction == OnFunction.StateExit)
        {
            return;
        }

        // Each lookup runs only while its cache is empty, so later entries reuse the first values;
        // these lines need an AudioEnemyManager on the animator's object.
        if (enemy == null) enemy = animator.gameObject.GetComponent<AudioEnemyManager>().m_thisEnemyGO.gameObject;
        if (string.IsNullOrEmpty(enemyName)) enemyName = animator.gameObject.GetComponent<AudioEnemyManager>().m_enemyName;
        if (string.IsNullOrEmpty(enemyVoiceNumber)) enemyVoiceNumber = animator.gameObject.GetComponent<AudioEnemyManager>().m_voiceNumber.ToString();

        SetEnumNumber();

        if (enemy != null)
        {
            if (!string.IsNullOrEmpty(m_fabricEventName)) MonoSingleton<AudioManager>.instance.PostEvent(m_fabricEventName, enemy.gameObject);
            if (!string.IsNullOrEmpty(m_fabricEventName2)) MonoSingleton<AudioManager>.instance.PostEvent(m_fabricEventName2, enemy.gameObject);
            // Without a death number the path has no suffix, e.g. enemyName Guard, voice number 2
            // and PlayerSpotted give Enemies/Guard/VO/2/Alert/PlayerSpotted.
            if(m_voEvent != voEvent.none && m_deathNumber == deathNumber.none)
            {
                GetVoEvent();
                if (m_voEvent == voEvent.PlayerSpotted) m_voEventName = "Alert/PlayerSpotted";
                if (m_voEvent == voEvent.Death) m_voEventName = "Death";
                if (!string.IsNullOrEmpty(m_voEventName)) MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + enemyName + "/VO/" + enemyVoiceNumber + "/" + m_voEventName, enemy.gameObject);
            }

            // With a death number the suffix is appended, e.g. Death with _3 gives
            // Enemies/Guard/VO/2/Death/03.
            if (m_voEvent != voEvent.none && m_deathNumber != deathNumber.none)
            {
                GetVoEvent();
                if (!string.IsNullOrEmpty(m_voEventName)) MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + enemyName + "/VO/" + enemyVoiceNumber + "/" + m_voEventName + "/" + m_deathString, enemy.gameObject);
               Debug.Log("activatedDeath" + enemyName + enemyVoiceNumber + m_voEventName);
            }
        }
    }

    /// <summary>
    /// Numbers are zero-padded to two digits to match event names: _1 becomes "01", _13 becomes
    /// "13".
    /// </summary>
    void SetEnumNumber()
    {
        // Only a matching value assigns, so none leaves m_deathString as it was.
        if (m_deathNumber == deathNumber._1) m_deathString = "01";
        if (m_deathNumber == deathNumber._2) m_deathString = "02";
        if (m_deathNumber == deathNumber._3) m_deathString = "03";
        if (m_deathNumber == deathNumber._4) m_deathString = "04";
        if (m_deathNumber == deathNumber._5) m_deathString = "05";
        if (m_deathNumber == deathNumber._6) m_deathString = "06";
        if (m_deathNumber == deathNumber._7) m_deathString = "07";
        if (m_deathNumber == deathNumber._8) m_deathString = "08";
        if (m_deathNumber == deathNumber._9) m_deathString = "09";
        if (m_deathNumber == deathNumber._10) m_deathString = "10";
        if (m_deathNumber == deathNumber._11) m_deathString = "11";
        if (m_deathNumber == deathNumber._12) m_deathString = "12";
        if (m_deathNumber == deathNumber._13) m_deathString = "13";
        if (m_deathNumber == deathNumber.Dragon) m_deathString = "Dragon";
        if (m_deathNumber == deathNumber.BigSnake) m_deathString = "BigSnake";
        if (m_deathNumber == deathNumber.Aerial) m_deathString = "Aerial";
        if (m_deathNumber == deathNumber.KunaiHit) m_deathString = "KunaiHit";
    }

    /// <summary>
    /// Maps the chosen VO event to its path segment; none leaves m_voEventName unchanged.
    /// </summary>
    void GetVoEvent()
    {
        if (m_voEvent == voEvent.PlayerSpotted) m_voEventName = "Alert/PlayerSpotted";
        if (m_voEvent == voEvent.Death) m_voEventName = "Death";
    }

   public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateExit(animator, stateInfo, layerIndex);

        if (m_onFunction == OnFunction.StateEnter)
        {
            return;
        }

        // With m_onFunction set to StateExit, OnStateEnter returns before caching, so enemy falls
        // back to the animator's own object here, not the manager's enemy object.
        if (enemy == null) enemy = animator.gameObject;
        if (enemy != null)
        {
            if (!string.IsNullOrEmpty(m_fabricEventName)) MonoSingleton<AudioManager>.instance.PostEvent(m_fabricEventName, enemy.gameObject);
            if (!string.IsNullOrEmpty(m_fabricEventName2)) MonoSingleton<AudioManager>.instance.PostEvent(m_fabricEventName2, enemy.gameObject);
        }  
    }
}
