// Stand-in for RAIN AI (RAIN.Motion), written for this game's calls.
using RAIN.Core;
using UnityEngine;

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

        /// <summary>Steps the body towards MoveTarget; true once it is within the target's CloseEnoughDistance.</summary>
        public bool Move()
        {
            if (AI == null || AI.Body == null || MoveTarget == null || !MoveTarget.IsValid)
            {
                return false;
            }
            Transform body = AI.Body.transform;
            Vector3 target = MoveTarget.Position;
            if (Vector3.Distance(body.position, target) <= MoveTarget.CloseEnoughDistance)
            {
                return true;
            }
            Vector3 flat = target - body.position;
            flat.y = 0f;
            if (flat.sqrMagnitude > 0.000001f)
            {
                body.rotation = Quaternion.RotateTowards(body.rotation, Quaternion.LookRotation(flat), DefaultRotationSpeed * Time.deltaTime);
            }
            body.position = Vector3.MoveTowards(body.position, target, Speed * Time.deltaTime);
            return Vector3.Distance(body.position, target) <= MoveTarget.CloseEnoughDistance;
        }
    }
}
