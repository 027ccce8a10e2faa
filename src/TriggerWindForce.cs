/*
 * Sets the game's wind force range and interval count when any collider enters, and resets the
 * range to zero when one leaves unless clearOnExit is cleared.
 */
using UnityEngine;

public class TriggerWindForce : MonoBehaviour {

    public Vector3 targetMinWindForce = Vector3.zero;
    public Vector3 targetMaxWindForce = Vector3.zero;
    public int windIntervals = 1;
    public bool clearOnExit = true;

    public void OnTriggerEnter(Collider c)
    {
        GameManager.instance.SetWindForce(targetMinWindForce, targetMaxWindForce, windIntervals);
    }

    public void OnTriggerExit(Collider c)
    {
        if(!clearOnExit)
        {
            return;
        }
        GameManager.instance.SetWindForce(Vector3.zero, Vector3.zero, 1f);
    }

}
