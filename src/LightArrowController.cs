using DG.Tweening;
using UnityEngine;

/// <summary>
/// Arrow that follows the archer's grip until shot, then flies on its rigidbody, and fades its
/// light and particles before destroying itself.
/// </summary>
public class LightArrowController : MonoBehaviour
{
   
    // Public vars
    public float        speed;                  // Speed of the arrow when it's thrown
    public float        preImpactLightRadius;   // Radius of the light when the arrow is flying
    public float        postImpactLightRadius;  // Radius of the light after the arrow hit a surface or died
    private float       desiredLightRadius;     // Place holder for the radius of the light
    public float        preImpactTTL;           // TTL when the arrow is flying
    public float        postImpactTTL;          // TTL after the arrow hit a surface or died
    public float        lifeTimer;              // Ticking variable that's controlling the life of the arrows
    public bool         wasShot;                // Flag controlling if the arrow was thrown
    public bool         hit;                    // Flag controlling if the arrow hit a surface
    public Vector3      target;                 // Position that the arrow should hit
    private Light       arrowLight;             // Pointer to the light on the arrow
    public ParticlePlayground.PlaygroundParticlesC particlesArrow;
    public float particleMaskFloat;
    public float particleMaskSpeed = 1000.0f;
    public float particleMaskLimit;             // Number of particles that will shine when the arrows hits a surface

    private EnemyDataScript summoner;
    public Rigidbody mainRigidbody;
    public bool autoLookAt;
    public Transform gripBone;
    public Transform ropeBone;
	// Use this for initialization
	void Start ()
    {
        // Start expects a Light among the children; Update reads its range every frame.
        arrowLight = GetComponentInChildren<Light>();
        wasShot = false;
        hit = false;
        desiredLightRadius = preImpactLightRadius;
        particlesArrow.Emit(true);
        particlesArrow.Start();
        // The mask starts at the full particle count, so every particle shines until Update lowers
        // it.
        particlesArrow.particleMask = particlesArrow.particleCount;
        particleMaskFloat = (float)particlesArrow.particleCount;
        // Non kinematic to fly adequately
        mainRigidbody = GetComponent<Rigidbody>();
        mainRigidbody.velocity = this.transform.forward * 0.0f;
        mainRigidbody.isKinematic = true;
    }

    public EnemyDataScript GetSummoner()
    {
        return summoner;
    }
    public void SetSummoner(EnemyDataScript enemy)
    {
        summoner = enemy;
    }
    public void Shoot()
    {
        // Making it independent of the archer so it doesn't 
        // wait for last frame of the animation
        if(summoner)
        {
            transform.rotation = (summoner.enemyController as ArcherController).aimT.rotation;
        }

        wasShot = true;
        // Moving the arrow under the temporary folder means the archer's animation no longer moves
        // it.
        transform.parent = MonoSingleton<LevelState>.instance.GetTemporaryFolder().transform;   // Arrow is now a child of any parent

        // Add the velocity
        mainRigidbody.isKinematic = false;
        mainRigidbody.velocity = this.transform.forward * speed;

        lifeTimer = preImpactTTL;
        MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Archer/Attacks/NormalArrow/Flying", arrowLight.gameObject);
    }
    // Use to stop the arrow when it hits a surface
    public void Stop()
    {
        mainRigidbody.velocity = this.transform.forward * 0.0f;
        mainRigidbody.isKinematic = true;
    }
	// Update is called once per frame
	void Update ()
    {
        // The mask drops by particleMaskSpeed per second down to particleMaskLimit. For example,
        // 1000 particles at speed 1000 with a limit of 100 settle in about 0.9 s.
        if(particlesArrow.emit && particleMaskFloat > particleMaskLimit)
        {
            particleMaskFloat -= Time.deltaTime * particleMaskSpeed;
            if(particleMaskFloat < particleMaskLimit)
            {
                particleMaskFloat = particleMaskLimit;
            }
            particlesArrow.particleMask = (int)particleMaskFloat;
        }
        if (arrowLight.range != desiredLightRadius)
        {
            // Each frame closes 5% of the gap, so the range eases toward the target. For example,
            // 10 toward 0 goes 9.5, then 9.025.
            arrowLight.range = (0.95f * arrowLight.range) + (desiredLightRadius * 0.05f);
        }
        if (autoLookAt && ropeBone != null && gripBone != null)
        {
            // The look point is the rope bone mirrored through the arrow's position, so the arrow
            // points away from the rope.
            gameObject.transform.LookAt(ropeBone.position + (gameObject.transform.position - ropeBone.position) * 2);
        }

        // While the arrow is held, it is pinned to the grip offset and the timer never runs, so it
        // cannot fade in the archer's hand.
        if (!wasShot && summoner)
        {
            transform.localPosition = Vector3.up * -0.03f;
            transform.localRotation = Quaternion.identity;
            return;
        }

        // Only a negative timer triggers FadeArrow, and resetting it to 0 makes that happen once.
        // A timer of exactly 0 neither counts down nor fades.
        if (lifeTimer > 0.0f)
        {
            lifeTimer -= Time.deltaTime;        
        }
        else if (lifeTimer < 0.0f)
        {
            lifeTimer = 0.0f;
            FadeArrow();
        }
    }
    public void Hit(bool instantFade = false)
    {
        Stop();
        hit = true;
        MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Archer/Attacks/NormalArrow/Flying", AudioManager.EventAction.Stop, null, arrowLight.gameObject);
        if (instantFade)
        {
            // A value of -1 makes the next Update fade the arrow at once.
            lifeTimer = -1.0f;
        }
        else
        {
            lifeTimer = postImpactTTL;
            desiredLightRadius = postImpactLightRadius;
        }
    }
    public void FadeArrow()
    {
        // Make the arrow fly
        transform.parent = MonoSingleton<LevelState>.instance.GetTemporaryFolder().transform;   // Arrow is now a child of any parent
        mainRigidbody.isKinematic = false;
        
        // Fade to black
        desiredLightRadius = 0.0f;
        particlesArrow.Emit(false);
        // The 3 s delay gives the light and particles time to fade out before the object is
        // removed.
        Invoke("DestroyArrow", 3.0f);
    }
    void DestroyArrow()
    {
        GameObject.Destroy(gameObject);
    }
   
}
