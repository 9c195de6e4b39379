// Stand-in for the Unity engine (UnityEngine, UnityEngine.Tilemaps): Unity is the host and is
// not rebuilt. Only the members that the project's code calls, written from its callers.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class MonoBehaviour { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class SerializeField : Attribute { }

    public class GameObject
    {
        public Transform transform = new Transform();
    }

    public class Transform
    {
        public Vector3 position;
    }

    public record struct Vector2(float x, float y)
    {
        public static Vector2 operator /(Vector2 v, float d) => new Vector2(v.x / d, v.y / d);

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public record struct Vector2Int(int x, int y)
    {
        public static Vector2Int FloorToInt(Vector2 v) => new Vector2Int((int)MathF.Floor(v.x), (int)MathF.Floor(v.y));
    }

    public record struct Vector3(float x, float y);

    public record struct Vector3Int(int x, int y);

    public record struct Color(float r, float g, float b, float a);

    public enum FilterMode { Point }

    public class Texture
    {
        public FilterMode filterMode;
    }

    /// <summary>
    /// Texture dont les pixels sont gardes en memoire
    /// </summary>
    public class Texture2D : Texture
    {
        private readonly Color[,] pixels;

        public Texture2D(int width, int height)
        {
            pixels = new Color[width, height];
        }

        public void SetPixel(int x, int y, Color color) => pixels[x, y] = color;

        public Color GetPixel(int x, int y) => pixels[x, y];

        /// <summary>
        /// Rien a envoyer a une carte graphique ici
        /// </summary>
        public void Apply() { }
    }

    public class Material
    {
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public void SetTexture(string name, Texture texture) => textures[name] = texture;

        /// <summary>
        /// A name that was never set throws KeyNotFoundException in this stub, unlike Unity, which
        /// returns null.
        /// </summary>
        public Texture GetTexture(string name) => textures[name];
    }

    public class RuleTile : Tilemaps.TileBase { }

    public static class Application
    {
        /// <summary>
        /// This stub points into the system temp folder and creates it on each read, unlike Unity,
        /// whose path is a per-application data folder chosen by the platform.
        /// </summary>
        public static string persistentDataPath => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "Program")).FullName;
    }

    public static class Mathf
    {
        /// <summary>
        /// Bruit de gradient de Perlin en deux dimensions, entre 0 et 1 environ
        /// </summary>
        public static float PerlinNoise(float x, float y)
        {
            double fx = Math.Floor(x), fy = Math.Floor(y);
            int ix = (int)fx, iy = (int)fy;
            double dx = x - fx, dy = y - fy;
            double u = Fade(dx), v = Fade(dy);
            double bottom = Lerp(Gradient(ix, iy, dx, dy), Gradient(ix + 1, iy, dx - 1, dy), u);
            double top = Lerp(Gradient(ix, iy + 1, dx, dy - 1), Gradient(ix + 1, iy + 1, dx - 1, dy - 1), u);
            // The hash and scaling are this stub's own, so results differ from Unity's PerlinNoise
            // for the same inputs.
            return (float)(0.5 + Lerp(bottom, top, v) * Math.Sqrt(0.5));
        }

        private static double Fade(double t) => t * t * t * (t * (t * 6 - 15) + 10);

        private static double Lerp(double a, double b, double t) => a + (b - a) * t;

        /// <summary>
        /// Produit scalaire entre le gradient unitaire du point de grille (hache) et l'ecart
        /// </summary>
        private static double Gradient(int ix, int iy, double dx, double dy)
        {
            uint h = (uint)ix * 374761393u + (uint)iy * 668265263u;
            h = (h ^ (h >> 13)) * 1274126177u;
            double angle = (h ^ (h >> 16)) * (2 * Math.PI / 4294967296.0);
            return Math.Cos(angle) * dx + Math.Sin(angle) * dy;
        }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);

        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }
}

namespace UnityEngine.Tilemaps
{
    public class TileBase { }

    public class Tile : TileBase { }

    /// <summary>
    /// Grille de tuiles gardees par cellule
    /// </summary>
    public class Tilemap
    {
        private readonly Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();

        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null)
                tiles.Remove(position);
            else
                tiles[position] = tile;
        }

        public TileBase GetTile(Vector3Int position) => tiles.TryGetValue(position, out TileBase tile) ? tile : null;

        public void ClearAllTiles() => tiles.Clear();
    }
}
