using UnityEngine;

/// <summary>
/// The level's resetteable safe triggers and enemy lights, listed in the scene. Their index in
/// these arrays is their reseteable ID, the number a saved continue uses to start them again.
/// </summary>
public class ReseteableManagers : MonoBehaviour
{
    public SafeTrigger[] safeTriggerManager = new SafeTrigger[0];
    public EnemyLight[] enemyLightManager = new EnemyLight[0];

    public void SetReseteablesID()
    {
        for (int i = 0; i < safeTriggerManager.Length; i++)
        {
            if (safeTriggerManager[i] != null)
            {
                safeTriggerManager[i].SetReseteableID(i);
            }
        }

        for (int i = 0; i < enemyLightManager.Length; i++)
        {
            if (enemyLightManager[i] != null)
            {
                enemyLightManager[i].SetReseteableID(i);
            }
        }
    }
}
