/*
 * Controls one projectile of an area attack. It waits as a kinematic body until its
 * YamiAreaAttackController reports appeared, then launches along its forward axis from the level's
 * temporary folder and counts down its lifetime. Collisions after launch go through Hit, which
 * freezes the body and sets the remaining lifetime to postImpactTTL, or to -1 for an immediate
 * disappearance. SetSummoner and SetYamiAreaAttack must be called before it updates or collides.
 */
using UnityEngine;

public class YamiAreaAttackBitController : MonoBehaviour
{
    public GARRINOTimer timer;
    public float speed;
    public float preImpactTTL;
    public float postImpactTTL;
    public float lifeTimer;
    public bool wasShot;//Is this shot or waiting? helper
    public bool hit;//did it hit something?

    private Rigidbody mainRigidbody;
    private EnemyDataScript summoner;
    private YamiAreaAttackController yaac = null;

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    // Use this for initialization
    private void Start()
    {
        timer = new GARRINOTimer();
        wasShot = false;
        hit = false;
        mainRigidbody = GetComponent<Rigidbody>();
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

    public void SetYamiAreaAttack(YamiAreaAttackController asdf)
    {
        yaac = asdf;
    }

    public void Shoot()
    {
        wasShot = true;
        transform.parent = MonoSingleton<LevelState>.instance.GetTemporaryFolder().transform;
        mainRigidbody.isKinematic = false;
        mainRigidbody.velocity = transform.forward * speed;
        lifeTimer = preImpactTTL;
    }

    // Update is called once per frame
    private void Update()
    {
        // Shoot runs once, on the first frame that appeared is true, because it sets wasShot.
        if (!wasShot)
        {
            if (yaac.appeared)
            {
                Shoot();
            }
            else
            {
                return;
            }
        }

        // A positive lifetime counts down. A negative one is clamped to 0 and calls Disappear, so
        // the call happens once. For example, 0.01 minus a 0.016 frame gives -0.006, and the next
        // frame schedules destruction. Hit(true) jumps straight to -1.
        if (lifeTimer > 0)
        {
            lifeTimer -= Time.deltaTime;
        }
        else if (lifeTimer < 0)
        {
            lifeTimer = 0;
            Disappear();
        }
    }

    public void Hit(bool instantFade = false)
    {
        mainRigidbody.velocity = Vector3.zero;
        mainRigidbody.isKinematic = true;
        hit = true;
        if (instantFade)
        {
            lifeTimer = -1;
        }
        else
        {
            lifeTimer = postImpactTTL;
        }
    }

    public void Disappear()
    {
        // Destruction is delayed by three seconds.
        Invoke("DestroyAreaAttackBit", 3.0f);
    }

    private void DestroyAreaAttackBit()
    {
        Destroy(gameObject);
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (!wasShot)
        {
            return;
        }

        // Collisions before launch or with the summoner are ignored.
        if (collision.gameObject == summoner.gameObject)
        {
            return;
        }

        if (collision.gameObject.layer == 16)
        {
            // On layer 16, only a collider tagged LightAttackBlocker stops the projectile, and it
            // lingers for the post-impact time. The projectile passes through any other collider
            // on that layer.
            if (collision.collider.gameObject.tag != "LightAttackBlocker")
            {
                return;
            }
            transform.GetComponent<BoxCollider>().enabled = false;
            Hit(false);
        }
        else if (collision.collider.gameObject.CompareTag("Player") &&
           !collision.collider.gameObject.GetComponent<PlayerController>().leaping)
        {
            // Damage to a player who is not leaping is credited to the summoner's enemy
            // controller, and the projectile disappears at once. A leaping player falls through to
            // the plain-surface case below.
            collision.gameObject.GetComponent<PlayerController>().ReceiveDamage(true, summoner.enemyController); //receive damage
            Hit(true);
        }
        else if (collision.collider.CompareTag("Enemy"))
        {
            EnemyController ec = collision.collider.GetComponent<EnemyController>();
            if (ec != null)
            {
                // Another enemy is killed and the projectile sticks to it. An enemy without an
                // EnemyController still triggers an instant fade.
                ec.eds.SimpleDie(Constants.KillTypes.Other, false, true);
                transform.SetParent(collision.collider.transform);
                transform.GetComponent<BoxCollider>().enabled = false;
            }
            Hit(true);
        }
        else
        {
            transform.GetComponent<BoxCollider>().enabled = false;
            Hit(false);
        }
    }
}
