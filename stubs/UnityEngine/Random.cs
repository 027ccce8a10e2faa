// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_Rng = new System.Random();
        private static readonly object s_Lock = new object();

        private static double Next()
        {
            lock (s_Lock)
            {
                return s_Rng.NextDouble();
            }
        }

        // Float range: min and max both inclusive.
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = (float)(Next() * (1.0 + 1e-7));
            if (t > 1f) t = 1f;
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        // Int range: max exclusive; min when the range is empty; the order is swapped when max < min.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (maxExclusive < minInclusive)
            {
                return maxExclusive + 1 + (int)Math.Floor(Next() * (minInclusive - maxExclusive));
            }
            return minInclusive + (int)Math.Floor(Next() * ((long)maxExclusive - minInclusive));
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 dir = onUnitSphere;
                return dir * (float)Math.Pow(Next(), 1.0 / 3.0);
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                double zc = Next() * 2.0 - 1.0;
                double a = Next() * 2.0 * Math.PI;
                double r = Math.Sqrt(1.0 - zc * zc);
                return new Vector3((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a)), (float)zc);
            }
        }
    }
}
