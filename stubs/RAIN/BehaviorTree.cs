// Stand-in for RAIN AI (RAIN.BehaviorTrees), written for this game's calls.
using RAIN.Action;
using RAIN.Core;

namespace RAIN.BehaviorTrees
{
    /// <summary>
    /// A behaviour-tree node. Run ticks it once; a node that is not running starts, and a node
    /// whose tick ends with SUCCESS or FAILURE stops, so the next Run starts it again.
    /// </summary>
    public abstract class BTNode
    {
        /// <summary>Counts the resets, so a node can tell that it was reset during its own tick.</summary>
        protected int resets;

        public bool IsRunning { get; protected set; }

        public abstract RAINAction.ActionResult Run(AI ai);

        /// <summary>Stops the node if it is running and returns it to its first state.</summary>
        public abstract void Reset(AI ai);
    }

    /// <summary>A leaf running one RAINAction: Start on the first tick, Execute each tick, Stop when it ends.</summary>
    public class BTActionNode : BTNode
    {
        public BTActionNode(RAINAction action)
        {
            Action = action;
        }

        public RAINAction Action { get; set; }

        public override RAINAction.ActionResult Run(AI ai)
        {
            if (Action == null)
            {
                return RAINAction.ActionResult.FAILURE;
            }
            int before = resets;
            if (!IsRunning)
            {
                IsRunning = true;
                Action.Start(ai);
                if (resets != before)
                {
                    return RAINAction.ActionResult.RUNNING;
                }
            }
            RAINAction.ActionResult result = Action.Execute(ai);
            if (resets != before)
            {
                // The tree was reset during Execute, which already stopped this action.
                return RAINAction.ActionResult.RUNNING;
            }
            if (result != RAINAction.ActionResult.RUNNING)
            {
                IsRunning = false;
                Action.Stop(ai);
            }
            return result;
        }

        public override void Reset(AI ai)
        {
            resets++;
            if (IsRunning)
            {
                IsRunning = false;
                if (Action != null)
                {
                    Action.Stop(ai);
                }
            }
        }
    }
}
