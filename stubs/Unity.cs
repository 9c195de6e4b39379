// Stand-in for Unity's package Unity.Mathematics: Unity is the host
// and is not rebuilt. Only what ProceduralTiles.cs calls, written from its callers.
namespace Unity.Mathematics
{
    public static class math
    {
        /// <summary>
        /// Throws if a &gt; b; Unity returns a.
        /// </summary>
        public static float clamp(float x, float a, float b) => System.Math.Clamp(x, a, b);

        public static float round(float x) => System.MathF.Round(x);
    }
}
