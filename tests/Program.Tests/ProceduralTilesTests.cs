/*
 * xUnit tests that build a ProceduralTiles with Example.CreateScene, run one public action
 * (CreateTilemap, DeleteTile, SetTile, SaveMap with LoadTilemap, LoadChunk, DeleteTilemap), then
 * check the id arrays, the light values, the light texture and both tilemaps against rules worked
 * out again here. Tile ids map to families by ranges: material ids first, then blocks, grass and
 * trees, each range starting where the previous array ends. Each test builds its own scene, so
 * tests share no state.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

public class ProceduralTilesTests
{
    /// <summary>
    /// La tuile que les plages d'id de LoadTilemap donnent : materiau, bloc, herbe ou arbre
    /// </summary>
    static TileBase TileOf(ProceduralTiles t, int id)
    {
        // With the scene from CreateScene (8 materials, 2 blocks, 2 grass, 2 trees), blocks start
        // at 8, grass at 10 and trees at 12, so id 11 gives grassTile[1]. Id 0 gives
        // materialTilesArray[0], which that scene leaves null, so an empty cell expects no tile.
        int blocks = t.materialTilesArray.Length, grass = blocks + t.blocksTilesArray.Length, trees = grass + t.grassTile.Length;
        return id >= trees ? t.treeTile[id - trees] : id >= grass ? t.grassTile[id - grass] : id >= blocks ? t.blocksTilesArray[id - blocks] : t.materialTilesArray[id];
    }

    /// <summary>
    /// Les deux tuilemaps montrent les arrays la ou shown est vrai, et rien ailleurs
    /// </summary>
    static void AssertShown(ProceduralTiles t, Func<int, int, bool> shown)
    {
        for (int x = 0; x < t.width; x++)
            for (int y = 0; y < t.height; y++)
            {
                // Assert.Same compares references, so each shown cell must hold the very tile
                // object from the arrays and each hidden cell must be empty.
                Assert.Same(shown(x, y) ? TileOf(t, t.TileMapArray[x, y]) : null, t.mainTileMap.GetTile(new Vector3Int(x, y)));
                Assert.Same(shown(x, y) ? TileOf(t, t.BackgroundTileMapArray[x, y]) : null, t.backTileMap.GetTile(new Vector3Int(x, y)));
            }
    }

    /// <summary>
    /// The texture is read back from the first material under the property name "_LightTexture".
    /// </summary>
    static Texture2D LightTexture(ProceduralTiles t) => (Texture2D)t.lightShaderMaterials[0].GetTexture("_LightTexture");

    /// <summary>
    /// La texture de lumiere donnee au materiau a la couleur de chaque valeur de lumiere
    /// </summary>
    static void AssertLightTexture(ProceduralTiles t)
    {
        // Light values index DegradeeColors directly, so with this scene's six colors any value
        // outside 0..5 throws.
        for (int x = 0; x < t.width; x++)
            for (int y = 0; y < t.height; y++)
                Assert.Equal(t.DegradeeColors[t.LightValues[x, y]], LightTexture(t).GetPixel(x, y));
    }

    [Fact]
    public void CreateTilemap_lays_dirt_over_stone_cuts_caves_in_the_main_layer_and_grows_on_ground()
    {
        ProceduralTiles t = Example.CreateScene();
        t.CreateTilemap();
        int[,] main = t.TileMapArray, back = t.BackgroundTileMapArray;
        // Ids at or above firstGrass (10 here) are grass or trees; they are set above the ground
        // and count as air for light.
        int firstGrass = t.materialTilesArray.Length + t.blocksTilesArray.Length;
        bool caves = false;
        for (int x = 0; x < t.width; x++)
        {
            // The surface is the highest non-empty background cell of the column; the scan down
            // expects every column to have one.
            int surface = t.height - 1;
            while (back[x, surface] == 0)
                surface--;
            for (int y = 0; y < t.height; y++)
            {
                // Background is empty above the surface, id 1 for the three rows at and below it,
                // and id 7 under that; with surface 20, rows 18..20 are 1 and rows 0..17 are 7.
                Assert.Equal(y > surface ? 0 : y > surface - 3 ? 1 : 7, back[x, y]);
                // Grass and trees sit only one row above the surface with solid ground on both
                // sides; the reads at x - 1 and x + 1 also mean none may sit in the first or last
                // column.
                if (main[x, y] >= firstGrass)
                    Assert.True(y == surface + 1 && main[x - 1, surface] != 0 && main[x + 1, surface] != 0);
                else
                    Assert.True(main[x, y] == back[x, y] || main[x, y] == 0);
                // A cave cell is empty in the main layer but filled in the background; at least
                // one must appear.
                caves |= main[x, y] != back[x, y] && main[x, y] == 0;
            }
        }
        Assert.True(caves);
    }

    [Fact]
    public void CreateTilemap_lights_the_air_falling_off_within_the_edges_and_paints_both_tilemaps()
    {
        ProceduralTiles t = Example.CreateScene();
        t.CreateTilemap();
        int firstGrass = t.materialTilesArray.Length + t.blocksTilesArray.Length;
        Func<int, int, bool> air = (x, y) => t.TileMapArray[x, y] == 0 || t.TileMapArray[x, y] >= firstGrass;
        for (int x = 0; x < t.width; x++)
            for (int y = 0; y < t.height; y++)
            {
                // Start at 5 in air and 0 in solid, then raise by each air cell within distance 4
                // to 5 minus the distance, but only if that distance is below the source's
                // distance to the nearest edge; an air source at sx = 2 lights distances 0 and 1
                // only.
                int expected = air(x, y) ? 5 : 0;
                for (int sx = Math.Max(0, x - 4); sx <= Math.Min(t.width - 1, x + 4); sx++)
                    for (int sy = Math.Max(0, y - 4); sy <= Math.Min(t.height - 1, y + 4); sy++)
                    {
                        int d = Math.Abs(sx - x) + Math.Abs(sy - y);
                        if (d <= 4 && air(sx, sy) && d < Math.Min(Math.Min(sx, sy), Math.Min(t.width - sx, t.height - sy)))
                            expected = Math.Max(expected, 5 - d);
                    }
                Assert.Equal(expected, t.LightValues[x, y]);
            }
        AssertLightTexture(t);
        AssertShown(t, (x, y) => true);
    }

    [Fact]
    public void DeleteTile_empties_the_cell_and_raises_the_light_which_stops_at_the_edge()
    {
        ProceduralTiles t = Example.CreateScene();
        t.CreateTilemap();
        // Scan up column 50 from row 5 to its first solid cell.
        int y = 5;
        while (t.TileMapArray[50, y] == 0)
            y++;
        t.DeleteTile(Example.CellPosition(50, y));
        Assert.Equal(0, t.TileMapArray[50, y]);
        Assert.Null(t.mainTileMap.GetTile(new Vector3Int(50, y)));
        // Cells up to 4 columns away on that row must reach at least 5 minus their distance, and
        // the texture's red channel must follow.
        for (int n = 0; n < 5; n++)
        {
            Assert.True(t.LightValues[50 - n, y] >= 5 - n && t.LightValues[50 + n, y] >= 5 - n);
            Assert.True(LightTexture(t).GetPixel(50 + n, y).r >= t.DegradeeColors[5 - n].r);
        }

        // Cell (1, 5) is one step from the left edge, so its light spreads nowhere and only its
        // own value becomes 5.
        int[,] light = (int[,])t.LightValues.Clone();
        t.DeleteTile(Example.CellPosition(1, 5));
        light[1, 5] = 5;
        Assert.Equal(light, t.LightValues);
        Assert.Equal(0, t.TileMapArray[1, 5]);
    }

    [Fact]
    public void SetTile_darkens_the_light_around_a_block_in_open_air_and_picks_the_family_by_id()
    {
        ProceduralTiles t = Example.CreateScene();
        int x = 0, y = 0;
        // CreateTilemap is rerun until some row has nine empty cells in a line at least 5 cells
        // from every edge, so the block gets open air on both sides.
        while (x == 0)
        {
            t.CreateTilemap();
            for (int cy = 5; cy < t.height - 5 && x == 0; cy++)
                for (int cx = 5; cx < t.width - 5 && x == 0; cx++)
                    if (Enumerable.Range(cx - 4, 9).All(i => t.TileMapArray[i, cy] == 0))
                        (x, y) = (cx, cy);
        }
        int block = t.materialTilesArray.Length, grass = block + t.blocksTilesArray.Length, tree = grass + t.grassTile.Length;
        t.SetTile(block, Example.CellPosition(x, y));
        for (int n = 1; n < 5; n++)
        {
            // Neighbors n steps from the new block on its row fall to 5 minus n.
            Assert.Equal((5 - n, 5 - n), (t.LightValues[x - n, y], t.LightValues[x + n, y]));
            Assert.Equal(t.DegradeeColors[5 - n], LightTexture(t).GetPixel(x + n, y));
        }

        int top = t.height - 1;
        while (t.TileMapArray[50, top] == 0)
            top--;
        int[,] light = (int[,])t.LightValues.Clone();
        // One id from each of the four ranges replaces the top solid cell of column 50; the light
        // array must stay unchanged.
        foreach (int id in new[] { 1, block + 1, grass, tree })
        {
            t.SetTile(id, Example.CellPosition(50, top));
            Assert.Equal(id, t.TileMapArray[50, top]);
            Assert.Same(TileOf(t, id), t.mainTileMap.GetTile(new Vector3Int(50, top)));
        }
        Assert.Same(t.blocksTilesArray[1], TileOf(t, block + 1));
        Assert.Equal(light, t.LightValues);
    }

    [Fact]
    public void LoadTilemap_brings_back_the_saved_world_and_player()
    {
        ProceduralTiles t = Example.CreateScene();
        t.CreateTilemap();
        Example.Player(t).transform.position = new Vector3(3, 9);
        t.SaveMap();
        Example.Player(t).transform.position = new Vector3(0, 0);
        int[,] main = t.TileMapArray, back = t.BackgroundTileMapArray, light = t.LightValues;
        t.CreateTilemap();
        // Shrinking the size checks that LoadTilemap restores 100 by 40 from the save.
        t.width = t.height = 1;
        t.LoadTilemap();
        Assert.Equal((100, 40), (t.width, t.height));
        Assert.Equal(new Vector3(3, 9), Example.Player(t).transform.position);
        Assert.Equal(main, t.TileMapArray);
        Assert.Equal(back, t.BackgroundTileMapArray);
        Assert.Equal(light, t.LightValues);
        AssertLightTexture(t);
        AssertShown(t, (x, y) => true);
    }

    [Fact]
    public void LoadChunk_paints_its_cells_only_and_stops_at_the_world_edge()
    {
        ProceduralTiles t = Example.CreateScene();
        t.CreateTilemap();
        t.DeleteTilemap();
        t.LoadChunk(new Vector2Int(1, 1));
        // With 16 by 16 chunks, chunk (1, 1) covers x and y 16..31.
        AssertShown(t, (x, y) => x >= 16 && x < 32 && y >= 16 && y < 32);

        t.DeleteTilemap();
        t.LoadChunk(new Vector2Int(6, 2));
        // Chunk (6, 2) would span x 96..111 and y 32..47, but the world is 100 by 40, so only x
        // 96..99 and y 32..39 get painted.
        AssertShown(t, (x, y) => x >= 96 && y >= 32);
    }

    [Fact]
    public void DeleteTilemap_empties_both_tilemaps()
    {
        ProceduralTiles t = Example.CreateScene();
        t.CreateTilemap();
        t.DeleteTilemap();
        AssertShown(t, (x, y) => false);
    }
}
