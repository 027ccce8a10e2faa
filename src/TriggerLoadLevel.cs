/*
 * Loads the configured scene when any collider enters, unless this component is disabled or its
 * object is inactive in the hierarchy.
 */
using UnityEngine;

public class TriggerLoadLevel : MonoBehaviour
{
    public Constants.SCENES sceneToLoad = Constants.SCENES.MAIN_MENU;

    void OnTriggerEnter(Collider c)
    {
        if(!enabled)
        {
            return;
        }
        if(!gameObject.activeInHierarchy)
        {
            return;
        }
        GARRINOSceneManager.instance.LoadScene(GARRINO.SceneToString(sceneToLoad), false, false);
    }
}
