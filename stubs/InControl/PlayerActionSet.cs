// Stand-in for InControl (InControl), written for this game's calls.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace InControl
{
    /// <summary>
    /// A set of actions, updated by the InputManager once per input tick. Pad bindings read
    /// Device, or the active device when Device is null. LastInputType is the kind of binding
    /// behind the most recent change of any of its actions.
    /// </summary>
    public abstract class PlayerActionSet
    {
        private readonly List<PlayerAction> actions = new List<PlayerAction>();
        private readonly List<PlayerTwoAxisAction> twoAxisActions = new List<PlayerTwoAxisAction>();

        protected PlayerActionSet()
        {
            Device = null;
            LastInputType = BindingSourceType.None;
            InputManager.AttachPlayerActionSet(this);
        }

        public InputDevice Device { get; set; }

        public BindingSourceType LastInputType { get; private set; }

        public ReadOnlyCollection<PlayerAction> Actions
        {
            get { return actions.AsReadOnly(); }
        }

        protected PlayerAction CreatePlayerAction(string name)
        {
            return new PlayerAction(name, this);
        }

        protected PlayerTwoAxisAction CreateTwoAxisPlayerAction(PlayerAction negativeXAction, PlayerAction positiveXAction, PlayerAction negativeYAction, PlayerAction positiveYAction)
        {
            PlayerTwoAxisAction action = new PlayerTwoAxisAction(negativeXAction, positiveXAction, negativeYAction, positiveYAction);
            twoAxisActions.Add(action);
            return action;
        }

        internal void AddPlayerAction(PlayerAction action)
        {
            actions.Add(action);
        }

        internal void Update(InputDevice activeDevice)
        {
            InputDevice device = Device ?? activeDevice;
            foreach (PlayerAction action in actions)
            {
                if (action.Update(device))
                {
                    LastInputType = action.LastInputType;
                }
            }
            foreach (PlayerTwoAxisAction axis in twoAxisActions)
            {
                axis.Update();
            }
        }
    }
}
