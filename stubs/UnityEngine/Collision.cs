// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
namespace UnityEngine
{
    // What OnCollisionEnter/Stay/Exit receive; whoever raises the message fills it.
    public class Collision
    {
        public Collision()
        {
        }

        public Collision(Collider collider, ContactPoint[] contacts, Vector3 relativeVelocity)
        {
            this.collider = collider;
            this.contacts = contacts ?? new ContactPoint[0];
            this.relativeVelocity = relativeVelocity;
        }

        public Collider collider { get; internal set; }
        public ContactPoint[] contacts { get; internal set; } = new ContactPoint[0];
        public Vector3 relativeVelocity { get; internal set; }
        public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
    }

    public struct ContactPoint
    {
        /// <summary>
        /// Nothing can set point or normal here, so every contact reports zero vectors, while Unity
        /// fills in each contact's position and surface normal.
        /// </summary>
        public Vector3 point { get; }
        public Vector3 normal { get; }
    }

    // What OnControllerColliderHit receives from CharacterController.Move.
    public class ControllerColliderHit
    {
        internal ControllerColliderHit(CharacterController controller, Collider collider, Vector3 point, Vector3 normal, Vector3 moveDirection, float moveLength)
        {
            this.controller = controller;
            this.collider = collider;
            this.point = point;
            this.normal = normal;
            this.moveDirection = moveDirection;
            this.moveLength = moveLength;
        }

        public CharacterController controller { get; }
        public Collider collider { get; }
        public Vector3 point { get; }
        public Vector3 normal { get; }
        public Vector3 moveDirection { get; }
        public float moveLength { get; }
    }
}
