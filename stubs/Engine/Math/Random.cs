// Stand-in for the engine's Random (UnityEngine): static random numbers backed by one System.Random.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        // Next() is in [0, int.MaxValue - 1], so this covers [0, 1] inclusive.
        public static float value => (float)(rng.Next() / (double)(int.MaxValue - 1));
        public static float Range(float min, float max) => min + (max - min) * value;
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
    }
}
