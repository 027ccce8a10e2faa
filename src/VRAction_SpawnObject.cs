/*
 * Hides a list of level objects when play starts and shows them with a particle effect when the
 * action fires. For an object with an EnemyInstantiator, the assigned enemy is hidden or shown
 * instead of the object itself. Reset shows every object again for editing. Adding or removing
 * spawn objects keeps the VRReference_Action components on those objects and the marker's lines in
 * step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VRAction_SpawnObject : VRAction
{
    public GameObject spawnParticles;
    public List<GameObject> spawnObjects;

    public override void Awake()
    {
        base.Awake();
        
        actionType = ACTION_TYPE.SPAWN_OBJECT;
        if (spawnObjects==null)
        {
            spawnObjects = new List<GameObject>();
        }
    }

    /// <summary>
    /// After `delay` is waited out by GARRINO.WaitForRealSeconds, this hides the object and does
    /// not spawn it. An enemy is also turned to the lookAtRotation of its first waypoint extra, so
    /// that object needs a WaypointExtension with at least one extra.
    /// </summary>
    IEnumerator SpawnObject(GameObject currentObject, float delay = 0f)
    {
        yield return GARRINO.WaitForRealSeconds(delay);

        EnemyInstantiator ei = currentObject.GetComponent<EnemyInstantiator>();

        if (ei)
        {
            ei.AssignedEnemy.SetActive(false);
            ei.AssignedEnemy.transform.rotation = ei.GetComponent<WaypointExtension>().extras[0].lookAtRotation;
        }
        else
        {
            currentObject.SetActive(false);
        }
    }

    public override void Init()
    {
        base.Init();
        for (int i = 0; i < spawnObjects.Count; i++)
        {
            GameObject gameObject = spawnObjects[i];
            StartCoroutine(SpawnObject(gameObject, .1f));

            if (spawnParticles == null)
            {
                // The prefab is fetched only when there is at least one spawn object; with an
                // empty list DoAction never uses it either.
                spawnParticles = vr.relationsManager.GetSpawnParticlesPrefab();
            }
        }
    }

    public override bool DoAction(bool force = false)
    {
        bool result = CheckCanTriggerAction(force);

        if (result)
        {
            executed = true;

            for (int i = 0; i < spawnObjects.Count; i++)
            {
                GameObject gameObject = spawnObjects[i];
                EnemyInstantiator ei = gameObject.GetComponent<EnemyInstantiator>();
                if (ei)
                {
                    gameObject = ei.AssignedEnemy;
                }
                // Objects already active are skipped, so particles are not played again for
                // something another action has already shown.
                if (gameObject.activeInHierarchy)
                {
                    continue;   
                }
                gameObject.SetActive(true);
                Instantiate(spawnParticles, gameObject.transform.position, Quaternion.identity);
            }

            for (int i = 0; i < relatedActions.Count; i++)
            {
                relatedActions[i].DoAction(true);
            }
        }

        base.DoAction();

        return result;
    }

    /// <summary>
    /// Sets `executed` on each VRAction_SpawnObject found on the spawned objects themselves, which
    /// stops those from firing later.
    /// </summary>
    public void AllSpawnsExecuted()
    {
        for (int i = 0; i < spawnObjects.Count; i++)
        {
            GameObject gameObject = spawnObjects[i];
            VRAction_SpawnObject[] vrSpawnActions = gameObject.transform.GetComponents<VRAction_SpawnObject>();
            for (int j = 0; j < vrSpawnActions.Length; j++)
            {
                vrSpawnActions[j].executed = true;
            }
        }
    }

    public override void Reset()
    {
        base.Reset();
        for (int i = 0; i < spawnObjects.Count; i++)
        {
            GameObject gameObject = spawnObjects[i];
            EnemyInstantiator instantiator = gameObject.GetComponent<EnemyInstantiator>();
            if (instantiator)
            {
                instantiator.AssignedEnemy.SetActive(true);
            }
            else
            {
                gameObject.SetActive(true);
            }
        }
    }

    public override void AddSpawnObject(GameObject gameObject)
    {
        base.AddSpawnObject(gameObject);

        // base.AddSpawnObject adds the reference component first; the list and lines change only
        // when the object is new.
        if (!spawnObjects.Contains(gameObject))
        {
            spawnObjects.Add(gameObject);
            relationManager.RefreshVRLineRenderers();
        }
    }

    public override List<GameObject> GetSpawnObjects()
    {
        base.GetSpawnObjects();
        return spawnObjects;
    }

    public override void ActionReferenceRemoved(GameObject g)
    {
        base.ActionReferenceRemoved(g);
        if (spawnObjects.Contains(g))
        {
            spawnObjects.Remove(g);

        }
        relationManager.RefreshVRLineRenderers();
    }

    public override void RemoveReferences()
    {
        base.RemoveReferences();
        for (int i = 0; i < spawnObjects.Count; i++)
        {
            VRReference_Action[] actions = spawnObjects[i].GetComponents<VRReference_Action>();
            foreach (var a in actions)
            {
                if (a.CheckSameAction(this))
                {
                    Destroy(a);
                }
            }
        }

    }
}
