// Part of the Unity engine stand-in: Mathf and Random.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static int Clamp(int value, int min, int max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static float Clamp01(float value)
        {
            return Clamp(value, 0f, 1f);
        }

        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Clamp01(t);
        }

        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Floor(float f) { return (float)Math.Floor(f); }
        // Unity rounds halves to even, as Math.Round does.
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
    }

    public static class Random
    {
        private static readonly System.Random generator = new System.Random();

        // Inclusive of both ends, as Unity's float Range.
        public static float Range(float min, float max)
        {
            lock (generator)
            {
                return min + (float)generator.NextDouble() * (max - min);
            }
        }

        // Max exclusive (returns min when max <= min), as Unity's int Range.
        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            lock (generator)
            {
                return generator.Next(min, max);
            }
        }
    }
}
