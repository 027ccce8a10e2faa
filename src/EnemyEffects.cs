/*
 * Drives an enemy's visual effects: a tinted overlay model whose _TintColor alpha fades toward a
 * target while the player has the enemy marked, plus debug-only attack previews. Start caches the
 * overlay's material and zeroes its alpha. Update then picks a target alpha each frame, and
 * SetOverlayPower steps toward it. The debug keys fire animator triggers, spawn particles and
 * start the timed EmitSwordLight and EmitSwordTrail coroutines, which both act on
 * particlesLightSword.
 */
using System.Collections;
using UnityEngine;


public class EnemyEffects : MonoBehaviour
{
    //Variables Settings
    public GameObject mainModel;
    public GameObject overlayModel;
    /// <summary>
    /// Alpha change per second applied by SetOverlayPower; at 1.0 a fade from 0 to 30/255 takes
    /// about 0.12 s.
    /// </summary>
    public float overlayVelocity = 1.0f;

    //References
    private Camera mainCamera;
    private Material overlayMaterial;

    //Cache
    public bool markedByPlayer;

    //Particles
    public GameObject particlesSlash;
    public GameObject particlesWhirlwind;
    public GameObject particlesRay;
    public GameObject particlesLightSword;

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        //Refs
        overlayMaterial = overlayModel.GetComponent<Renderer>().material;
        mainCamera = Camera.main;

        //Settings
        var color = overlayMaterial.GetColor("_TintColor");
        // The overlay starts fully transparent and only appears once Update raises the alpha.
        color.a = 0.0f;
        overlayMaterial.SetColor("_TintColor", color);

    }

    // Update is called once per frame
    void Update()
    {
        if (mainCamera == null)
        {
            // Re-fetched while null, so a main camera that appears later is still picked up.
            mainCamera = Camera.main;
        }

        // DEBUG ONLY
        Animator anim = GetComponent<Animator>();
        if (GARRINO.IsDebug())
        {
            if (Input.GetKeyDown(KeyCode.I))
            {
                anim.SetTrigger("VerticalAttack");

                //Effect
                GameObject slash = Instantiate(particlesSlash, transform.position + new Vector3(0, 1f, 0), transform.rotation) as GameObject;
                slash.transform.Rotate(new Vector3(90.0f, 90.0f, 0.0f));
                // The two values are waits in sequence, so the light plays at 0.25 s and stops at
                // 2.5 s after the key press.
                StartCoroutine("EmitSwordLight", new float[2] { 0.25f, 2.25f });  //Delay Start, Delay Stop
                StartCoroutine("EmitSwordTrail", new float[2] { 1.5f, 0.5f });  //Delay Start, Delay Stop
            }
            else if (Input.GetKeyDown(KeyCode.O))
            {
                anim.SetTrigger("AreaAttack");

                //Effect
                GameObject slash = Instantiate(particlesWhirlwind, transform.position + new Vector3(0, 1.5f, 0), transform.rotation);
                StartCoroutine("EmitSwordLight", new float[2] { 0.0f, 1.5f });  //Delay Start, Delay Stop
                StartCoroutine("EmitSwordTrail", new float[2] { 0.5f, 1.25f });  //Delay Start, Delay Stop
            }
            else if (Input.GetKeyDown(KeyCode.P))
            {
                anim.SetTrigger("Pillar");
                StartCoroutine("EmitSwordLight", new float[2] { 0.0f, 1.5f });  //Delay Start, Delay Stop
                // The sky ray spawns 0.6 s after the Pillar trigger, at the light sword's position
                // at that moment.
                Invoke("LaunchSkyRay", 0.6f);
            }
        }

        // Update Visuals
        if (overlayModel != null && mainModel.GetComponent<Renderer>().IsVisibleFrom(mainCamera))
        {
            if (markedByPlayer)
            {
                // Aims at a point 0.5 units above the enemy's pivot.
                Vector3 camToShush = (transform.position + new Vector3(0.0f, 0.5f, 0.0f) - Camera.main.transform.position).normalized;
                RaycastHit hit;

                // If the first thing hit within 100 units is tagged Enemy, the target alpha is the
                // faint 5/255; when anything else is hit first, or nothing is hit, the overlay
                // rises to 30/255, so it is stronger while the enemy is blocked from view.
                if (Physics.Raycast(mainCamera.transform.position, camToShush, out hit, 100.0f) && hit.transform.CompareTag("Enemy"))
                {
                    SetOverlayPower(5.0f / 255.0f);
                }
                else {
                    SetOverlayPower(30.0f / 255.0f);
                }

            }
            else if(overlayModel.activeSelf)
            {
                // When unmarked, the overlay fades back to zero, but only while the overlay object
                // is active.
                SetOverlayPower(0.0f, true);
            }
        }
    }

    // Instantiate Particles
    public void LaunchSkyRay()
    {
        Instantiate(particlesRay, particlesLightSword.transform.position, Quaternion.identity);
    }

    // Emit Light Effect
    public IEnumerator EmitSwordLight(float[] parms)
    {
        // parms[0] is the wait before Play, and parms[1] is the wait after Play before Stop.
        yield return new WaitForSeconds(parms[0]);
        ParticleSystem l = particlesLightSword.GetComponent<ParticleSystem>();
        l.Play();

        yield return new WaitForSeconds(parms[1]);
        l.Stop();

    }

    // Emit Trail Effect
    public IEnumerator EmitSwordTrail(float[] parms)
    {
        yield return new WaitForSeconds(parms[0]);
        // The trail is the first MeleeWeaponTrail under particlesLightSword, looked up only after
        // the start delay.
        MeleeWeaponTrail trail = particlesLightSword.GetComponentInChildren<MeleeWeaponTrail>();
        trail.Emit = true;

        yield return new WaitForSeconds(parms[1]);
        trail.Emit = false;
    }

    /// <summary>
    /// Moves the tint alpha toward power by at most overlayVelocity * deltaTime per call and clamps
    /// so it never overshoots; e.g. alpha 0.10, power 5/255 ≈ 0.0196, velocity 1, deltaTime 0.02
    /// gives 0.08, 0.06, 0.04, 0.02, and then clamps to 0.0196.
    /// </summary>
    private void SetOverlayPower(float power, bool disable = false)
    {
        var color = overlayMaterial.GetColor("_TintColor");
        if (color.a < power)
        {
            color.a += overlayVelocity * Time.deltaTime;
            if (color.a > power)
            {
                color.a = power;
            }
        }
        else if (color.a > power)
        {
            color.a -= overlayVelocity * Time.deltaTime;
            if (color.a < power)
            {
                color.a = power;
            }
        }
        // The colour is written back on every call, even when the alpha already equals power.
        overlayMaterial.SetColor("_TintColor", color);
    }

    /// <summary>
    /// Toggles markedByPlayer; Update reads it on the next frame to choose the overlay target.
    /// </summary>
    public void MarkEnemy()
    {
        if (markedByPlayer)
        {
            markedByPlayer = false;
        }
        else
        {
            markedByPlayer = true;
        }
    }
}
