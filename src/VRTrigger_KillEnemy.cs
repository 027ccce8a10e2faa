using UnityEngine;

/// <summary>
/// On enemy props (item type KILLENEMY): it fires when the enemy that the prop's EnemyInstantiator
/// spawned is dead.
/// </summary>
public class VRTrigger_KillEnemy : VRTrigger
{
    private EnemyInstantiator instantiator;

    public override void Awake()
    {
        base.Awake();
        instantiator = GetComponent<EnemyInstantiator>();
    }

    void Update()
    {
        if (!armed || triggered || instantiator == null)
        {
            return;
        }
        GameObject enemy = instantiator.AssignedEnemy;
        if (enemy == null)
        {
            return;
        }
        EnemyDataScript eds = enemy.GetComponent<EnemyDataScript>();
        if (eds != null && eds.isDead)
        {
            Activate();
        }
    }
}
