using UnityEngine;

public class AreaLight : MonoBehaviour {

    public bool playerInside = false;

    public AreaLight()
    {

    }
	// Use this for initialization
	void Start () {
	
	}

    /// <summary>
    /// Only the player's collider sets the flag, and only its exit clears it.
    /// </summary>
    void OnTriggerEnter(Collider c)
    {
        if (c.CompareTag("Player"))
            playerInside = true;
    }

    void OnTriggerExit(Collider c)
    {
        if (c.CompareTag("Player"))
            playerInside = false;
    }
}
