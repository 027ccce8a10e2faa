/*
 * Exposes one public method that writes a fixed console message.
 */
using UnityEngine;

public class CallSparks : MonoBehaviour {

    public void SparksSwordss() {
        Debug.Log("hola");
    }
}
