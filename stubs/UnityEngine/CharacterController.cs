// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // A capsule (along Y) that moves its transform. Walls stop and slide the horizontal motion, the ground (found by a
    // downward sweep, stepping up to stepOffset) stops the fall and sets isGrounded; colliders of the own hierarchy,
    // triggers and ignored pairs/layers are passed through. Each contact raises OnControllerColliderHit.
    public class CharacterController : Collider
    {
        private Vector3 m_Velocity;
        private bool m_IsGrounded;
        private CollisionFlags m_Flags;

        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public float stepOffset { get; set; } = 0.3f;
        public float skinWidth { get; set; } = 0.08f;
        public float minMoveDistance { get; set; } = 0.001f;
        public bool detectCollisions { get; set; } = true;

        public bool isGrounded { get { return m_IsGrounded; } }

        internal override WorldShape GetWorldShape()
        {
            return CapsuleShape(transform, center, radius, height, 1);
        }

        public CollisionFlags Move(Vector3 motion)
        {
            if (!IsLive)
            {
                Debug.LogWarning("CharacterController.Move called on inactive controller");
                return CollisionFlags.None;
            }
            Transform t = transform;
            Vector3 start = t.position;
            CollisionFlags flags = CollisionFlags.None;
            List<ControllerColliderHit> contacts = new List<ControllerColliderHit>();
            WorldShape shape = GetWorldShape();
            float r = shape.radius;
            Vector3 mid = shape.center;
            float halfHeight = (shape.p1 - shape.p0).magnitude * 0.5f + r;
            float footY = mid.y - halfHeight;

            // Horizontal part: sweep spheres at step height and at the top; stop at walls and slide once along them.
            Vector3 horizontal = new Vector3(motion.x, 0f, motion.z);
            Vector3 offset = Vector3.zero;
            // Only the horizontal part is held to minMoveDistance here, and the vertical part
            // below still moves; in Unity a motion shorter than minMoveDistance does not move the
            // controller at all.
            if (horizontal.magnitude >= minMoveDistance)
            {
                Vector3 remaining = horizontal;
                for (int pass = 0; pass < 2 && remaining.sqrMagnitude > 1e-12f; pass++)
                {
                    float len = remaining.magnitude;
                    Vector3 dir = remaining / len;
                    RaycastHit hit;
                    // Every side hit stops and slides the motion the same way whatever its slope,
                    // as this stub has no slopeLimit, unlike Unity, where slopeLimit decides which
                    // slopes the controller can walk up.
                    if (SweepSides(shape, offset, dir, len + skinWidth, out hit))
                    {
                        float travel = Math.Max(0f, hit.distance - skinWidth);
                        offset += dir * travel;
                        flags |= CollisionFlags.Sides;
                        contacts.Add(new ControllerColliderHit(this, hit.collider, hit.point, hit.normal, dir, len));
                        Vector3 n = new Vector3(hit.normal.x, 0f, hit.normal.z);
                        Vector3 left = dir * (len - travel);
                        remaining = n.sqrMagnitude > 1e-12f ? Vector3.ProjectOnPlane(left, n.normalized) : Vector3.zero;
                    }
                    else
                    {
                        offset += remaining;
                        remaining = Vector3.zero;
                    }
                }
            }

            // Vertical part.
            float newFootY = footY + motion.y;
            Vector3 probe = mid + offset;
            if (motion.y <= 0f)
            {
                RaycastHit ground;
                float reach = halfHeight - r + Math.Abs(motion.y) + skinWidth + stepOffset;
                if (Physics.ClosestCast(probe, Vector3.down, r * 0.95f, reach, Physics.AllLayers, QueryTriggerInteraction.Ignore, Rejects, out ground))
                {
                    float groundFootY = probe.y - ground.distance - r * 0.95f;
                    if (groundFootY <= footY + stepOffset + 1e-4f && newFootY <= groundFootY + skinWidth)
                    {
                        newFootY = Math.Max(newFootY, groundFootY);
                        flags |= CollisionFlags.Below;
                        contacts.Add(new ControllerColliderHit(this, ground.collider, ground.point, ground.normal, Vector3.down, Math.Abs(motion.y)));
                    }
                }
            }
            else
            {
                RaycastHit ceiling;
                float reach = halfHeight - r + motion.y + skinWidth;
                if (Physics.ClosestCast(probe, Vector3.up, r * 0.95f, reach, Physics.AllLayers, QueryTriggerInteraction.Ignore, Rejects, out ceiling))
                {
                    float maxFootY = footY + Math.Max(0f, ceiling.distance - (halfHeight - r) - skinWidth);
                    if (newFootY > maxFootY)
                    {
                        newFootY = maxFootY;
                        flags |= CollisionFlags.Above;
                        contacts.Add(new ControllerColliderHit(this, ceiling.collider, ceiling.point, ceiling.normal, Vector3.up, motion.y));
                    }
                }
            }
            offset.y = newFootY - footY;

            t.position = start + offset;
            float dt = Time.deltaTime;
            m_Velocity = dt > 0f ? offset / dt : Vector3.zero;
            m_Flags = flags;
            m_IsGrounded = (flags & CollisionFlags.Below) != 0;
            // detectCollisions gates OnControllerColliderHit in this stub; in Unity it only
            // decides whether other bodies collide with the controller, and hits from Move are
            // reported either way.
            if (detectCollisions)
            {
                foreach (ControllerColliderHit hit in contacts)
                {
                    gameObject.SendMessage("OnControllerColliderHit", hit, SendMessageOptions.DontRequireReceiver);
                }
            }
            return flags;
        }

        private bool SweepSides(WorldShape shape, Vector3 offset, Vector3 dir, float distance, out RaycastHit hit)
        {
            float r = shape.radius;
            Vector3 low = shape.p0 + offset + Vector3.up * Math.Min(stepOffset, Math.Max(0f, shape.p1.y - shape.p0.y));
            Vector3 high = shape.p1 + offset;
            RaycastHit a, b;
            bool hitLow = Physics.ClosestCast(low, dir, r, distance, Physics.AllLayers, QueryTriggerInteraction.Ignore, Rejects, out a);
            bool hitHigh = Physics.ClosestCast(high, dir, r, distance, Physics.AllLayers, QueryTriggerInteraction.Ignore, Rejects, out b);
            if (hitLow && (!hitHigh || a.distance <= b.distance))
            {
                hit = a;
                return true;
            }
            hit = b;
            return hitHigh;
        }

        private bool Rejects(Collider other)
        {
            if (ReferenceEquals(other, this)) return true;
            if (other.transform.IsChildOf(transform)) return true;
            return !Physics.Collides(this, other);
        }
    }
}
