using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// Fait la part de l'hote (Unity) : regle les champs comme une scene, appelle chaque action comme les boutons et la souris
/// </summary>
public static class Example
{
    static readonly FieldInfo PlayerField = typeof(ProceduralTiles).GetField("player", BindingFlags.NonPublic | BindingFlags.Instance);

    /// <summary>
    /// Monte un ProceduralTiles comme la scene le ferait
    /// </summary>
    public static ProceduralTiles CreateScene()
    {
        ProceduralTiles tiles = new ProceduralTiles
        {
            mainTileMap = new Tilemap(),
            backTileMap = new Tilemap(),
            materialTilesArray = new RuleTile[8],
            blocksTilesArray = new[] { new RuleTile(), new RuleTile() },
            grassTile = new[] { new Tile(), new Tile() },
            treeTile = new[] { new Tile(), new Tile() },
            DegradeeColors = new List<Color>(),
            lightShaderMaterials = new List<Material> { new Material() },
            width = 100, height = 40, TerrainHeight = 20,
            maxHeight = 15, minHeight = 0, frequency = 0.05f, maxAmplitude = 15, minAmplitude = 5,
            divisionForContinentalness = 50, octaves = 4, lacunarity = 2, persistence = 0.5f,
            caveFrequency = 0.1f, caveAmplitude = 0.4f, chunkWidth = 16, chunkHeight = 16
        };
        for (int i = 1; i < tiles.materialTilesArray.Length; i++)
            tiles.materialTilesArray[i] = new RuleTile();
        for (int i = 0; i < 6; i++)
            tiles.DegradeeColors.Add(new Color(i / 5f, i / 5f, i / 5f, 1));
        PlayerField.SetValue(tiles, new GameObject());
        return tiles;
    }

    /// <summary>
    /// Le joueur que Unity a mis dans le champ prive [SerializeField] player
    /// </summary>
    public static GameObject Player(ProceduralTiles tiles) => (GameObject)PlayerField.GetValue(tiles);

    /// <summary>
    /// Position dans le monde du centre d'une cellule, comme la souris la donne
    /// </summary>
    public static Vector2 CellPosition(int x, int y) => new Vector2((x + .5f) * .2962963f, (y + .5f) * .2962963f);

    /// <summary>
    /// Affiche la tuilemap principale, un caractere par famille de tuile
    /// </summary>
    static void Print(ProceduralTiles tiles, string title)
    {
        Console.WriteLine(title);
        for (int y = tiles.height - 1; y >= 0; y--)
        {
            StringBuilder row = new StringBuilder();
            for (int x = 0; x < tiles.width; x++)
            {
                TileBase tile = tiles.mainTileMap.GetTile(new Vector3Int(x, y));
                row.Append(tile == null ? ' ' : Array.IndexOf(tiles.materialTilesArray, tile) >= 0 ? '#'
                    : Array.IndexOf(tiles.blocksTilesArray, tile) >= 0 ? 'B' : Array.IndexOf(tiles.grassTile, tile) >= 0 ? ',' : 'T');
            }
            Console.WriteLine(row);
        }
    }

    static void Main()
    {
        ProceduralTiles tiles = CreateScene();
        GameObject player = Player(tiles);
        tiles.CreateTilemap();
        Print(tiles, "CreateTilemap, seed " + tiles.seed + " (# material, B block, , grass, T tree):");

        int y = tiles.height - 1;
        while (tiles.TileMapArray[50, y] == 0)
            y--;
        tiles.DeleteTile(CellPosition(50, y));
        tiles.SetTile(tiles.materialTilesArray.Length, CellPosition(30, tiles.height - 3));
        Print(tiles, "DeleteTile at (50, " + y + ") and SetTile of a block at (30, " + (tiles.height - 3) + "):");

        player.transform.position = new Vector3(3, 9);
        tiles.SaveMap();
        player.transform.position = new Vector3(0, 0);
        tiles.DeleteTilemap();
        tiles.LoadChunk(new Vector2Int(2, 1));
        Print(tiles, "SaveMap, DeleteTilemap, then LoadChunk (2, 1):");

        tiles.LoadTilemap();
        Print(tiles, "LoadTilemap, player back at " + player.transform.position + ":");
    }
}
