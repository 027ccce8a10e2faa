// Stand-in for InControl (InControl), written for this game's calls.
using UnityEngine;

namespace InControl
{
    /// <summary>
    /// Two axes made of four actions: X = right - left, Y = up - down, kept inside the unit
    /// circle as a stick's value is.
    /// </summary>
    public class PlayerTwoAxisAction
    {
        private readonly PlayerAction negativeX;
        private readonly PlayerAction positiveX;
        private readonly PlayerAction negativeY;
        private readonly PlayerAction positiveY;
        private float x;
        private float y;

        internal PlayerTwoAxisAction(PlayerAction negativeX, PlayerAction positiveX, PlayerAction negativeY, PlayerAction positiveY)
        {
            this.negativeX = negativeX;
            this.positiveX = positiveX;
            this.negativeY = negativeY;
            this.positiveY = positiveY;
        }

        public float X
        {
            get
            {
                InputManager.UpdateIfNeeded();
                return x;
            }
        }

        public float Y
        {
            get
            {
                InputManager.UpdateIfNeeded();
                return y;
            }
        }

        public Vector2 Value
        {
            get { return new Vector2(X, Y); }
        }

        public Vector2 Vector
        {
            get { return Value; }
        }

        /// <summary>Runs after the four actions have been updated in the same tick.</summary>
        internal void Update()
        {
            float nx = Value01(positiveX) - Value01(negativeX);
            float ny = Value01(positiveY) - Value01(negativeY);
            float length = (float)System.Math.Sqrt(nx * nx + ny * ny);
            if (length > 1f)
            {
                nx /= length;
                ny /= length;
            }
            x = nx;
            y = ny;
        }

        private static float Value01(PlayerAction action)
        {
            return action == null ? 0f : action.Value;
        }
    }
}
