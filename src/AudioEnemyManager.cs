/*
 * Turns one enemy's animation and state into positional audio events, posted through the
 * AudioManager singleton. Awake caches the Animator and enemy data. Start picks the enemy kind
 * from the object's name and, for warriors and archers, a random voice variant. Each Update
 * refreshes whether sound is enabled, watches for the sword-draw animation state and ages the
 * footstep surface materials. Surfaces arrive from triggers and from mesh collisions, and footstep
 * events resolve them by priority into the event path. Most handlers map incoming event names to
 * event paths and skip posting while m_enableSfx is false, but the voice handlers and the two
 * death calls do not check it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AudioEnemyManager : MonoBehaviour, IAudioFootstepReceiver {
    /// <summary>
    /// CheckIfAbove compares this squared, so the above effect applies only within 50 units of the
    /// player (2500 against the squared distance).
    /// </summary>
    float m_maxRange = 50f;
    /// <summary>
    /// Full cone width in degrees. CheckIfAbove halves it, so the enemy counts as above when the
    /// player-to-enemy direction is within 75 degrees of the enemy's up axis.
    /// </summary>
    float m_effectAngleRadius = 150f;

    private Animator m_animator;
    private EnemyDataScript m_enemyData;

    /// <summary>
    /// Stays true while the AlertUnsheathe state plays, so the draw-sword sound is posted once per
    /// entry into that state.
    /// </summary>
    private bool m_isPlayingMovements;
    /// <summary>
    /// Cleared by WaitForTrue after its delay.
    /// </summary>
    private bool m_isPlayingAttacks;

    /// <summary>
    /// Scratch values, overwritten on every CheckIfAbove call.
    /// </summary>
    private Vector3 heading;
    private float angle;

    /// <summary>
    /// Set by Start from the object's name. It is also the folder segment in every kind-specific
    /// voice path.
    /// </summary>
    public string m_enemyName;
    /// <summary>
    /// Selects the voice folder. For example, 2 gives paths under Enemies/Warrior/VO/2/. Start
    /// overwrites an inspector value for warriors and archers, and AudioEnemySetDialogOwner can
    /// overwrite it again.
    /// </summary>
    public int m_voiceNumber;
    /// <summary>
    /// Fallback surface used when neither a trigger material nor a mesh material is known. The
    /// Update aging never clears a material equal to this value.
    /// </summary>
    private string m_defaultMaterial = "Grass";
    /// <summary>
    /// Surfaces reported by SetFootstepTriggerMaterial win over mesh surfaces when a footstep
    /// resolves its material.
    /// </summary>
    private string m_currentTriggerMaterial;
    private string m_currentMeshMaterial;
    /// <summary>
    /// Last material resolved by a warrior footstep. CheckIfAbove builds its parameter paths from
    /// it.
    /// </summary>
    public string m_currentMaterial;

    /// <summary>
    /// Fetched in Start and read by UpdateDistance every frame for the main camera and by
    /// CheckIfAbove for the player.
    /// </summary>
    private GameManager gm;

    /// <summary>
    /// Seconds since the mesh material was last set. Update clears that material once this passes
    /// one second.
    /// </summary>
    private float lastFootstepEventTimer;
    private float lastFootstepTriggerEventTimer;
    /// <summary>
    /// UpdateDistance overwrites this every frame, so an inspector value lasts only until the first
    /// Update.
    /// </summary>
    public bool m_enableSfx = true;
    /// <summary>
    /// Awake sets this to the component's own object, replacing any inspector value.
    /// </summary>
    public GameObject m_thisEnemyGO;

    // Use this for initialization
    void Awake()
    {
        // Update and UpdateDistance use both components without null checks, so the object must
        // carry an Animator and an EnemyDataScript.
        m_animator = GetComponent<Animator>();
        m_enemyData = GetComponent<EnemyDataScript>();
        m_thisEnemyGO = gameObject;
    }

    public void DestroyThis()
    {
        // DestroyImmediate on this removes only this component. The GameObject and its other
        // components stay in place.
        DestroyImmediate(this);
    }

    void Start()
    {
        // UpdateDistance needs gm from the first Update on, and Start runs before that first
        // Update.
        gm = MonoSingleton<GameManager>.instance;

        SetEnemyName();
    }

    // Update is called once per frame
    void Update()
    {
        // Refreshes m_enableSfx before anything else this frame.
        UpdateDistance();

        AudioEnemyMiscStates();
        AudioEnemyMovements();

        // Mesh material aging: a material not refreshed for over a second is dropped. For example,
        // Stone set at 0 s is cleared on the first frame past 1 s, and footsteps then fall back to
        // the trigger material or Grass. Grass itself is never cleared. An already empty value
        // still differs from Grass, so the timer keeps resetting about once a second.
        lastFootstepEventTimer += Time.deltaTime;
        if (lastFootstepEventTimer > 1f && m_currentMeshMaterial != m_defaultMaterial)
        {
            m_currentMeshMaterial = string.Empty;
            lastFootstepEventTimer = 0f;
        }
        lastFootstepTriggerEventTimer += Time.deltaTime;
        // The trigger material ages the same way, so a trigger surface lasts only while
        // SetFootstepTriggerMaterial keeps being called.
        if (lastFootstepTriggerEventTimer > 1f && m_currentTriggerMaterial != m_defaultMaterial)
        {
            m_currentTriggerMaterial = string.Empty;
            lastFootstepTriggerEventTimer = 0f;
        }
    }

    /// <summary>
    /// The checks run in order with no else, so a later match wins: a name containing both Warrior
    /// and Hikaru ends as Hikaru. With no match the inspector value stays, and voices are picked
    /// only when the name is non-empty.
    /// </summary>
    void SetEnemyName()
    {

        if (gameObject.name.Contains("Warrior"))
        {
            m_enemyName = "Warrior";
        }
        if (gameObject.name.Contains("Archer"))
        {
            m_enemyName = "Archer";
        }
        if (gameObject.name.Contains("Hikaru"))
        {
            m_enemyName = "Hikaru";
        }

        if (!string.IsNullOrEmpty(m_enemyName))
            SetEnemyVoices();
    }

    /// <summary>
    /// Feeds the AboveEffect parameter of the warrior walk and run events for the current material,
    /// whatever the enemy kind. The value is the angle between the player-to-enemy vector and this
    /// enemy's up axis. Example: an enemy 10 units straight above the player gives heading (0,10,0)
    /// and angle 0, which is sent. An enemy level with the player gives 90, past the 75-degree
    /// limit, so no parameter is set.
    /// </summary>
    void CheckIfAbove()
    {
        if (!m_enableSfx)
            return;

        // Requires gm.player. The heading points from the player to this enemy.
        heading = transform.position - gm.player.transform.position;
        // Super fast distance check!
        if (heading.sqrMagnitude < m_maxRange * m_maxRange)
        {
            angle = Vector3.Angle(heading, transform.up);
            if (angle < m_effectAngleRadius * 0.5f)
            {
                Fabric.EventManager.Instance.SetParameter("Enemies/Warrior/Movements/Walk/" + m_currentMaterial, "AboveEffect", angle, gameObject);
                Fabric.EventManager.Instance.SetParameter("Enemies/Warrior/Movements/Run/" + m_currentMaterial, "AboveEffect", angle, gameObject);
            }
        }
    }

    void ApplyEffect()
    {

    }

    /// <summary>
    /// Unity calls this when a CharacterController on this object hits a collider while moving. A
    /// surface that carries an AudioMaterialManager is handed this manager.
    /// </summary>
    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        AudioMaterialManager matRec = hit.collider.GetComponent<AudioMaterialManager>();
        if (matRec != null)
        {
            matRec.SetFootstepMaterial(this, false);
        }
    }

    void UpdateDistance()
    {
        // Assume explicit false on dead
        if (m_enemyData.isDead)
        {
            // Once the enemy is dead, sound stays off on every frame, whatever the distance.
            m_enableSfx = false;
            return;
        }

        // Sound is enabled only within 40 units of the main camera. This range is separate from
        // the 50 units CheckIfAbove measures from the player.
        m_enableSfx = (Vector3.Distance(gm.GetMainCamera().transform.position, transform.position) < 40f);
    }

    public void SetFootstepTriggerMaterial(string currentMaterial)
    {
        m_currentTriggerMaterial = currentMaterial;
        // Resetting the timer keeps this trigger material for another second of Update aging.
        lastFootstepTriggerEventTimer = 0f;
    }

    public void SetFootstepMeshMaterial(string currentMaterial)
    {
        m_currentMeshMaterial = currentMaterial;
        // Resetting the timer keeps this mesh material for another second of Update aging.
        lastFootstepEventTimer = 0f;
    }

    void SetEnemyVoices()
    {

        // Random.Range with int arguments excludes its upper bound, so warriors get voice 1, 2 or
        // 3 and archers get 1 or 2. Hikaru and unnamed enemies keep their current m_voiceNumber.
        if ("Warrior" == m_enemyName)
        {
            m_voiceNumber = Random.Range(1, 4);
        }
        if ("Archer" == m_enemyName)
        {
            m_voiceNumber = Random.Range(1, 3);
        }
    }

    void AudioEnemyMiscStates()
    {
    }

    public void AudioDeathStinger()
    {
        // Posted without a GameObject and without checking m_enableSfx.
        MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Misc/DeathStinger");
    }

    public void StopSoundsWhenDying()
    {
        // Does not check m_enableSfx, which UpdateDistance already forces false once the enemy is
        // dead.
        MonoSingleton<AudioManager>.instance.PostEvent("Enemies/StopWhenDeath", gameObject);
    }

    public void AudioEnemyActionEvent(string animEventName)
    {
        // Every name goes to AudioWarriorActionEvent first, which applies its own m_enableSfx
        // check. The horn alert is handled afterwards.
        AudioWarriorActionEvent(animEventName);

        if (!m_enableSfx) return;

        if ("HornAlert" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Horn", gameObject);
        }
    }

    void AudioWarriorActionEvent(string animEventName)
    {
        if (!m_enableSfx) return;

        // The names are matched independently with no else. A name matching none of them posts
        // nothing.
        if ("WarriorSheathe" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Warrior/Actions/SheatheSword", gameObject);
        }
        if ("WarriorCautionUnsheathe" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Warrior/Actions/Caution/UnsheatheSword", gameObject);
        }
        if ("WarriorDrawSword" == animEventName)
        {
            // AudioEnemyMovements also posts this DrawSword event when the AlertUnsheathe state
            // begins.
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Warrior/Attacks/DrawSword", gameObject);
        }
    }

    void AudioWarriorAttackEvent(string animEventName)
    {
        if (!m_enableSfx) return;

        if ("WarriorLightAttack" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Warrior/Attacks/LightAttack/Attack", gameObject);
        }
        if ("WarriorQuickAttack" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Warrior/Attacks/QuickAttack/Attack", gameObject);
        }
        // The warrior alert signal posts the LightBeacon shoot event under the warrior folder, and
        // the archer has its own counterpart.
        if ("WarriorAlertSignal" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Warrior/Attacks/LightBeacon/Shoot", gameObject);
        }
        if ("WarriorShieldActivate" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Warrior/Attacks/Shield/Activate", gameObject);
        }
    }

    /// <summary>
    /// Archer attack names map one-to-one to archer attack events.
    /// </summary>
    void AudioArcherAttackEvent(string animEventName)
    {
        if (!m_enableSfx) return;

        if ("ArcherLightArrow" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Archer/Attacks/LightArrow/Attack", gameObject);
        }
        if ("ArcherNormalArrow" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Archer/Attacks/NormalArrow/Attack", gameObject);
        }
        if ("ArcherAlertSignal" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Archer/Attacks/LightBeacon/Shoot", gameObject);
        }
        if ("ArcherAimBow" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Archer/Attacks/Aim", gameObject);
        }
    }

    void AudioHikaruAttackEvent(string animEventName)
    {
        if (!m_enableSfx) return;

        // Hikaru attack names map one-to-one to Hikaru attack events.
        if ("HikaruAreaAttack" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Hikaru/Attacks/AreaAttack", gameObject);
        }
        if ("HikaruLightAttack" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Hikaru/Attacks/LightAttack", gameObject);
        }
    }

    void AudioHikaruActionEvent(string animEventName)
    {
        if (!m_enableSfx) return;

        // The Hikaru light-start name posts under the warrior LightRemote path.
        if ("EnemyLightStart" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Warrior/Attacks/LightRemote/Start", gameObject);
        }
    }

    void AudioHikaruDamageEvent(string animEventName)
    {
        if (!m_enableSfx) return;

        // HikaruDamageTaken1 maps to the Taken/1 path and the aerial name to Taken/Aerial.
        if ("HikaruDamageTaken1" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Hikaru/Damage/Taken/1", gameObject);
        }
        if ("HikaruDamageTakenAerial" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Hikaru/Damage/Taken/Aerial", gameObject);
        }
    }

    void AudioYamiDamageEvent(string animEventName)
    {
        if (!m_enableSfx) return;

        // Yami damage, attack and voice events use fixed paths with no voice number.
        if ("YamiDamageTaken" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Yami/Damage/Taken", gameObject);
        }
    }

    void AudioYamiAttackEvent(string animEventName)
    {
        if (!m_enableSfx) return;

        if ("YamikillAragami" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Yami/killAragami/Stab", gameObject);
        }
    }

    void AudioYamiVoiceEvent(string animEventName)
    {
        if (!m_enableSfx) return;

        if ("YamiVoiceAttack" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Yami/VO/Attack", gameObject);
        }
        if ("YamiVoiceLaugh" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Yami/VO/Laugh", gameObject);
        }
        if ("YamiVoiceDamageTaken" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Yami/VO/DamageTaken", gameObject);
        }
    }

    void AudioWarriorFootstepEvent(string animEventName)
    {
        if (!m_enableSfx) return;

        // The surface is resolved by priority: trigger material, then mesh material, then Grass.
        // Example: with trigger Water and mesh Stone both set, WarriorWalk posts
        // Enemies/Warrior/Movements/Walk/Water. Once both have aged out, it posts .../Walk/Grass.
        if (!string.IsNullOrEmpty(m_currentTriggerMaterial))
        {
            m_currentMaterial = m_currentTriggerMaterial;
        }
        else if (!string.IsNullOrEmpty(m_currentMeshMaterial))
        {
            m_currentMaterial = m_currentMeshMaterial;
        }
        else
        {
            m_currentMaterial = m_defaultMaterial;
        }

        // Runs after the material is resolved, so the AboveEffect parameter targets the same path
        // about to be posted.
        CheckIfAbove();

        if ("WarriorWalk" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Warrior/Movements/Walk/" + m_currentMaterial, gameObject);
        }
        if ("WarriorRun" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Warrior/Movements/Run/" + m_currentMaterial, gameObject);
        }
        // The gentle gait reuses the walk footstep path.
        if ("WarriorGentle" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Warrior/Movements/Walk/" + m_currentMaterial, gameObject);
        }
    }

	private void AudioWarriorFoleyEvent(string animEventName)
	{
		if (!m_enableSfx) return;

		// Foley events do not depend on the surface material.
		if ("WarriorWalk" == animEventName)
		{
			MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Warrior/Movements/Walk/Foley", gameObject);
		}
		if ("WarriorRun" == animEventName)
		{
			MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Warrior/Movements/Run/Foley", gameObject);
		}
		// Turn and gentle gaits reuse the walk foley event.
		if ("WarriorTurn" == animEventName)
		{
			MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Warrior/Movements/Walk/Foley", gameObject);
		}
		if ("WarriorGentle" == animEventName)
		{
			MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Warrior/Movements/Walk/Foley", gameObject);
		}
	}

	private void AudioArcherFoleyEvent(string animEventName)
	{
		if (!m_enableSfx) return;

		if ("ArcherWalk" == animEventName)
		{
			MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Archer/Movements/Walk/Foley", gameObject);
		}
		if ("ArcherRun" == animEventName)
		{
			MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Archer/Movements/Run/Foley", gameObject);
		}
		if ("ArcherTurn" == animEventName)
		{
			MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Archer/Movements/Walk/Foley", gameObject);
		}
		if ("ArcherGentle" == animEventName)
		{
			MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Archer/Movements/Walk/Foley", gameObject);
		}
	}

	private void AudioArcherFoleyBowEvent(string animEventName)
	{
		if (!m_enableSfx) return;

		// Walk and run both post the same bow-handling event.
		if ("ArcherWalk" == animEventName)
		{
			MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Archer/Movements/BowHandling", gameObject);
		}
		if ("ArcherRun" == animEventName)
		{
			MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Archer/Movements/BowHandling", gameObject);
		}
	}

	private void AudioHikaruFoleyEvent(string animEventName)
	{
		if (!m_enableSfx) return;

		// Walk and run both post the same Hikaru foley event.
		if ("HikaruWalk" == animEventName)
		{
			MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Hikaru/Movements/Foley", gameObject);
		}
		if ("HikaruRun" == animEventName)
		{
			MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Hikaru/Movements/Foley", gameObject);
		}
	}

    /// <summary>
    /// Unlike most handlers, this does not check m_enableSfx, so lines post even when the enemy is
    /// dead or beyond 40 units. Paths combine kind and voice number. For example, a Warrior with
    /// voice 2 and WarriorAlerted posts Enemies/Warrior/VO/2/Alert/PlayerSpotted.
    /// </summary>
    void AudioWarriorVoiceEvent(string animEventName)
    {
        if ("WarriorAlerted" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/Alert/PlayerSpotted", gameObject);
        }
        if ("WarriorBlinded" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/Blinded", gameObject);
        }
        if ("WarriorShinen" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/Shinen", gameObject);
        }
        // A second match on the same name adds the shared Shinen drag sound after the voice line.
        if ("WarriorShinen" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Aragami/ShadowPowers/Shinen/Drag", gameObject);
        }
        if ("WarriorLostTarget" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/Alert/StopSearch", gameObject);
        }
        if ("WarriorAttack" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/Attack/SwordSwing", gameObject);
        }
        if ("WarriorStopSearch" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/Caution/StopSearch", gameObject);
        }
        if ("WarriorCaution" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/Caution/NoticeReaction", gameObject);
        }

        // Death names map to kill lines, and several share one. Death/08 and Death/01 both give
        // YureiKill/01, and Death/13 and Death/06 both give YureiKill/04.
        if ("Death/09" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/ShirigamiKill/04", gameObject);
        }
        if ("Death/08" == animEventName || "Death/01" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/YureiKill/01", gameObject);
        }
        if ("Death/11" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/YureiKill/02", gameObject);
        }
        if ("Death/12" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/YureiKill/03", gameObject);
        }
        if ("Death/13" == animEventName || "Death/06" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/YureiKill/04", gameObject);
        }
        if ("Death/07" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/YureiKill/05", gameObject);
        }
        if ("Death/03" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/Kill/03", gameObject);
        }
        if ("Death/04" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/Kill/04", gameObject);
        }
        if ("Death/02" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/Kill/02", gameObject);
        }
        if ("Death/10" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/Kill/10", gameObject);
        }

        // Special kills go to the AerialKill and ShadowKill folders instead of numbered kill
        // lines.
        if ("Death/Aerial" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/AerialKill/01", gameObject);
        }
        if ("Death/Dragon" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/ShadowKill/Dragon/01", gameObject);
        }
        if ("Death/BigSnake" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/ShadowKill/BigSnake/01", gameObject);
        }
        if ("Death/SmallSnake" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/ShadowKill/Snakes/01", gameObject);
        }
        if ("Death/KunaiHit" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/KunaiHit", gameObject);
        }
        // SearchForPlayer and Caution/FindCorpse carry no kind prefix, so the warrior and archer
        // voice handlers both respond to these names.
        if ("SearchForPlayer" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/Caution/SearchForPlayer", gameObject);
        }
        if ("Caution/FindCorpse" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/Caution/FindCorpse", gameObject);
        }
    }

    /// <summary>
    /// Uses the same unchecked posting and path scheme as the warrior voices, but deaths go to
    /// Death/ lines.
    /// </summary>
    void AudioArcherVoiceEvent(string animEventName)
    {
        if ("ArcherAlerted" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/Alert/PlayerSpotted", gameObject);
        }
        if ("ArcherLostTarget" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/Alert/StopSearch", gameObject);
        }
        if ("ArcherBlinded" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/Blinded", gameObject);
        }
        if ("ArcherShinen" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/Shinen", gameObject);
        }
        // As for warriors, Shinen posts the shared drag sound after the voice line.
        if ("ArcherShinen" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Aragami/ShadowPowers/Shinen/Drag", gameObject);
        }
        if ("ArcherStopSearch" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/Caution/StopSearch", gameObject);
        }
        if ("ArcherCaution" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/Caution/NoticeReaction", gameObject);
        }

        // Death/09, Death/13, Death/06 and Death/04 all end on the Death/04 line.
        if ("Death/09" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/Death/04", gameObject);
        }
        if ("Death/08" == animEventName || "Death/01" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/Death/01", gameObject);
        }
        if ("Death/11" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/Death/02", gameObject);
        }
        if ("Death/12" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/Death/03", gameObject);
        }
        if ("Death/13" == animEventName || "Death/06" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/Death/04", gameObject);
        }
        if ("Death/07" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/Death/07", gameObject);
        }
        if ("Death/03" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/Death/03", gameObject);
        }
        if ("Death/04" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/Death/04", gameObject);
        }
        if ("Death/02" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/Death/02", gameObject);
        }
        // Death/05 has its own line here.
        if ("Death/05" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/Death/05", gameObject);
        }
        if ("Death/10" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/Death/10", gameObject);
        }

        if ("Death/Aerial" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/Death/Aerial", gameObject);
        }
        if ("Death/Dragon" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/Death/Dragon", gameObject);
        }
        if ("Death/BigSnake" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/Death/BigSnake", gameObject);
        }
        if ("Death/SmallSnake" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/Death/Snakes", gameObject);
        }
        if ("Death/KunaiHit" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/KunaiHit", gameObject);
        }
        if ("SearchForPlayer" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/Caution/SearchForPlayer", gameObject);
        }
        if ("Caution/FindCorpse" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/" + m_enemyName + "/VO/" + m_voiceNumber + "/Caution/FindCorpse", gameObject);
        }
    }

    void AudioHikaruVoiceEvent(string animEventName)
    {
        // Fixed Hikaru paths with no voice number and no m_enableSfx check.
        if ("HikaruAreaAttack" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Hikaru/VO/AreaAttack", gameObject);
        }
        if ("HikaruLightSlash" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Hikaru/VO/LightSlash", gameObject);
        }
        if ("HikaruDamageTaken" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Hikaru/VO/DamageTaken", gameObject);
        }
        if ("HikaruDamageTakenAerial" == animEventName)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Hikaru/VO/DamageTaken/Aerial", gameObject);
        }
    }

    /// <summary>
    /// Posts DrawSword once per entry into the AlertUnsheathe state on animator layer 0. Outside
    /// that state, the flag goes true and back to false within the same call. On the first frame
    /// inside, the sound posts and the flag stays true, which suppresses repeats until a frame
    /// outside the state clears it. This path does not check m_enableSfx.
    /// </summary>
    void AudioEnemyMovements()
    {
        /*######## ENEMY ALERTED / CAUTION STATES ########*/
        if (!m_isPlayingMovements)
        {
            if (m_animator.GetCurrentAnimatorStateInfo(0).IsName("AlertUnsheathe"))
            {
                MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Warrior/Attacks/DrawSword", gameObject);
            }
            m_isPlayingMovements = true;
        }
        if (m_isPlayingMovements)
        {
            if (!m_animator.GetCurrentAnimatorStateInfo(0).IsName("AlertUnsheathe"))
            {
                m_isPlayingMovements = false;
            }
        }
    }

    void AudioEnemyAttacks()
    {
        if (m_isPlayingAttacks)
        {

        }
        if (!m_isPlayingAttacks)
        {

        }
    }

    IEnumerator WaitForTrue(float delay)
    {
        yield return GARRINO.WaitForRealSeconds(delay);
        // Runs after the yielded wait of delay seconds.
        m_isPlayingAttacks = false;
    }
}
