// Stand-in for RAIN AI (RAIN.Minds), written for this game's calls.
using RAIN.BehaviorTrees;
using RAIN.Core;

namespace RAIN.Minds
{
    /// <summary>The AI's decision maker; AI.Think ticks it.</summary>
    public abstract class RAINMind
    {
        public AI AI { get; set; }

        /// <summary>Returns the mind to its first state.</summary>
        public abstract void AIInit();

        public abstract void Think();
    }

    /// <summary>
    /// A mind running a behaviour tree. The tree assets are engine data, so the tree is built in
    /// code from BTNode objects and set here. With no tree, thinking does nothing.
    /// </summary>
    [System.Serializable]
    public class BasicMind : RAINMind
    {
        public BTNode BehaviorTree { get; set; }

        /// <summary>Restarts the tree: running actions are stopped and the next tick begins at the root.</summary>
        public override void AIInit()
        {
            if (BehaviorTree != null && AI != null)
            {
                BehaviorTree.Reset(AI);
            }
        }

        /// <summary>One tick of the tree. A finished tree starts again from the root on the next tick.</summary>
        public override void Think()
        {
            if (BehaviorTree != null && AI != null)
            {
                BehaviorTree.Run(AI);
            }
        }
    }
}
