// Stand-in for RAIN AI (RAIN.Core), written for this game's calls.
using RAIN.Memory;
using RAIN.Minds;
using RAIN.Motion;
using RAIN.Navigation;
using RAIN.Perception;
using UnityEngine;

namespace RAIN.Core
{
    /// <summary>
    /// The AI an AIRig holds: working memory, the body it drives, its mind (behaviour tree), senses,
    /// motor and navigator.
    /// </summary>
    [System.Serializable]
    public class AI
    {
        private GameObject body;
        private bool destroyed;

        internal AIRig rig;

        public AI()
        {
            WorkingMemory = new RAINMemory();
            Mind = new BasicMind();
            Senses = new BasicSenses();
            Motor = new RAINMotor();
            Navigator = new RAINNavigator();
            Mind.AI = this;
            Motor.AI = this;
        }

        public RAINMemory WorkingMemory { get; set; }

        public RAINMind Mind { get; set; }

        public BasicSenses Senses { get; set; }

        public RAINMotor Motor { get; set; }

        public RAINNavigator Navigator { get; set; }

        /// <summary>
        /// The GameObject the AI drives. Unless set, it is the rig's parent object (the rig sits
        /// on a child of the character), or the rig's own object when it has no parent.
        /// </summary>
        public GameObject Body
        {
            get
            {
                if (body == null && rig != null)
                {
                    Transform parent = rig.transform.parent;
                    return parent != null ? parent.gameObject : rig.gameObject;
                }
                return body;
            }
            set { body = value; }
        }

        /// <summary>Ticks the mind once: the behaviour tree runs one step.</summary>
        public void Think()
        {
            if (destroyed || Mind == null)
            {
                return;
            }
            if (Mind.AI == null)
            {
                Mind.AI = this;
            }
            Mind.Think();
        }

        /// <summary>Ends the AI: later Think calls do nothing.</summary>
        public void Destroy()
        {
            destroyed = true;
        }
    }
}
