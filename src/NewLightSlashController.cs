/*
 * Drives one light slash projectile: it launches its rigidbodies forward, counts down a lifetime,
 * then brakes, fades and destroys itself. Hits on four colliders are recorded through
 * DeactiveCollider, and SwitchLightSlash swaps the full slash for its upper or lower half, or
 * removes it once both halves are lost. When a half is swapped in, the effect fields are repointed
 * to that half, so the later dissolve acts on whichever model is visible.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class NewLightSlashController : MonoBehaviour {

    public float lifeTimer;
    GameObject summoner;

    [Header("Physics")]
    public Rigidbody rigidBody;
    public List<Rigidbody> rigidBodies;

    [Header("Collision")]
    public List<bool> collidersActive;

    public GameObject LightSlash_Big;
    public GameObject LightSlash_Up;
    public GameObject LightSlash_Down;
    public Vector3 CollisionSlash;

    [Header("Effects")]
    public GameObject LightSlashMesh;
    public GameObject ParticlesTail;
    public GameObject ParticlesDissolve;
    public GameObject Light;
    public GameObject ParticlesChash;

    public bool hasCollidedWithPlayer;
    public bool hasCollidedWithOther;

    [Header("Logic")]
    public float velocity = 20f;
    public float ttl = 0.5f;

    #region INIT

    private void Awake()
    {
        rigidBody = GetComponent<Rigidbody>();
    }

    /// <summary>
    /// Starts the countdown from ttl and marks all four colliders as intact.
    /// </summary>
    void Start () {
        lifeTimer = ttl;
        collidersActive = new List<bool>(4);

        for (int i = 0; i < 4; i++)
        {
            collidersActive.Add(true);
        }

        ParticlesTail.SetActive(true);

        // Extra bodies get the same launch velocity, so every part of the slash moves together.
        rigidBody.velocity = transform.forward * velocity;
        for (int i = 0; i < rigidBodies.Count; i++)
        {
            rigidBodies[i].velocity = transform.forward * velocity;
        }

        hasCollidedWithPlayer = false;
        hasCollidedWithOther = false;

        
    }

    public GameObject GetSummoner()
    {
        return summoner;
    }

    public void SetSummoner(GameObject enemy)
    {
        summoner = enemy;
    }

    #endregion


    /// <summary>
    /// While lifeTimer is positive the slash coasts; after that, this branch runs again on every
    /// later frame, disabling colliders, fading effects and scheduling destruction 1.1 seconds out,
    /// just after the one-second light fade.
    /// </summary>
    void LateUpdate () 
    {
        // Coasting
        if (lifeTimer > 0f)
        {
            lifeTimer -= Time.deltaTime;
            // Dissolve particles start in the last 0.05 seconds of the lifetime.
            if (lifeTimer < 0.05f)
            {
                ParticlesDissolve.gameObject.SetActive(true);
            }
        }
        // End
        else
        {
            DeactivateColliders();
            DissolveLightSlash();
            Invoke("DestroyLightSlash", 1.1f);
        }
    }

    /// <summary>
    /// After the lifetime ends, speed drops by a fifth each physics step, so 20 becomes 16, then
    /// 12.8; only the main rigidbody is slowed.
    /// </summary>
    private void FixedUpdate()
    {
        // Braking
        if(lifeTimer <= 0)
        {
            velocity *= 0.8f;
            rigidBody.velocity = transform.forward * velocity;
        }
    }


    #region COLLISION_CONTROL

    // Desactiva todos los colliders
    public void DeactivateColliders()
    {
        SphereCollider[] slashColliders = transform.GetComponentsInChildren<SphereCollider>();
        foreach(SphereCollider slc in slashColliders)
        {
            slc.enabled = false;
        }
    }

    // Desactiva un único collider especificado por la id
    public void DeactiveCollider(int id)
    {
        // Ids outside 0 to 3 are ignored.
        if (id < 0 || id >= collidersActive.Count)
            return;
        collidersActive[id] = false;
        SwitchLightSlash();
    }

    // Dependiendo de los colliders activos, analiza si debe mostrar un modelo de un slash entero, uno
    // de medio slash para arriba, o uno de medio slash para abajo.
    public void SwitchLightSlash()
    {
        // Ids 0 and 1 form the lower half and ids 2 and 3 the upper half; a half is lost only when
        // both of its colliders are off.
        bool isHalfDown = !collidersActive[0] && !collidersActive[1];   // Mitad de abajo
        bool isHalfUp = !collidersActive[2] && !collidersActive[3];     // Mitad de arriba
        
        // Si las dos mitades estan eliminadas, se debe eliminar el Light Slash
        if (isHalfDown && isHalfUp)
        {
            ChashLightSlash();
            DestroyLightSlash();
            return;
        }

        // Se muestra una mitad del light slash
        if (isHalfDown && !LightSlash_Down.activeInHierarchy)
        {
            LightSlash_Big.SetActive(false);
            LightSlash_Down.SetActive(true);
            ChashLightSlash();
            ChangeParticlesReference(LightSlash_Down);
        }
        if (isHalfUp && !LightSlash_Up.activeInHierarchy)
        {
            LightSlash_Big.SetActive(false);
            LightSlash_Up.SetActive(true);
            ChashLightSlash();
            ChangeParticlesReference(LightSlash_Up);
        }
    }

    /// <summary>
    /// Takes the mesh and particle objects from the half's SlashParticlesManager, which the half
    /// object must have.
    /// </summary>
    void ChangeParticlesReference(GameObject newLightSlash)
    {
        // Cambiar el mesh y las particulas.
        SlashParticlesManager spm = newLightSlash.GetComponent<SlashParticlesManager>();
        LightSlashMesh = spm.LightSlashMesh;
        ParticlesTail = spm.ParticlesTail;
        ParticlesDissolve = spm.ParticlesDissolve;

    }

    #endregion

    void DestroyLightSlash()
    {
        // The looping attack sound bound to this object is stopped before the object goes away.
        MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Warrior/Attacks/LightAttack/Loop", AudioManager.EventAction.Stop, gameObject);
        Destroy(this.gameObject);
    }

    void DissolveLightSlash()
    {
        // Particulas
        ParticlesDissolve.gameObject.SetActive(true);

        // Light
        Light.transform.GetComponent<Light>().DOIntensity(0f, 1f);

        // Estela
        ParticlesTail.GetComponentInChildren<ParticleSystem>().SetEmissionRate(0f);

        // Mesh
        LightSlashMesh.SetActive(false);
    }

    // Crear una particula de Chash donde va la Slash en este momento.
    void ChashLightSlash()
    {

        // The crash effect is spawned at the position stored in CollisionSlash.
        GameObject slashChash = (GameObject)Instantiate(ParticlesChash);
        slashChash.transform.position = CollisionSlash;

    }



}
