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
    /// Any collider sets the flag. With several colliders inside, the first exit clears it.
    /// </summary>
    void OnTriggerEnter(Collider c)
    {
        playerInside = true;
    }

    void OnTriggerExit(Collider c)
    {
        playerInside = false;
    }
}
