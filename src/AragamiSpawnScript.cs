/*
 * Hides its own GameObject as soon as the component starts.
 */
using UnityEngine;

public class AragamiSpawnScript : MonoBehaviour {

    void Start()
    {
		gameObject.SetActive(false);
    }
	void Update () {
	}
}
