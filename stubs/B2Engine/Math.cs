// Stand-in for B2Engine's easing: the Easing curves (every spelling the game uses is an alias),
// Math's interpolation helpers (t, from, to, duration) and the value interpolation Tween uses.
using System;
using UnityEngine;

namespace B2Engine
{
    public enum Easing
    {
        Linear, QuadOut, CubicEaseOut, BackOut, BounceOut, sineInOut,
        Quadratic = QuadOut, QuadraticEaseOut = QuadOut, EaseOutQuad = QuadOut, easeOutQuad = QuadOut,
        EaseOutCubic = CubicEaseOut, OutBack = BackOut,
        Punpun = sineInOut // a bob for ping-pong loops (the name says no more)
    }

    public static class Math
    {
        public static float Linear(float t, float from, float to, float duration) => from + (to - from) * Progress(t, duration);
        public static Vector2 EaseOutQuad(float t, Vector2 from, Vector2 to, float duration) => from + (to - from) * Ease(Easing.QuadOut, Progress(t, duration));
        public static Vector3 EaseOutQuad(float t, Vector3 from, Vector3 to, float duration) => from + (to - from) * Ease(Easing.QuadOut, Progress(t, duration));

        internal static float Progress(float t, float duration) => duration <= 0 ? 1 : System.Math.Clamp(t / duration, 0, 1);

        // u in [0, 1] -> eased fraction (Penner's formulas)
        internal static float Ease(Easing easing, float u)
        {
            switch (easing)
            {
                case Easing.QuadOut: return u * (2 - u);
                case Easing.CubicEaseOut: u -= 1; return u * u * u + 1;
                case Easing.BackOut: const float s = 1.70158f; u -= 1; return u * u * ((s + 1) * u + s) + 1;
                case Easing.sineInOut: return (1 - MathF.Cos(MathF.PI * u)) / 2;
                case Easing.BounceOut:
                    if (u < 1 / 2.75f) return 7.5625f * u * u;
                    if (u < 2 / 2.75f) { u -= 1.5f / 2.75f; return 7.5625f * u * u + .75f; }
                    if (u < 2.5f / 2.75f) { u -= 2.25f / 2.75f; return 7.5625f * u * u + .9375f; }
                    u -= 2.625f / 2.75f; return 7.5625f * u * u + .984375f;
                default: return u;
            }
        }
    }
}

namespace B2Engine.Variables
{
    // The values a Tween can carry (float, Vector2), interpolated boxed.
    internal static class Variable
    {
        internal static ValueType Lerp(ValueType from, ValueType to, float k) => from is Vector2 a
            ? a + ((Vector2)to - a) * k : (ValueType)((float)from + ((float)to - (float)from) * k);
    }
}
