using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Moves forward after waiting initDelay, keeps moving while it dissolves after ttl, and is
/// destroyed dissolveTime * 2 after ttl ends.
/// </summary>
public class LightSlashController : MonoBehaviour {

    public float initVel;
    public float initDelay;
    public float ttl;
    public float brakeTime;
    public float brakeRate;

    public float delayTimer;
    public float lifeTimer;

    public GameObject particles;       // Particulas de la estela
    GameObject summoner;

    List<bool> collidersActive;

    public GameObject LightSlash_Big;
    public GameObject LightSlash_Up;
    public GameObject LightSlash_Down;

    public ParticleSystem particleSystem_1;
    public ParticleSystem particleSystem_2;
    public Light slashLight;

    public bool isDissolving = false;               // Indica si el Slash esta desvaneciendose
    public float dissolveTime = 1f;                 // Tiempo que demora en desaparecer

    void Start () {

        delayTimer = 0f;
        lifeTimer = 0f;
        collidersActive = new List<bool>();

        // One flag per collider id. Ids 0 and 1 form the lower half and ids 2 and 3 the upper half
        // (see SwitchLightSlash).
        for (int i = 0; i < 4; i++)
        {
            collidersActive.Add(true);
        }

        // Falls back to the first two children of LightSlash_Big, so their order in the hierarchy
        // matters.
        if(particleSystem_1 == null)
        {
            particleSystem_1 = LightSlash_Big.transform.GetChild(0).GetComponent<ParticleSystem>();
        }

        if (particleSystem_2 == null)
        {
            particleSystem_2 = LightSlash_Big.transform.GetChild(1).GetComponent<ParticleSystem>();
        }

        // The child must be named exactly "Light".
        slashLight = transform.FindChild("Light").GetComponent<Light>();

    }

    public GameObject GetSummoner()
    {
        return summoner;
    }

    public void SetSummoner(GameObject enemy)
    {
        summoner = enemy;
    }

    // Update is called once per frame
    void Update () {

        // Aun espera para seguir al jugador
        if ( delayTimer < initDelay)
        {
            delayTimer += Time.deltaTime;
            // Trail particles switch on in the last 0.05 s of the delay. If initDelay is zero or
            // less this branch never runs and they are never switched on here.
            if(delayTimer > (initDelay-0.05f))
            {
                particles.SetActive(true);
            }
        }
        else
        {
            // Simetria positiva
            if(lifeTimer < ttl)
            {
                lifeTimer += Time.deltaTime;
                transform.position += transform.forward * Time.deltaTime * initVel;
            }
            // Desaparece
            else
            {
                // Still moves during the fade, so it drifts forward while disappearing.
                transform.position += transform.forward * Time.deltaTime * initVel;

                // This branch runs every frame after ttl, so the flag makes the tweens and Destroy
                // start only once.
                if (!isDissolving)
                {
                    isDissolving = true;
                    // Tweens startColor alpha from 1 to 0, which only affects particles emitted
                    // from then on.
                    DOTween.To(SetParticleSystem1, 1, 0, dissolveTime); // Desactiva la emision - 1
                    DOTween.To(SetParticleSystem2, 1, 0, dissolveTime); // Desactiva la emision - 2
                    slashLight.GetComponent<PointLightScript>().TurnOff(dissolveTime, false);       // Apaga la luz
                    DeactivateColliders();        // Desactivar todos los colliders
                    // With dissolveTime = 1 the object lives 2 s past ttl, a full dissolveTime
                    // after the fade ends.
                    Destroy(this.gameObject, dissolveTime * 2);
                }

            }
        }
    }

    // Modificadores de la propiedad de particle system
    void SetParticleSystem1(float x)
    {
        Color change = particleSystem_1.startColor;
        change.a = x;
        particleSystem_1.startColor = change;
    }
    void SetParticleSystem2(float x)
    {
        Color change = particleSystem_2.startColor;
        change.a = x;
        particleSystem_2.startColor = change;
    }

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
        // Out-of-range ids are ignored.
        if (id < 0 || id >= collidersActive.Count)
            return;
        Debug.Log("Desactivating Collider: " + id);
        collidersActive[id] = false;
        SwitchLightSlash();
    }


    // Dependiendo de los colliders activos, analiza si debe mostrar un modelo de un slash entero, uno
    // de medio slash para arriba, o uno de medio slash para abajo.
    public void SwitchLightSlash()
    {
        // A half counts as gone only when both of its colliders are off.
        bool isHalfDown = !collidersActive[0] && !collidersActive[1];   // Mitad de abajo
        bool isHalfUp = !collidersActive[2] && !collidersActive[3];     // Mitad de arriba
        
        // Si las dos mitades estan eliminadas, se debe eliminar el Light Slash
        if (isHalfDown && isHalfUp)
        {
            // Both halves gone means immediate destruction with no fade.
            DestroyLightSlash();
            return;
        }

        // Se muestra una mitad del light slash
        if (isHalfDown)
        {
            LightSlash_Big.SetActive(false);
            LightSlash_Down.SetActive(true);
            // Re-points the particle references so a later fade acts on the visible half.
            particleSystem_1 = LightSlash_Down.transform.GetChild(0).GetComponent<ParticleSystem>();
            particleSystem_2 = LightSlash_Down.transform.GetChild(1).GetComponent<ParticleSystem>();
        }
        if (isHalfUp)
        {

            LightSlash_Big.SetActive(false);
            LightSlash_Up.SetActive(true);
            particleSystem_1 = LightSlash_Up.transform.GetChild(0).GetComponent<ParticleSystem>();
            particleSystem_2 = LightSlash_Up.transform.GetChild(1).GetComponent<ParticleSystem>();

        }

    }

    // Destruye el Light Slash
    void DestroyLightSlash()
    {
        Destroy(this.gameObject);
    }



}
