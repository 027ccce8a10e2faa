// Stand-in for RAIN AI (RAIN.Core), written for this game's calls.
using UnityEngine;

namespace RAIN.Core
{
    /// <summary>
    /// The component holding an AI. Enabled, it wakes and thinks through the engine's messages;
    /// a caller that drives it by hand (AIAwake, AIStart, AI.Think) keeps the component disabled.
    /// AIAwake and AIStart run once however often they are called.
    /// </summary>
    public class AIRig : MonoBehaviour
    {
        private AI ai;
        private bool aiAwoken;
        private bool aiStarted;

        public AI AI
        {
            get
            {
                if (ai == null)
                {
                    ai = new AI();
                }
                ai.rig = this;
                return ai;
            }
        }

        public void AIAwake()
        {
            if (aiAwoken)
            {
                return;
            }
            aiAwoken = true;
            AI.rig = this;
        }

        public void AIStart()
        {
            AIAwake();
            if (aiStarted)
            {
                return;
            }
            aiStarted = true;
            AI.Mind.AIInit();
        }

        /// <summary>The animator's IK pass; the stand-in's AI has no IK to place.</summary>
        public void AIIK(int layerIndex)
        {
        }

        private void Awake()
        {
            AIAwake();
        }

        private void Start()
        {
            AIStart();
        }

        private void Update()
        {
            AI.Think();
        }

        /// <summary>Motion is applied by the motor as it is asked to move, so nothing is left to do here.</summary>
        public void LateUpdate()
        {
        }
    }
}
