/*
 * Rebuilds the search plan around where a player was last sensed, clearing eds.searchPoints and
 * eds.watchPoints first. The centre is the last sensed point moved by the last player direction.
 * If nothing was sensed, it falls back to the closest live player's position, or else the enemy's
 * own. A centre 25 or more units away is replaced by the enemy's position. aiBlackboard adds the
 * points around the centre. The centre is then put first and the cursor set to 0, so
 * SetSearchPoint starts there.
 */
using RAIN.Core;
using RAIN.Action;
using RAIN.Representation;
using UnityEngine;


[RAINAction]
public class SetSearchPoints : RAINAction
{
    EnemyDataScript eds;

    public SetSearchPoints()
    {
    }

    public override void Start(AI ai)
    {
        base.Start(ai);

        if (!eds) { eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds"); }
    }

    public override ActionResult Execute(AI ai)
    {
        eds.searchPoints.Clear();
        eds.watchPoints.Clear();

        Vector3 lastSeenPos = eds.lastPointSensed;
        if (lastSeenPos == Vector3.zero)
        {
            if (eds.closestPlayerAlive == null)
            {
                lastSeenPos = eds.transform.position;
            }
            else
            {
                lastSeenPos = eds.closestPlayerAlive.player.transform.position;
            }
        }
        else
        {
            lastSeenPos += eds.lastPlayerDir;
        }

        if (!GARRINO.CloserThanDistance(lastSeenPos, eds.transform.position, 25.0f))
        {
            lastSeenPos = eds.transform.position;
        }


        aiBlackboard.instance.GetSearchPointsAround(lastSeenPos, eds);
        eds.searchPoints.Insert(0, lastSeenPos);

        eds.CurrentSearchPointId = 0;

        return ActionResult.SUCCESS;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);


    }

    void generateRandomPointXZ(Vector3 pos, Vector3 forward, Vector3 right, float minDistance, float maxDistance, ref Vector3 v)
    {        
        // Offsets pos by independent random amounts along right and forward, each taken from the
        // range minDistance to maxDistance.
        v = pos + Random.Range(minDistance, maxDistance) * right + Random.Range(minDistance, maxDistance) * forward;
    }

}
