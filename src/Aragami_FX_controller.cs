/*
 * Spawns and toggles visual effects attached to the player: an arm glow, landing dust and a sword
 * aura. The player's bones are read from the PlayerController, which is found through the
 * GameManager singleton. Each public method repeats that lookup when the cached references are
 * still null, so it also works when called before Start has run.
 */
using UnityEngine;

public class Aragami_FX_controller : MonoBehaviour {
    GameManager gm;
    PlayerController playerController;

    public GameObject LandingPartciles;
    public GameObject ArmShine;
    GameObject LandingInstance;
    GameObject arminsta;

    public GameObject RyoSwordJoint;
	// Use this for initialization
	void Start () {
        if (gm == null)
            gm = MonoSingleton<GameManager>.instance;
        if (playerController == null)
            playerController = gm.GetPlayer().GetComponent<PlayerController>();
	}

    public void StartArmShine()
    {
        if (gm == null)
            gm = MonoSingleton<GameManager>.instance;
        if (playerController == null)
            playerController = gm.GetPlayer().GetComponent<PlayerController>();

        // The glow is created at the lower right arm bone and parented to it, so it follows the
        // arm. Every call creates a new instance, and the field keeps only the latest one.
        arminsta = Instantiate(ArmShine, playerController.boneArmRightLower.position, playerController.boneArmRightLower.rotation) as GameObject;
        arminsta.transform.SetParent(playerController.boneArmRightLower.transform);
    }
    public void LandingDust()
    {
        if (gm == null)
            gm = MonoSingleton<GameManager>.instance;
        if (playerController == null)
            playerController = gm.GetPlayer().GetComponent<PlayerController>();

        // The dust spawns 2 units below the hip bone and is rotated 90 degrees about X. It is
        // tagged "Temp" and activated explicitly.
        LandingInstance = Instantiate(LandingPartciles, playerController.boneHip.position - new Vector3(0f, 2f, 0f), Quaternion.Euler(new Vector3(90f, 0f, 0f))) as GameObject;
        LandingInstance.tag = "Temp";
        LandingInstance.SetActive(true);
    }


    public void RyoSwordOn()
    {
        // Both aura calls need a RyoSwordController on RyoSwordJoint; they do not perform the null
        // lookup the other methods do.
        RyoSwordJoint.GetComponent<RyoSwordController>().ActivateAura();
    }
    public void RyoSwordOff()
    {
        RyoSwordJoint.GetComponent<RyoSwordController>().DeactivateAura(1.0f);
    }
}
