/*
 * Spawns the particle prefab at a point, turned to face the target.
 */
using UnityEngine;

public class LightCollisionEffect : MonoBehaviour
{
    public GameObject particleSystemPrefab;

    public void TriggerCollision(Vector3 pos, Vector3 target)
    {
        var newPs = Instantiate(particleSystemPrefab, pos, Quaternion.identity) as GameObject;
        newPs.transform.LookAt(target);
    }
}
