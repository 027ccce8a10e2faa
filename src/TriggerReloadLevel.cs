/*
 * Restarts the current level when a collider tagged Player enters the trigger.
 */
using UnityEngine;

public class TriggerReloadLevel : MonoBehaviour
{

    void Start()
    {

    }

    void OnTriggerEnter(Collider c)
    {
        if (!c.CompareTag("Player"))
        {
            return;
        }
        GARRINOSceneManager.instance.RestartCurrentLevel();
    }
}
