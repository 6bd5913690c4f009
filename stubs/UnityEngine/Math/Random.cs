// Stand-in for UnityEngine.Random: random numbers from System.Random.
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random rng = new System.Random();

        // A float in 0..1, both ends included as in Unity.
        public static float value
        {
            get { lock (rng) return (float)(rng.Next(0, 16777217) / 16777216.0); }
        }
    }
}
