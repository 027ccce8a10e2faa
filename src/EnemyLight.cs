/*
 * Controls a floating light that an enemy can summon or that stands in the level on its own. Each
 * Update picks targetPos from the current ENEMY_LIGHT_STATE, adds orbit or bobbing offsets to get
 * targetPosLight, and moves toward it at moveSpeed; SetState runs the entry actions for each
 * state. Summoned lights circle one unit above their summoner and are made non-reseteable, while
 * free lights start in GATEKEEP and hold their place. Exploder lights react to trigger contacts:
 * once a SphereCastBetweenPoints test toward the player or a Sakkaku returns false, explosion mode
 * starts and the light chases. After explosionTime, ExplodeCoroutine pushes rigidbodies and lets
 * contacts take damage until its window ends. On the multiplayer master, turning on, turning off
 * and exploding are sent to other clients over Photon RPCs.
 */
using System.Collections;
using UnityEngine;

public class EnemyLight : MonoBehaviour, IReseteable
{
    public enum ENEMY_LIGHT_STATE
    {
        OFF = 0,
        IDLE = 1,
        CHASE = 2,
        GATEKEEP = 3,
        CHASE_ENDLESS = 4,
    }
    public bool exploderLight = false;
    public GARRINOTimer checkChaseTimer;
    public bool hasExploded = false;
    public bool explosionModeTriggered = false;


    /// <summary>
    /// Seconds since explosion mode started; Explode runs once this reaches explosionTime.
    /// </summary>
    private float explosionTimer = 0.0f;

    [Header("Settings")]

    public ENEMY_LIGHT_STATE currentState = ENEMY_LIGHT_STATE.IDLE;
    public float gatekeepTime = 6.0f;
    public float explosionTime = 3.0f;

    // Reset
    private Vector3 originalPosition;
    public bool isReseteable = true;

    [Header("Movement")]
    public float moveSpeed = 1.0f;
    public float idleSpeedFactor = 2.0f;
    public float idleSpeedFactorVertical = 4.0f;
    public float idleSpiralRadius = 1.0f;
    public float idleSpiralRadiusVertical = 1.0f;

    [Header("Target")]

    public Vector3 targetPos;
    /// <summary>
    /// Summoned lights anchor one unit above the summoner; free lights use their own position, so
    /// Init leaves them where they stand.
    /// </summary>
    public Vector3 Origin
    {
        get
        {
            if (summoner != null)
            {
                return summoner.transform.position + Vector3.up;
            }
            else
                return transform.position;
        }
    }
    public Vector3 targetDirection;
    public EnemyDataScript summoner;
    /// <summary>
    /// -1 means no limit; any other value counts down in Update, and the light turns off and is
    /// destroyed one second after it reaches zero.
    /// </summary>
    public float aliveTime = -1.0f;
    private Vector3 targetPosLight;

    [Header("Visuals")]

    public ParticleSystem particlesLight;
    public ParticleSystem particlesPulse;
    public GameObject particlesLightExplosionPrefab;
    private PointLightScript pointLightC;
    // Time alive
    private float timeAlive;
    /// <summary>
    /// Phase of the vertical bob, offset from timeAlive by a further random 0–10 s.
    /// </summary>
    private float timeAliveRandom;
    private float timerGatekeep;

    public SphereCollider colliderExplosion;

    [Header("Audio")]
    private bool _disableStartChaseAudio = false;

    public int reseteableID;
    public PhotonView flyingPatrolerView;

    public void SetReseteableID(int id)
    {
        reseteableID = id;
    }
    public int GetReseteableID()
    {
        return reseteableID;
    }

    private void Awake()
    {
        pointLightC = GetComponent<PointLightScript>();
        targetPos = transform.position;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    /// <summary>
    /// Puts the light back at its Start position and reruns Init, which restores the state, timers,
    /// collider and particle emission.
    /// </summary>
    public void TriggerReset()
    {
        if (!isReseteable)
            return;
        transform.position = originalPosition;
        Init();
    }

    public void DestroyThis()
    {
        if (!isReseteable)
            return;
        // Destroys only this component; the GameObject and its particles remain.
        Destroy(this);
    }

    public void ReseteableTriggered()
    {
        if (!isReseteable)
            return;
        // Called from Explode and TriggerStart, so LevelState holds this light among its
        // reseteables.
        MonoSingleton<LevelState>.instance.AddReseteable(this);
    }

    void Start()
    {
        // Captured once here, so TriggerReset always returns to where the light stood at Start.
        originalPosition = transform.position;
        MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Warrior/Attacks/LightRemote/Loop", gameObject, MonoSingleton<AudioManager>.instance.m_atStartWaitTime);

        checkChaseTimer = new GARRINOTimer(0.25f);

        Init();

    }
    public void Init()
    {
        if (summoner != null)
        {
            // force makes SetState run TurnOn even when currentState already holds IDLE, its
            // default.
            SetState(ENEMY_LIGHT_STATE.IDLE, true);
            isReseteable = false;
        }
        else
        {
            SetState(ENEMY_LIGHT_STATE.GATEKEEP, true);
        }
        timeAlive = Random.Range(0.0f, 5.0f);
        timeAliveRandom = timeAlive + Random.Range(0.0f, 10.0f);
        timerGatekeep = 0.0f;
        hasExploded = false;
        explosionModeTriggered = false;
        explosionTimer = 0.0f;

        targetPos = Origin;

        targetPosLight = targetPos;
        // Snaps straight to the anchor instead of gliding there.
        transform.position = targetPosLight;

        colliderExplosion.enabled = true;

        particlesLight.EnableEmission(true);
        if (exploderLight)
        {
            particlesPulse.EnableEmission(true);
            particlesPulse.SetEmissionRate(1.0f);
        }
        else
        {
            particlesPulse.EnableEmission(false);
        }
    }

    void Update()
    {
        // On non-master clients, a boss's light skips all movement, timers and state checks.
        if (summoner != null && MonoSingleton<GameManager>.instance.MultiAndNonMaster() && summoner.IsBoss())
        {
            return;
        }

        if (summoner != null && summoner.isDead)
        {
            // This repeats each frame while the summoner is dead; after the first call, SetState
            // returns early.
            SetState(ENEMY_LIGHT_STATE.OFF);
            return;
        }

        switch (currentState)
        {
            case ENEMY_LIGHT_STATE.OFF:
                targetPos = transform.position;
                targetPosLight = transform.position;
                break;
            case ENEMY_LIGHT_STATE.IDLE:
                targetPos = Origin;
                // Traces a circle of radius idleSpiralRadius in XZ at idleSpeedFactor radians per
                // second, plus a vertical sine bob; with the defaults the circle takes 2π/2 ≈ 3.14
                // s and the bob 2π/4 ≈ 1.57 s.
                targetPosLight.x = targetPos.x + idleSpiralRadius * Mathf.Cos(timeAlive * idleSpeedFactor);
                targetPosLight.z = targetPos.z + idleSpiralRadius * Mathf.Sin(timeAlive * idleSpeedFactor);
                targetPosLight.y = targetPos.y + idleSpiralRadiusVertical * Mathf.Sin(timeAliveRandom * idleSpeedFactorVertical);

                break;
            case ENEMY_LIGHT_STATE.GATEKEEP:
                targetPosLight.x = targetPos.x;
                targetPosLight.z = targetPos.z;
                targetPosLight.y = targetPos.y + idleSpiralRadiusVertical * Mathf.Sin(timeAliveRandom * idleSpeedFactorVertical);
                // Only summoned lights leave GATEKEEP. timerGatekeep restarts on each entry to it.
                if (summoner != null)
                {
                    timerGatekeep += Time.deltaTime;
                    if (timerGatekeep >= gatekeepTime)
                    {
                        SetState(ENEMY_LIGHT_STATE.IDLE);
                    }
                }
                break;
            case ENEMY_LIGHT_STATE.CHASE:
                targetPosLight.x = targetPos.x;
                targetPosLight.z = targetPos.z;
                targetPosLight.y = targetPos.y + idleSpiralRadiusVertical * Mathf.Sin(timeAliveRandom * idleSpeedFactorVertical);
                // Distance is measured to targetPos without the bob offset, so the switch to
                // GATEKEEP comes when the light passes close to the unbobbed point.
                if (Vector3.Distance(targetPos, transform.position) < 0.25f)
                {
                    SetState(ENEMY_LIGHT_STATE.GATEKEEP);
                }
                break;
            case ENEMY_LIGHT_STATE.CHASE_ENDLESS:
                // Within 0.25 units of targetPos, the light only bobs over it.
                if (Vector3.Distance(targetPos, transform.position) < 0.25f)
                {
                    targetPosLight = targetPos;
                    targetPosLight.y = targetPos.y + idleSpiralRadiusVertical * Mathf.Sin(timeAliveRandom * idleSpeedFactorVertical);
                }
                else
                {
                    // The target is pushed one unit ahead along targetDirection from the current
                    // position each frame, so the light keeps flying in a straight line while it
                    // stays more than 0.25 units away.
                    targetPos = transform.position + targetDirection;
                    targetPosLight = targetPos;
                    targetPosLight.y = targetPos.y + idleSpiralRadiusVertical * Mathf.Sin(timeAliveRandom * idleSpeedFactorVertical);
                }
                break;
        }

        if (hasExploded)
        {
            // After exploding, the light holds still whatever its state.
            targetPos = transform.position;
            targetPosLight = transform.position;
        }

        if (currentState != ENEMY_LIGHT_STATE.OFF)
        {
            // Movement and both phase timers pause while OFF.
            transform.position = Vector3.MoveTowards(transform.position, targetPosLight, moveSpeed * Time.deltaTime);
            timeAlive += Time.deltaTime;
            timeAliveRandom += Time.deltaTime;
        }

        if (explosionModeTriggered)
        {
            explosionTimer += Time.deltaTime;
            if (explosionTimer >= explosionTime)
            {
                // Explode returns early once hasExploded is set, so later frames past
                // explosionTime do nothing more.
                Explode();
            }
        }

        // Compares exactly with the -1 sentinel; setting it back to -1 on expiry stops the
        // countdown from firing twice.
        if (aliveTime != -1.0f)
        {
            aliveTime -= Time.deltaTime;
            if (aliveTime <= 0.0f)
            {
                aliveTime = -1.0f;
                TurnOff();
                Destroy(gameObject, 1.0f);
            }
        }

    }

    private void SetState(ENEMY_LIGHT_STATE state, bool force = false)
    {
        // Re-entering the current state is ignored unless force is set, so entry actions such as
        // the charge sound run only on a real change.
        if (currentState == state && !force)
            return;
        currentState = state;
        switch (currentState)
        {
            case ENEMY_LIGHT_STATE.OFF:
                TurnOff();
                break;
            case ENEMY_LIGHT_STATE.IDLE:
                TurnOn();
                break;
            case ENEMY_LIGHT_STATE.CHASE:
                TurnOn();
                StartChaseAudio();
                break;
            case ENEMY_LIGHT_STATE.CHASE_ENDLESS:
                TurnOn();
                MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Warrior/Attacks/EnemyLight/Explosion/Charge", gameObject);
                break;
            case ENEMY_LIGHT_STATE.GATEKEEP:
                TurnOn();
                _disableStartChaseAudio = false;
                // Each entry restarts the gatekeep countdown and clears the chase audio flag.
                timerGatekeep = 0.0f;
                break;
        }
    }

    private void StartChaseAudio()
    {
        if (!_disableStartChaseAudio)
        {
            _disableStartChaseAudio = true;
        }
    }


    public void SetSummoner(EnemyDataScript g)
    {
        summoner = g;
    }

    public void SetTargetPos(Vector3 pos, ENEMY_LIGHT_STATE chaseMode = ENEMY_LIGHT_STATE.CHASE)
    {
        targetPos = pos;
        // The direction is fixed at call time and normalised; in CHASE_ENDLESS, Update keeps
        // extending the path along it.
        targetDirection = (targetPos - transform.position).normalized;
        SetState(chaseMode);
    }

    public void TurnOn(float time = 1.0f)
    {
        pointLightC.TurnOn(time, false);
        particlesLight.EnableEmission(true);
        if (exploderLight)
        {
            particlesPulse.EnableEmission(true);
        }
        // Only the master with a summoner broadcasts, and it does so through the summoner's
        // PhotonView rather than flyingPatrolerView.
        if (MonoSingleton<GameManager>.instance.MultiAndMaster() && summoner != null)
        {
            summoner.GetComponent<PhotonView>().RPC("TurnOnEnemyLightRemote", PhotonTargets.Others);
        }

    }

    public void TurnOff(float time = 1.0f)
    {
        // Also stops the pulse system and the looping sound posted in Start.
        pointLightC.TurnOff(time, true);
        particlesLight.EnableEmission(false);
        particlesPulse.EnableEmission(false);
        particlesPulse.Stop();
        if (MonoSingleton<GameManager>.instance.MultiAndMaster() && summoner != null)
        {
            summoner.GetComponent<PhotonView>().RPC("TurnOffEnemyLightRemote", PhotonTargets.Others);
        }
        MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Warrior/Attacks/LightRemote/Loop", AudioManager.EventAction.Stop, gameObject);
    }


    public IEnumerator ExplodeCoroutine(float timeExploding)
    {
        if (hasExploded)
        {
            yield break;
        }
        // Reports a noise at the blast point to aiBlackboard, with the value 16, before anything
        // else.
        MonoSingleton<aiBlackboard>.instance.Noise(transform.position, 16f);

        // Set before the wait below, so for timeExploding seconds OnTriggerStay treats contacts as
        // hits: players take damage, Sakkaku are activated and non-boss enemies die.
        hasExploded = true;
        MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Warrior/Attacks/EnemyLight/Explosion/Explode", gameObject);
        GameObject g = Instantiate(particlesLightExplosionPrefab, transform.position, Quaternion.identity) as GameObject;
        // In single player, the effect is parented to the level's temporary folder.
        if (!MonoSingleton<GameManager>.instance.GetIsMultiplayer())
        {
            g.transform.SetParent(MonoSingleton<LevelState>.instance.GetTemporaryFolder().transform);
        }
        TurnOff(0.0f);

        // Rigidbodies within 3 units get an explosion force of 1000 with radius 6 and an upward
        // modifier of 1.
        Collider[] colliders = Physics.OverlapSphere(transform.position, 3.0f);
        foreach (Collider hit in colliders)
        {
            Rigidbody rb = hit.GetComponent<Rigidbody>();

            if (rb != null)
                rb.AddExplosionForce(1000.0f, transform.position, 6.0f, 1.0f);
        }

        yield return new WaitForSeconds(timeExploding);
        // hasExploded stays true after this; only Init clears it.
        colliderExplosion.enabled = false;
        SetState(ENEMY_LIGHT_STATE.OFF);
    }

    private void OnTriggerStay(Collider c)
    {
        // Only exploder lights that are not OFF react to contacts.
        if (!exploderLight)
            return;
        if (currentState == ENEMY_LIGHT_STATE.OFF)
            return;

        if (MonoSingleton<GameManager>.instance.MultiAndNonMaster())
        {
            OnTriggerStayNonMaster(c);
            return;
        }

        bool check = false;

        // Count() is called once for each contact call, for any collider, before the tag checks.
        if (checkChaseTimer.Count())
        {
            check = true;
        }

        if (c.CompareTag("Player"))
        {
            if (c.gameObject.GetComponent<PlayerController>().leaping)
                return;
            if (c.gameObject.GetComponent<PlayerController>().isDead())
                return;
            if (c.gameObject.GetComponent<ShadowSystemsController>().IsKage())
                return;

            //Check si el player esta en la direccion de la explosion
            if (!Physics.Raycast(transform.position, (c.transform.position - transform.position).normalized, colliderExplosion.radius * 2.0f, GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.ARAGAMI_MOVEMENT)))
            {
                // The ray found nothing in the ARAGAMI_MOVEMENT mask within twice the explosion
                // radius toward the player, so this contact is dropped.
                return;
            }

            // Checks run from the strongest state down: after the explosion the player takes
            // damage; in explosion mode the light retargets a straight chase one unit above the
            // player; otherwise the sight test may start explosion mode.
            if (hasExploded)
            {
                c.GetComponent<PlayerController>().ReceiveDamage(true);
            }
            else if (explosionModeTriggered)
            {
                SetTargetPos(c.transform.position + Vector3.up, ENEMY_LIGHT_STATE.CHASE_ENDLESS);
            }
            else if (check && !GARRINO.SphereCastBetweenPoints(transform.position, c.gameObject.GetComponent<PlayerController>().boneChest.position, 0.1f, GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.AI_VISION)))
            {
                // Reached when check is true and SphereCastBetweenPoints from the light to the
                // player's chest bone, with radius 0.1 on the AI_VISION mask, returns false.
                StartExplosionMode();
            }
        }
        else if (c.CompareTag("Sakkaku"))
        {
            if (hasExploded)
            {
                c.GetComponent<Sakkaku>().Activate();
            }
            else if (explosionModeTriggered)
            {
                SetTargetPos(c.transform.position + Vector3.up, ENEMY_LIGHT_STATE.CHASE_ENDLESS);
            }
            else if (check && !GARRINO.SphereCastBetweenPoints(transform.position, c.gameObject.transform.position + Vector3.up, 0.1f, GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.AI_VISION)))
            {
                StartExplosionMode();
            }
        }
        else if (c.CompareTag("Enemy"))
        {
            // Bosses are exempt; other enemies touching the light during the blast window die with
            // the Explosion kill type.
            if (hasExploded && !c.gameObject.GetComponent<EnemyDataScript>().IsBoss())
            {
                c.GetComponent<EnemyController>().eds.SimpleDie(Constants.KillTypes.Explosion, true, true);
            }
        }



    }

    /// <summary>
    /// Client-side handling: only players count, and the only effect is damage after the explosion;
    /// explosion mode and chasing stay with the master.
    /// </summary>
    public void OnTriggerStayNonMaster(Collider c)
    {


        if (c.CompareTag("Player"))
        {
            if (c.gameObject.GetComponent<PlayerController>().leaping)
                return;
            if (c.gameObject.GetComponent<PlayerController>().isDead())
                return;
            if (c.gameObject.GetComponent<ShadowSystemsController>().IsKage())
                return;
        }
        else
        {
            return;
        }

        //Check si el player esta en la direccion de la explosion
        if (!Physics.Raycast(transform.position, (c.transform.position - transform.position).normalized, colliderExplosion.radius * 2.0f, GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.ARAGAMI_MOVEMENT)))
        {
            return;
        }

        if (hasExploded)
        {
            c.GetComponent<PlayerController>().ReceiveDamage(true);
            return;
        }

    }

    private void StartExplosionMode()
    {
        // Runs once per explosion mode and raises the pulse emission rate from Init's 1 to 3.
        if (explosionModeTriggered)
            return;

        explosionModeTriggered = true;
        particlesPulse.SetEmissionRate(3.0f);
    }

    public void Explode(float timeExploding = 1.0f)
    {
        if (hasExploded)
            return;
        // The master relays the explosion and its window length to other clients through
        // flyingPatrolerView.
        if (MonoSingleton<GameManager>.instance.MultiAndMaster() && flyingPatrolerView != null)
        {
            flyingPatrolerView.RPC("ExplodeEnemyLightRPC", PhotonTargets.Others, timeExploding);
        }
        ReseteableTriggered();
        StartCoroutine(ExplodeCoroutine(timeExploding));
    }

    public void TriggerStart()
    {
        ReseteableTriggered();
        // Explodes at once with a 0.1 s damage window, skipping the RPC and the hasExploded check
        // in Explode; the coroutine still returns early if the light has already exploded.
        StartCoroutine(ExplodeCoroutine(0.1f));
    }

    public void Disable(bool force = false)
    {
        // With force, TurnOff runs again even when the light is already OFF.
        SetState(ENEMY_LIGHT_STATE.OFF, force);
    }
}
