// Stand-in for Unity's Mathf: float maths helpers with Unity's conventions (rounding half to even).
using System;

namespace UnityEngine
{
    /// <summary>Float maths helpers, as Unity's Mathf.</summary>
    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Infinity = float.PositiveInfinity;
        /// <summary>Multiply degrees by this to get radians.</summary>
        public const float Deg2Rad = PI * 2f / 360f;
        /// <summary>Multiply radians by this to get degrees.</summary>
        public const float Rad2Deg = 1f / Deg2Rad;
        /// <summary>The smallest positive float.</summary>
        public const float Epsilon = float.Epsilon;

        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int value) => Math.Abs(value);

        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
        /// <summary>Largest of the values; 0 when there are none.</summary>
        public static float Max(params float[] values)
        {
            if (values == null || values.Length == 0)
                return 0f;
            float m = values[0];
            for (int i = 1; i < values.Length; i++)
                if (values[i] > m)
                    m = values[i];
            return m;
        }

        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;

        public static float Clamp(float value, float min, float max)
        {
            if (value < min)
                return min;
            if (value > max)
                return max;
            return value;
        }

        public static int Clamp(int value, int min, int max)
        {
            if (value < min)
                return min;
            if (value > max)
                return max;
            return value;
        }

        public static float Clamp01(float value) => Clamp(value, 0f, 1f);

        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);

        public static int FloorToInt(float f) => (int)Math.Floor(f);
        /// <summary>Nearest integer; halves go to the even one.</summary>
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }
}
