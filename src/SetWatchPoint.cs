/*
 * Picks the next point a searching agent should look at. Each search point may map to a list of
 * watch points, of which only the first two are used. A call with "firstWatchPoint" set takes the
 * first, a later call takes the second, and once the last usable one is chosen, "looked" is set
 * and CurrentSearchPointId advances, wrapping to 0. A search point with no watch points is skipped
 * by advancing the index and failing.
 */
using RAIN.Core;
using RAIN.Action;
using UnityEngine;
using RAIN.Navigation.Waypoints;

[RAINAction()]
public class SetWatchPoint : RAINAction
{
    private EnemyDataScript eds;

    public SetWatchPoint()
    {
    }

    public override void Start(RAIN.Core.AI ai)
    {
        base.Start(ai);
        if (!eds)
        {
            eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
        }       
    }
    public override RAINAction.ActionResult Execute(RAIN.Core.AI ai)
    {
        // An index at or past the end, including an empty searchPoints list, fails without
        // changing anything.
        if(eds.CurrentSearchPointId >= eds.searchPoints.Count)
        {
            return RAINAction.ActionResult.FAILURE;
        }

        if (eds.watchPoints.ContainsKey(eds.searchPoints[eds.CurrentSearchPointId]))
        {
            // Example with two watch points: the first call sets point [0] and clears
            // firstWatchPoint; the next call takes the else branch, sets point [1] and marks
            // looked. With one watch point, the first call marks looked at once.
            if (ai.WorkingMemory.GetItem<bool>("firstWatchPoint") && eds.watchPoints[eds.searchPoints[eds.CurrentSearchPointId]].Count >= 1)
            {
                ai.WorkingMemory.SetItem<Vector3>("watchPoint", eds.watchPoints[eds.searchPoints[eds.CurrentSearchPointId]][0]);
                ai.WorkingMemory.SetItem<bool>("firstWatchPoint", false);

                if (eds.watchPoints[eds.searchPoints[eds.CurrentSearchPointId]].Count == 1)
                {
                    ai.WorkingMemory.SetItem<bool>("looked", true);
                }
            }
            else if (eds.watchPoints[eds.searchPoints[eds.CurrentSearchPointId]].Count > 1)
            {
                ai.WorkingMemory.SetItem<Vector3>("watchPoint", eds.watchPoints[eds.searchPoints[eds.CurrentSearchPointId]][1]);
                ai.WorkingMemory.SetItem<bool>("looked", true);
            }

            // Every successful call draws a fresh look duration between 5 and 7 seconds.
            ai.WorkingMemory.SetItem<float>("lookPointTime", Random.Range(5f, 7f));

            // This action never sets looked back to false, so once it is true every call advances
            // the index.
            if (ai.WorkingMemory.GetItem<bool>("looked"))
            {
                // Wraps around: with 3 search points, index 2 goes back to 0.
                if (eds.CurrentSearchPointId == eds.searchPoints.Count - 1)
                {
                    eds.CurrentSearchPointId = 0;
                }
                else
                {
                    eds.CurrentSearchPointId++;
                }
            }           

            return RAINAction.ActionResult.SUCCESS;
        }
        else
        {
            if (eds.CurrentSearchPointId == eds.searchPoints.Count - 1)
            {
                eds.CurrentSearchPointId = 0;
            }
            else
            {
                eds.CurrentSearchPointId++;
            }
        }

        return RAINAction.ActionResult.FAILURE;
    }   

    public override void Stop(RAIN.Core.AI ai)
    {
        base.Stop(ai);
    }
}
