/*
 * Small numeric helpers. They clamp several numeric types, give the angle of an o0 vector in
 * degrees counterclockwise from the x axis, project one Unity vector onto another while guarding
 * against a zero-length target, and compute Manhattan length and distance.
 */
using System;
using UnityEngine;

namespace evveNex.CALRAREX
{
    public static class CALRAREXMath
    {
        /// <summary>
        /// Min is applied before Max, so when min exceeds max the result is min; for example
        /// Clamp(5, 10, 2) gives 10.
        /// </summary>
        public static float Clamp(float value, float min, float max) => Math.Max(min, Math.Min(max, value));
        public static double Clamp(double value, double min, double max) => Math.Max(min, Math.Min(max, value));
        public static int Clamp(int value, int min, int max) => Math.Max(min, Math.Min(max, value));
        public static uint Clamp(uint value, uint min, uint max) => Math.Max(min, Math.Min(max, value));
        public static short Clamp(short value, short min, short max) => Math.Max(min, Math.Min(max, value));
        public static ushort Clamp(ushort value, ushort min, ushort max) => Math.Max(min, Math.Min(max, value));

        public static float DegreeToXAxis(this o0.Geometry2D.Float.Vector v)
        {
            // Atan2 returns -180 to 180 degrees, and adding 360 to negatives maps the result into
            // [0, 360), so (0, -1) gives 270.
            var degree = Math.Atan2(v.y, v.x) * 180 / Math.PI;
            if (degree < 0) degree += 360;
            return (float)degree;
        }

        public static Vector2 Project(this Vector2 vector, Vector2 onNormal)
        {
            float dot = Vector2.Dot(vector, onNormal);
            float sqrMagnitude = onNormal.sqrMagnitude;
            // A near-zero onNormal would mean dividing by almost zero, so the zero vector is
            // returned instead.
            if (sqrMagnitude < Mathf.Epsilon)
                return Vector2.zero;
            return dot / sqrMagnitude * onNormal;
        }

        public static float LengthManhattan(this Vector2 v) => Math.Abs(v.x) + Math.Abs(v.y);
        public static double LengthManhattan(Vector2 v1, Vector2 v2) => (v1 - v2).LengthManhattan();
    }
}
