using UnityEngine;

[ExecuteInEditMode]         // So we can see the area in the editor easier
[RequireComponent(typeof(ParticlePlayground.PlaygroundParticlesC))]     // To ensure the particle system is there
public class SniperLaser : MonoBehaviour {

    public Gradient laserColor;
    private Gradient laserNormal;
    public Gradient laserColorDetected;
    public float laserMaxDistance = 100;
    public int particleCount = 1000;
    public LayerMask collisionLayer;
    public GameObject playerCollided;
    private ParticlePlayground.PlaygroundParticlesC particles;
    private int previousParticleCount;
    // Use this for initialization
    void Start () {
        particles = GetComponent<ParticlePlayground.PlaygroundParticlesC>();
        laserColor = particles.lifetimeColor;
        previousParticleCount = particleCount;
        laserNormal = laserColor;
        Init();
    }
	public void Init()
    {
        playerCollided = null;
    }
	// Update is called once per frame
	void Update () {
        // While the laser is not emitting, playerCollided keeps its last value.
        if (!particles.emit)
        {
            return;
        }
        RaycastHit hit;

        if (Physics.Raycast(particles.sourceTransform.position, particles.sourceTransform.forward,  out hit, laserMaxDistance, collisionLayer))
        {
            // The hit distance is split over count+1 gaps. For example, 50 m with 999 particles
            // gives 0.05 m per particle.
            particles.overflowOffset.z = Vector3.Distance(particles.sourceTransform.position, hit.point) / (1 + particles.particleCount);   // To overflow the laser correctly until it reaches player, same as ray distance
            if (hit.collider.tag == "Player")
            {
                playerCollided = hit.collider.gameObject;
            }
            else
            {
                playerCollided = null;
            }
        }
        // Didn't hit anything, so it goes for the max distance of the raycast
        else
        {
            // Only a miss restores the normal gradient. On a hit, laserColor keeps whatever was
            // assigned to it.
            laserColor = laserNormal;
            particles.overflowOffset.z = laserMaxDistance / (1 + particles.particleCount);  // Same, to overflow the laser like a laser
        }


        // The particle count is reapplied only when the public value changes.
        if (particleCount != previousParticleCount)
        {
            ParticlePlayground.PlaygroundC.SetParticleCount(particles, particleCount);
            previousParticleCount = particleCount;
        }

        if (laserColor != particles.lifetimeColor)      // To avoid resets of the object!!! = EXTREMELY SLOW
        {
            particles.lifetimeColor = laserColor;       // Update the color of the laser
        }
    }
    public bool PlayerCollided()
    {
        return playerCollided != null;
    }
    public GameObject GetPlayerCollided()
    {
        return playerCollided;
    }
}
