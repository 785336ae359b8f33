// Stand-in for B2Engine's Convert (Vector3/Color32 from their text forms, numbers with SI prefixes),
// Geometry (triangle area and centroid), Lottery<T> (weighted draw) and Randomizer (one roll, a chance per value).
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace B2Engine
{
    public static class Convert
    {
        static readonly char[] Separators = { '(', ')', ',', ' ' };

        static float[] Numbers(string s) => System.Array.ConvertAll(
            (s ?? "").Split(Separators, System.StringSplitOptions.RemoveEmptyEntries),
            x => float.Parse(x, CultureInfo.InvariantCulture));

        // "(x, y, z)" as Vector3.ToString writes it; "(x, y)" gives z = 0; empty gives zero
        public static Vector3 ToVector3(string s)
        {
            var n = Numbers(s);
            return n.Length == 0 ? Vector3.zero : new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0);
        }

        // "RGBA(r, g, b, a)" as Color32.ToString writes it, or "#RRGGBB[AA]"; empty gives white
        public static Color32 ToColor32(string s)
        {
            s = (s ?? "").Trim();
            if (s.StartsWith("#"))
            {
                uint v = uint.Parse(s.Substring(1), NumberStyles.HexNumber);
                if (s.Length == 7) v = v << 8 | 0xFF;
                return new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            }
            var n = Numbers(s.Replace("RGBA", ""));
            return n.Length == 0 ? new Color32(255, 255, 255, 255) : new Color32((byte)n[0], (byte)n[1], (byte)n[2], (byte)(n.Length > 3 ? n[3] : 255));
        }

        // 999 -> "999", 1234 -> "1.23k", 45678 -> "45.6k", 1234567 -> "1.23M" (three significant digits, cut)
        public static string ToSI(int value)
        {
            double v = value;
            int i = 0;
            for (; System.Math.Abs(v) >= 1000 && i < 3; i++) v /= 1000;
            double f = i == 0 ? 1 : System.Math.Abs(v) < 10 ? 100 : System.Math.Abs(v) < 100 ? 10 : 1;
            return (System.Math.Truncate(v * f) / f).ToString(CultureInfo.InvariantCulture) + new[] { "", "k", "M", "G" }[i];
        }
    }

    public static class Geometry
    {
        public static float CalculateTriangleArea(Vector3 a, Vector3 b, Vector3 c)
        {
            Vector3 u = b - a, v = c - a;
            float x = u.y * v.z - u.z * v.y, y = u.z * v.x - u.x * v.z, z = u.x * v.y - u.y * v.x;
            return System.MathF.Sqrt(x * x + y * y + z * z) / 2;
        }

        public static Vector2 GetTriangleCentroid(Vector3 a, Vector3 b, Vector3 c) => (a + b + c) / 3;
    }

    // Draws one of the inserted items, each with a chance proportional to its weight.
    public class Lottery<T>
    {
        readonly List<(T item, float weight)> _items = new List<(T, float)>();

        public void Insert(T item, float probability) => _items.Add((item, probability));

        public T Result
        {
            get
            {
                float total = 0;
                foreach (var e in _items) total += e.weight;
                float r = Random.Range(0f, total);
                foreach (var e in _items) if ((r -= e.weight) < 0) return e.item;
                return _items.Count > 0 ? _items[_items.Count - 1].item : default;
            }
        }
    }

    // One roll per read of value: each added value comes up with its own probability, null with what is left.
    public class Randomizer
    {
        readonly List<(int value, float chance)> _values = new List<(int, float)>();

        public void Add(object value, float probability) => _values.Add((System.Convert.ToInt32(value), probability));

        public int? value
        {
            get
            {
                float r = Random.Range(0f, 1f);
                foreach (var e in _values) if ((r -= e.chance) < 0) return e.value;
                return null;
            }
        }
    }
}
