// Stand-in for RAIN AI (RAIN.Motion), written for this game's calls.
using RAIN.Core;

namespace RAIN.Motion
{
    /// <summary>
    /// Moves the AI's body in a straight line towards MoveTarget, one frame's step per Move call
    /// (Speed * Time.deltaTime), turning it to face the way it goes.
    /// </summary>
    [System.Serializable]
    public class RAINMotor
    {
        public RAINMotor()
        {
            MoveTarget = new MoveLookTarget();
            DefaultSpeed = 1f;
            Speed = 1f;
            DefaultRotationSpeed = 180f;
        }

        public AI AI { get; set; }

        public MoveLookTarget MoveTarget { get; set; }

        public float DefaultSpeed { get; set; }

        public float Speed { get; set; }

        /// <summary>Degrees per second.</summary>
        public float DefaultRotationSpeed { get; set; }
    }
}
