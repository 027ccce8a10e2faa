using UnityEngine;

public class Aragami_Light_Dissolve : MonoBehaviour {

	// Use this for initialization
	void Awake () {
        // Detached to the scene root on Awake, so it no longer moves with, or is destroyed with,
        // its former parent.
        this.gameObject.transform.parent = null;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
