// Stand-in for the Unity engine's Mathf: the maths helpers the game code calls.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public static int Min(int a, int b) => Math.Min(a, b);

        public static float Min(float a, float b) => Math.Min(a, b);

        public static int Max(int a, int b) => Math.Max(a, b);

        public static float Max(float a, float b) => Math.Max(a, b);

        public static int Abs(int value) => Math.Abs(value);

        public static long Abs(long value) => Math.Abs(value);

        public static float Abs(float value) => Math.Abs(value);

        public static float Clamp01(float value) => value < 0f ? 0f : value > 1f ? 1f : value;
    }
}
