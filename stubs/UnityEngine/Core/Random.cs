// Stand-in for UnityEngine.Random: a seeded pseudo-random source (Range, value, insideUnitCircle).
namespace UnityEngine
{
    public static class Random
    {
        static System.Random source = new System.Random();

        /// <summary>A float in [min, max] (both ends included, as in Unity).</summary>
        public static float Range(float min, float max) { return min + (float)source.NextDouble() * (max - min); }

        /// <summary>An int in [min, max) (max excluded, as in Unity); min when the range is empty.</summary>
        public static int Range(int min, int max) { return max <= min ? min : source.Next(min, max); }

        public static float value { get { return (float)source.NextDouble(); } }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = value * 2f * Mathf.PI, radius = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
            }
        }
    }
}
