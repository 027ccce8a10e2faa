// Stand-in for RAIN AI (RAIN.Action), written for this game's calls.
using System;
using RAIN.Core;

namespace RAIN.Action
{
    /// <summary>
    /// A behaviour-tree leaf written in code. The tree calls Start once when the action begins,
    /// Execute every tick while it returns RUNNING, and Stop once when it ends.
    /// </summary>
    public class RAINAction
    {
        public enum ActionResult
        {
            SUCCESS,
            RUNNING,
            FAILURE
        }

        public string actionName;

        public RAINAction()
        {
            actionName = GetType().Name;
        }

        public virtual void Start(AI ai)
        {
        }

        public virtual ActionResult Execute(AI ai)
        {
            return ActionResult.SUCCESS;
        }

        public virtual void Stop(AI ai)
        {
        }
    }

    /// <summary>Marks a class as an action the behaviour-tree editor offers.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class RAINActionAttribute : Attribute
    {
        public RAINActionAttribute()
        {
        }
    }
}
