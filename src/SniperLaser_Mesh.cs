/*
 * Runs a sniper laser made of child meshes, whose X scale is the laser's length and whose Z scale
 * is its thickness. UpdateLaser, called with an aim transform, sphere-casts along the aim, sets
 * the length, builds up lock-on time while the player is hit, and grows or shrinks the thickness.
 * It needs eds, which is set in Init. When the thickness reaches full size it starts readyTimer.
 * When that timer has stopped, perceptionReady is set, and only then can CheckPosInSniperSight
 * report anything other than NONE. SniperShot pulses the thickness and damages the victim.
 */
using UnityEngine;
using DG.Tweening;

public class SniperLaser_Mesh : MonoBehaviour
{
    [Header("Setteable Vars")]
    public float lockontime = 3f;                       // How much the laser needs to be focused on player to shoot
    /// <summary>
    /// Lock-on time at distance 0; lockontime applies at 30 units or more.
    /// </summary>
    public float lockontimeNear = 1f;

    public float maxDist = 50f;
    public float thickness = 0.1f;
    public float shootThickness = 2f;
    public float readyTime = 1f;

    public bool isEnabled;

    [Header("Vars")]
    public float currentLength;
    public float currentThickness;
    public GameObject victim;
    public float lockontimeProgress;
    public GARRINOTimer readyTimer;
    public bool perceptionReady;
    public bool sniperShotReady;
    public bool shooting;

    public Vector3 laserEndPos;
    Ray laserRay;
    RaycastHit laserHit;
    int layer;
    Plane laserPlane;
    public GameObject owner;
    EnemyDataScript eds;
	// Use this for initialization
	void Start ()
    {
        laserRay = new Ray();
        lockontimeProgress = 0;
        readyTimer = new GARRINOTimer();
        laserPlane = new Plane();
        layer = GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.LIGHT_ATTACKS);
    }
    public void Init(GameObject _owner)
    {
        owner = _owner;
        eds = owner.GetComponent<EnemyDataScript>();
        isEnabled = false;
        currentThickness = 0;
        ScaleSniperLaserThickness(currentThickness);
        perceptionReady = false;
        sniperShotReady = false;
        shooting = false;
        lockontimeProgress = 0f;
        readyTimer.Stop(false);
    }
    //Update the ray to collide with player
    public void UpdateLaser(Transform aimT)
    {
        bool raycollided = false;
        float tempLockOnTime = lockontime;

        if (eds.lastPlayerSeen != null)
        {
            // Lock time is lerped by distance over 30 units. For example, at distance 15 the
            // factor is 0.5, so the lock time is 1 + 0.5 × (3 − 1) = 2 seconds.
            tempLockOnTime = Mathf.Lerp(lockontimeNear, lockontime, Mathf.Clamp(eds.lastPlayerSeen.distanceToPlayer / 30f, 0.0f, 1.0f));
        }

        // Casts only while the laser is visible. currentThickness here is last frame's value, read
        // back from the child scale further down.
        if (currentThickness > 0f)
        {
            laserRay.direction = aimT.forward;
            // The origin is moved one unit back along the aim, so the cast starts behind the aim
            // point. This matters because SphereCast does not report colliders that already
            // overlap the sphere where the cast starts.
            laserRay.origin = aimT.position - laserRay.direction;
            
            if (Physics.SphereCast(laserRay, 0.2f, out laserHit, maxDist, layer))
            {
                GameObject hitObj = laserHit.collider.gameObject;
                if (hitObj.CompareTag("Player"))
                {
                    // The player is ignored only when the enemy is at NORMAL attention and the
                    // player is INVISIBLE at the same time.
                    if (eds.attentionDegree != EnemyDataScript.AttentionDegrees.NORMAL || hitObj.GetComponent<ShadowSystemsController>().hiddenStatus != ShadowSystemsController.HiddenStatus.INVISIBLE)
                    {
                        raycollided = true;
                        // The mesh stops 0.75 short of the player and 1.0 short of other hits,
                        // while laserEndPos still takes the exact hit point.
                        ScaleSniperLaserLength(laserHit.distance-0.75f);
                        victim = hitObj;
                    }
                    else
                    {
                        ScaleSniperLaserLength(laserHit.distance-1.0f);
                        victim = null;
                    }
                }
                else
                {
                    ScaleSniperLaserLength(laserHit.distance-1.0f);
                    victim = null;
                }
                laserEndPos = laserHit.point;
            }
            else
            {
                ScaleSniperLaserLength(maxDist);
                victim = null;
                laserEndPos = laserRay.origin + maxDist * laserRay.direction;
            }
            //Lock on target
            if (raycollided)
            {
                // Progress rises while the player is hit and falls at the same rate otherwise. For
                // example, 1.5 s on target and then 0.5 s off leaves 1.0 s.
                lockontimeProgress += Time.deltaTime;
            }
            else
            {
                lockontimeProgress -= Time.deltaTime;
            }
            // The upper bound depends on distance, so moving closer can cut stored progress down
            // to the new, shorter lock time.
            lockontimeProgress = Mathf.Clamp(lockontimeProgress, 0f, tempLockOnTime);

            // The shot is ready only on frames that both hit the player and have full lock.
            if (lockontimeProgress >= tempLockOnTime && raycollided)
            {
                sniperShotReady = true;
            }
            else
            {
                sniperShotReady = false;
            }
            readyTimer.Count();
            perceptionReady = readyTimer.Stopped();
            
        }


        // Reading thickness back from the first child picks up scale changes made by tweens in
        // ForceDisable and SniperShot. This requires at least one child.
        currentThickness = GetRayThinckness();

        // While shooting, SniperShot's tweens own the thickness, so the grow and shrink step below
        // is skipped, although the ray above still updates.
        if (shooting)
        {
            return;
        }

        if (!isEnabled && currentThickness > 0f)//Update laser thickness
        {
            // Shrinks at 0.5 per second, so a thickness of 0.1 takes 0.2 s to vanish.
            currentThickness -= Time.deltaTime*0.5f;
            
            if (currentThickness < 0 )
            {
                currentThickness = 0;
            }
            ScaleSniperLaserThickness(currentThickness);
        }
        else if ( isEnabled && currentThickness < thickness )
        {
            currentThickness += Time.deltaTime * 0.5f;
            // The timer target is set only on the frame the growth passes full thickness. After
            // that this branch is not entered again until the laser shrinks.
            if (currentThickness > thickness )
            {
                currentThickness = thickness;
                readyTimer.SetTarget(readyTime);
            }
            ScaleSniperLaserThickness(currentThickness);
        }
    }

    public void ScaleSniperLaserLength(float distance=0f)
    {
        currentLength = distance;
        for (int i=0; i < transform.childCount;i++)
        {
            Transform childT = transform.GetChild(i);
            
            // Every child gets the same length, and Y is reset to 1.
            childT.localScale = new Vector3(distance, 1, childT.localScale.z);
        }
    }

    float GetRayThinckness()
    {
        return this.transform.GetChild(0).localScale.z;
    }

    public void ScaleSniperLaserThickness(float thickness)
    {
        //Escala en Y y Z
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform childT = transform.GetChild(i);

            childT.localScale = new Vector3(childT.localScale.x, 1, thickness);
        }
    }
    /// <summary>
    /// Detection radii used by CheckPosInSniperSight. They are compared against squared distances
    /// multiplied by distFactor, so distFactor 4 doubles each radius, for example turning 6 into
    /// 12.
    /// </summary>
    public float alertRadius = 1f;
    public float suspectRadius = 3f;
    public float noticeRadius = 6f;

    public bool PlayerCollided()
    {
        // victim is non-null only while the cast hits a player who is not ignored.
        return victim != null && victim.GetComponent<PlayerController>()!= null;

    }

    public GameObject GetPlayerCollided()
    {
        return victim;
    }
    public void SetEnabled(bool e)
    {
        isEnabled = e;
    }
    /// <summary>
    /// Clears all lock and shot state at once and tweens the thickness to zero over duration, using
    /// the same child-scale getter and setter as UpdateLaser.
    /// </summary>
    public void ForceDisable(float duration)
    {
        isEnabled = false;
        perceptionReady = false;
        sniperShotReady = false;
        shooting = false;
        lockontimeProgress = 0f;
        readyTimer.Stop(false);

        DOTween.To(GetRayThinckness, ScaleSniperLaserThickness, 0, duration);
    }
    public void SniperShot()
    {
        shooting = true;
        lockontimeProgress = 0f;

        for (int i=0; i < transform.childCount;i++)
        {
            Transform childT = transform.GetChild(i);

            // Each child widens to shootThickness in 0.1 s and then eases back to thickness over 1
            // s. Every child's return clears shooting, and with equal durations they finish
            // together.
            childT.DOScaleZ(shootThickness, 0.1f).SetEase(Ease.Linear).OnComplete(delegate{
                childT.DOScaleZ(thickness, 1).SetEase(Ease.OutCubic).OnComplete(delegate 
                {
                    shooting = false;
                });
            });
        }


        // No damage is dealt when lock was lost (victim is null) or the player is leaping.
        if (victim && !victim.GetComponent<PlayerController>().leaping)
        {
            victim.GetComponent<PlayerController>().ReceiveDamage(true, owner.GetComponent<EnemyController>());
        }
        MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Archer/Attacks/LightArrow/Attack", victim);
        MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Archer/Attacks/LightArrow/Hit", victim);
    }

    public EnemyDataScript.PosInCone CheckPosInSniperSight(Vector3 target, float distFactor = 1f)
    {
        // Uses the ray from the last UpdateLaser, and stays NONE until perceptionReady.
        EnemyDataScript.PosInCone posInCone = EnemyDataScript.PosInCone.NONE;
        var pointToTarget = target - laserRay.origin;

        pointToTarget.Normalize();

        if (perceptionReady)
        {
            // A target within 2 units of the player currently hit by the laser is alerted at once.
            if(PlayerCollided() && GARRINO.CloserThanDistance(target, GetPlayerCollided().transform.position, 2) )
            {
                posInCone = EnemyDataScript.PosInCone.ALERT;
            }
            else if (Vector3.Dot(laserRay.direction, pointToTarget) > 0.5f)
            {
                float playerFwdPlaneDist = float.MaxValue;
                Vector3 pointInPlane = Vector3.zero;

                // Get the intersection between the forward of the soldier and a plane which contains the player
                // The player position is marked with a point and with a normal, which is soldier's forward direction
                laserPlane.SetNormalAndPosition(laserRay.direction, laserRay.origin);

                // Return the point in the plane and the distance from the player to it
                GARRINO.ProjectPointToPlane(target, laserPlane, ref pointInPlane, ref playerFwdPlaneDist);

                // If the distance is small so the player is still between margins of the cone
                if (playerFwdPlaneDist < currentLength + 2)
                {
                    // Check if player is inside the cone and detect him in the corresponding degree

                    float sqrDist = (pointInPlane - laserRay.origin).sqrMagnitude;

                    // Any AI_VISION obstacle between the laser origin and the target blocks
                    // detection.
                    int rayMask            = GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.AI_VISION);
                    bool objectInMiddlePos = GARRINO.SphereCastBetweenPoints(laserRay.origin, target, 0.1f, rayMask);

                    // Check there's nothing between the soldier and the player
                    if (sqrDist < noticeRadius * noticeRadius * distFactor && !objectInMiddlePos)
                    {
                        // Bands are tested from the smallest outward. For example, with sqrDist 16
                        // and distFactor 1, 16 is below 36 but not below 1 or 9, so the result is
                        // NOTICE.
                        if (sqrDist < alertRadius * alertRadius * distFactor)
                        {
                            posInCone = EnemyDataScript.PosInCone.ALERT;
                        }
                        else if (sqrDist < suspectRadius * suspectRadius * distFactor)
                        {
                            posInCone = EnemyDataScript.PosInCone.SUSPECT;
                        }
                        else
                        {
                            posInCone = EnemyDataScript.PosInCone.NOTICE;
                        }
                    }
                }
            }
        }


        return posInCone;
    }
}
