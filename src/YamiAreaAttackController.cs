/*
 * Runs an area attack. It generates one random rotation plus a random spawn delay and shoot wait
 * for each child of bitPositions. When it acts as the multiplayer master, it sends these arrays to
 * the other clients before starting. It then spawns a projectile under each child after that
 * child's delay. A timer drives two phases: after appearTime, appeared becomes true, and after a
 * further disappearTime, ready returns and appeared resets. ready blocks a new attack until the
 * cycle finishes.
 */
using UnityEngine;
using System.Collections;

public class YamiAreaAttackController : MonoBehaviour {

    [Header("Timing")]
    public float appearTime;
    public float disappearTime;

    [Header("GOs")]
    public GameObject projectileGO;
    public GameObject bitPositions;

    [Header("Others")]
    public bool ready;
    public GARRINOTimer timer;
    public bool appeared;

    [Header("Debug")]
    public bool shootDbg;
    public float[] rotRands;
    public float[] appearTimeRands;
    public float[] waitBeforeShootRands;

    public YamiController owner;



    // Use this for initialization
    void Start () {
        shootDbg = false;
        ready = true;
        appeared = false;
        timer = new GARRINOTimer();
        RandArraysSafeCheck();
    }

    /// <summary>
    /// Caches the first YamiController found in the scene when no owner is assigned.
    /// </summary>
    public YamiController GetOwner() {
        if(owner == null) {
            owner = FindObjectOfType<YamiController>();
        }
        return owner;
    }

    /// <summary>
    /// Ensures that rotRands has three entries and that the other two arrays match the child count
    /// of bitPositions. For example, with 5 children, a 3-entry appearTimeRands is replaced by five
    /// zeros, while arrays that are already the right length keep their values.
    /// </summary>
    public void RandArraysSafeCheck() {
        if (rotRands == null) {
            rotRands = new float[3];
        }
        if (appearTimeRands == null) {
            appearTimeRands = new float[bitPositions.transform.childCount];
        }
        if (waitBeforeShootRands == null) {
            waitBeforeShootRands = new float[bitPositions.transform.childCount];
        }


        if (rotRands.Length != 3) {
            rotRands = new float[3];
        }
        if(appearTimeRands.Length != bitPositions.transform.childCount) {
            appearTimeRands = new float[bitPositions.transform.childCount];
        }
        if(waitBeforeShootRands.Length != bitPositions.transform.childCount) {
            waitBeforeShootRands = new float[bitPositions.transform.childCount];
        }
    }
	

	// Update is called once per frame
	void Update () {
        if(GARRINO.IsDebug()) {
            // In debug builds, the Comma key or the shootDbg flag starts an attack.
            if(shootDbg || Input.GetKeyDown(KeyCode.Comma)) {
                shootDbg = false;
                StartAreaAttack();
            }
        }

        //Timer and aux flow
        if(timer.Stopped() == false) {
            // Each time Count returns true, the phase advances. The first time sets appeared and
            // retargets the timer to disappearTime, and the second time restores ready.
            if (timer.Count()) {
                if (!appeared) {
                    appeared = true;
                    timer.SetTarget(disappearTime);
                }
                else {
                    ready = true;
                    appeared = false;
                }
            }
        }
    }

    public void GenRandoms() {
        RandArraysSafeCheck();
        for (int i = 0; i < rotRands.Length; i++) {
            // Each axis gets 0 to 45 degrees. Spawn delays stay within 0 to appearTime, the same
            // span the timer waits before appeared is set, and shoot waits fall between 0 and 0.5
            // s.
            rotRands[i] = Random.Range(0.0f, 45f);
        }
        for (int i = 0; i < appearTimeRands.Length; i++) {
            appearTimeRands[i] = Random.Range(0.0f, appearTime);
        }
        for (int i = 0; i < waitBeforeShootRands.Length; i++) {
            waitBeforeShootRands[i] = Random.Range(0.0f, 0.5f);
        }
    }

    public void StartAreaAttack() {
        // Clients that are in multiplayer but not the master return here. The master sends its
        // three arrays to the others under the name StartAreaAttackRPC and then starts locally
        // with the same values.
        if (MonoSingleton<GameManager>.instance.MultiAndNonMaster()) {
            return;
        }

        if (!ready) {
            return;
        }

        GenRandoms();

        if (MonoSingleton<GameManager>.instance.MultiAndMaster()) {
            GetOwner().pView.RPC("StartAreaAttackRPC", PhotonTargets.Others, new object[] { rotRands, appearTimeRands, waitBeforeShootRands});
        }
        DoStartAreaAttack();
    }

    public void DoStartAreaAttack() {
        ready = false;
        timer.SetTarget(appearTime);
        // The rotation adds to the current one on each attack. For example, two attacks that each
        // draw (10, 0, 0) leave the object turned 20 degrees about x.
        transform.Rotate(new Vector3(rotRands[0], rotRands[1], rotRands[2]));
        MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Yami/Attacks/AreaAttack", gameObject);

        for (int i = 0; i < bitPositions.transform.childCount; i++) {
            StartCoroutine(InstatiateYamiAttackBit(i));
        }
    }

    
    /// <summary>
    /// After its delay, the projectile spawns at the child's pose, stays parented to it, and is
    /// pushed 0.4 forward. Its summoner comes from the boss fight's YamiController, not from owner.
    /// </summary>
    IEnumerator InstatiateYamiAttackBit(int index) {
        yield return new WaitForSeconds(appearTimeRands[index]);
        GameObject attackBit = Instantiate(projectileGO, bitPositions.transform.GetChild(index).position, bitPositions.transform.GetChild(index).rotation) as GameObject;
        attackBit.transform.parent = bitPositions.transform.GetChild(index);
        attackBit.transform.position += attackBit.transform.forward * 0.4f;
        YamiKunaiController ykc = attackBit.GetComponent<YamiKunaiController>();
        ykc.SetSummoner(MonoSingleton<YamiBossFight>.instance.yamiController.eds);
        ykc.SetYamiAreaAttack(this);
        ykc.autoAssignTarget = true;
        ykc.waitBeforeShoot = waitBeforeShootRands[index];
    }

    /// <summary>
    /// Returns true from DoStartAreaAttack until the timer's second phase sets ready again.
    /// </summary>
    public bool IsAttacking() {
        return !ready;
    }
}
