/*
 * Spawns one enemy at a waypoint of the WaypointRig on the same object and registers it with
 * LevelState as an EnemyDataScript carrying this spawner's name, route, waypoint extras,
 * playground id and conversation setup. In multiplayer, Start puts the spawner on
 * NetworkManager.enemySpawnQueue instead, InstantiateEnemy does nothing on non-master clients, and
 * the spawn goes through Photon by prefab name. The started flag makes spawning happen at most
 * once per spawner. Other methods refresh patrol data, delete the spawned enemy or return it.
 */
using UnityEngine;
using RAIN.Navigation.Waypoints;
using RAIN.Navigation.Targets;
using RAIN.Navigation;

public class EnemyInstantiator : MonoBehaviour
{
    public GameObject enemyPrefab;
    public bool randomWaypoint = true;
    public GameObject instantiatedEnemy;
    public int waypointID;
    /// <summary>
    /// Set only once an enemy has actually been spawned, so Start and later InstantiateEnemy calls
    /// become no-ops.
    /// </summary>
    public bool started;
	public Transform area;
    public bool hasLightSphere;
    public bool updateInCinematic;

    public GameObject AssignedEnemy
    {
        get{ return instantiatedEnemy; }
    }

    // conversation
    [Header("Conversation")]
    public Transform convT;
    public EnemyInstantiator convPartnerEI;

    private GameManager gm;

    public void Awake()
    {
    }

    public void Start()
    {
        if (started) return;
        if (MonoSingleton<GameManager>.instance.GetIsMultiplayer())
        {
            // In multiplayer, spawning is left to whatever drains this queue and calls
            // InstantiateEnemy.
            NetworkManager.enemySpawnQueue.Enqueue(this);
            return;
        }

        InstantiateEnemy();
    }

    public void InstantiateEnemy()
    {
        // Only logged; execution continues.
        if(enemyPrefab == null)
            Debug.LogError("Patrol route has no enemyPrefab assigned!!: " + name);

        if (started) return;

        // Returns before started is set, so a later call on this client can still spawn.
        if(MonoSingleton<GameManager>.instance.MultiAndNonMaster())
        {
            return;
        }

        started = true;

        WaypointSet ws = GetComponent<WaypointRig>().WaypointSet;

        if (randomWaypoint)
        {
            // instantiate in a random waypoint
            waypointID = Random.Range(0, ws.Waypoints.Count);
        }

        WaypointExtension we = GetComponent<WaypointExtension>();
        Quaternion enemyRot = we.extras[waypointID].lookAtRotation;
        // Only the yaw of the waypoint's look-at rotation is kept. Without a custom look-at, the
        // spawner's own yaw is used instead.
        enemyRot.eulerAngles = new Vector3(0f, enemyRot.eulerAngles.y, 0f);
        Vector3 pos = ws.Waypoints[waypointID].Position;

        if (!we.extras[waypointID].customLookAt)
            enemyRot.eulerAngles = new Vector3(0f, transform.eulerAngles.y, 0f);

        EnemyDataScript ed = null;

        // A single waypoint gives a stationary enemy (patroler false); two or more make it patrol
        // the route. Both spawn 0.25 units above the waypoint.
        if (ws.Waypoints.Count == 1)
        {
            // PhotonNetwork.InstantiateSceneObject creates the object by prefab name, so the
            // prefab must be loadable by that name.
            if(MonoSingleton<GameManager>.instance.GetIsMultiplayer())
                instantiatedEnemy = PhotonNetwork.InstantiateSceneObject(enemyPrefab.name, pos + Vector3.up * 0.25f, enemyRot, (byte)0, null);
            else
                instantiatedEnemy = Instantiate(enemyPrefab, pos + Vector3.up * 0.25f, enemyRot) as GameObject;
            ed = instantiatedEnemy.GetComponent<EnemyDataScript>();
            ed.patroler = false;
        }
        else
        {
            if (MonoSingleton<GameManager>.instance.GetIsMultiplayer())
                instantiatedEnemy = PhotonNetwork.InstantiateSceneObject(enemyPrefab.name, pos + Vector3.up * 0.25f, enemyRot, (byte)0, null);
            else
                instantiatedEnemy = Instantiate(enemyPrefab, pos + Vector3.up * 0.25f, enemyRot) as GameObject;

            ed = instantiatedEnemy.GetComponent<EnemyDataScript>();
            ed.patroler = true;
        }

        if (ed == null)
            ed = instantiatedEnemy.GetComponent<EnemyDataScript>();

        instantiatedEnemy.name = enemyPrefab.name + "_" + gameObject.name;
        MonoSingleton<LevelState>.instance.AddEnemy(ed);

        // Both the enemy id and the route name are this spawner's object name, which ties the
        // enemy to its route.
        ed.enemy_id = gameObject.name;
        ed.SetUpdateInCinematic(updateInCinematic);

        // path and route
        ed.waypointRoute = gameObject.name;

        ed.we = GetComponent<WaypointExtension>();
        ed.waypointRouteObject = gameObject;

        if (area == null)
            area = transform.parent;
        try
        {
            // The area's name is read as a number: "12" gives 12. "0" is out of range and gives 1,
            // and a non-numeric name such as "Area" throws, is caught and also gives 1.
            int playID = System.Convert.ToInt32(area.name);
            if (0 < playID && playID < 50)
                ed.playgroundId = playID;
            else
            {
                ed.playgroundId = 1;
                Debug.LogWarning("WR within no playground number (from 1 to 50)!!: " + this.transform.name);
            }
        }
        catch (System.Exception e)
        {
            Debug.LogWarning(e.ToString());
            Debug.LogWarning("WR within no playground number (from 1 to 50)!!: " + this.transform.name);
            ed.playgroundId = 1;
        }

        instantiatedEnemy.transform.parent = MonoSingleton<LevelState>.instance.GetEnemiesFolder().transform;
        // Only warriors carry the light-sphere flag; in multiplayer it is also sent to the other
        // clients by RPC.
        if (ed.enemyController is WarriorController)
        {
            (ed.enemyController as WarriorController).hasLightSphere = this.hasLightSphere;
            if(MonoSingleton<GameManager>.instance.GetIsMultiplayer())
                ed.pView.RPC("SetHasEnemyLight", PhotonTargets.Others, hasLightSphere);
        }

        // A conversation is set up only when this spawner, its partner, and the partner's own
        // anchor are all assigned.
        if (convT != null && convPartnerEI != null && convPartnerEI.convT != null)
        {
            EnemyController ec = instantiatedEnemy.GetComponent<EnemyController>();
            ec.convT = convT;
            ec.convPartnerInstantiator = convPartnerEI;
            ec.convSide = GetConversationSide(convPartnerEI.convT.position);
        }
    }

    public void ActualizeAssignedEnemyPatrol()
    {
        if (instantiatedEnemy == null) return;

        // The route is looked up by this object's name. The enemy is switched to patrolling it
        // only when it has more than one waypoint.
        WaypointSet ws = NavigationManager.Instance.GetWaypointSet(gameObject.name);
        waypointID = 0;

        WaypointExtension we = GetComponent<WaypointExtension>();
        Quaternion enemyRot = we.extras[waypointID].lookAtRotation;
        enemyRot.eulerAngles = new Vector3(0f, enemyRot.eulerAngles.y, 0f);

        if (!we.extras[waypointID].customLookAt)
            enemyRot.eulerAngles = transform.forward;

        EnemyDataScript ed = instantiatedEnemy.GetComponent<EnemyDataScript>();
        if (ws.Waypoints.Count > 1)
        {
            ed.waypointRoute = gameObject.name;
            ed.we = GetComponent<WaypointExtension>();
            ed.patroler = true;
        }
    }

    public void AssignedEnemyDeletion()
    {
        // Unity defers Destroy until the end of the frame, so the component lookup on the next
        // line still reaches the enemy.
        Destroy(instantiatedEnemy);
        MonoSingleton<LevelState>.instance.RemoveEnemy(instantiatedEnemy.GetComponent<EnemyDataScript>());
    }

    public GameObject getAssignedEnemy()
    {
        return instantiatedEnemy;
    }

    // returns the side where the enemy will stand when converstating with the given convPartnerEI
    private float GetConversationSide(Vector3 partnerPos)
    {
        // Dot of the anchor's right vector with the direction to the partner. Above 0.5 gives 1;
        // directly to the right gives 1, straight ahead gives 0 (0 falls between -0.5 and 0.5),
        // and -0.5 or below gives -1.
        Vector3 partnerDir = (partnerPos - convT.position).normalized;
        float dot = Vector3.Dot(convT.right, partnerDir);
        if (dot > 0.5)
        {
            return 1;
        }
        else if (dot> -0.5)
        {
            return 0;
        }

        return -1;
    }
}
