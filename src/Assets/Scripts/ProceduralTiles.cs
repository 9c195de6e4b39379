/*
 * Builds a two-dimensional tile world from Perlin noise, keeps a per-cell light level that is
 * rendered into a texture, and lets callers edit, save, load and redraw the world in chunks.
 * CreateTilemap runs the whole pipeline in this order: column heights from octave noise, solid or
 * empty grids for the main and background layers, stone layering, caves carved only into the main
 * grid, then light levels, the light texture and surface decorations. The grids tileMapArray,
 * backgroundTileMapArray and lightValues, along with lightMapTexture, are shared state, so
 * CreateTilemap or LoadTilemap must run before DeleteTile, SetTile or LoadChunk. Tile ids are
 * decoded by range: materials first, then blocks, grass and trees.
 */
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Tilemaps;
using Random = UnityEngine.Random;

public class ProceduralTiles : MonoBehaviour
{
    public static int playerPosition = 50;
    /// <summary>
    /// Main layer; the ids in tileMapArray are drawn here, and UpdateLightMapToSet reads it to see
    /// whether a cell is already occupied.
    /// </summary>
    public Tilemap mainTileMap;
    /// <summary>
    /// Background layer, drawn from backgroundTileMapArray.
    /// </summary>
    public Tilemap backTileMap;
    /// <summary>
    /// Tile ids index these two arrays in order. Ids below materialTilesArray.Length pick a
    /// material tile, and the next blocksTilesArray.Length ids pick a block tile. For example, with
    /// 5 materials and 3 blocks, id 6 resolves to blocksTilesArray[1]. Grass and tree ids come
    /// after both ranges.
    /// </summary>
    public RuleTile[] materialTilesArray,blocksTilesArray;    
    /// <summary>
    /// Tree ids start at the sum of the material, block and grass array lengths; CreateTilemap
    /// places trees one cell above the surface.
    /// </summary>
    public Tile[] treeTile;
    /// <summary>
    /// Grass ids run from the sum of the material and block lengths up to the first tree id.
    /// </summary>
    public Tile[] grassTile;
    public Vector2Int offset;
    /// <summary>
    /// Size of every grid and of the light texture. LoadTilemap overwrites both with the saved
    /// values, and the loops here read these fields rather than the arrays' own lengths.
    /// </summary>
    public int height, width;
    /// <summary>
    /// Subtracted after height is added, which shifts the whole surface. With height 100 and
    /// TerrainHeight 40, a noise value of 12 puts the surface at row 72.
    /// </summary>
    public int TerrainHeight;

    [Header("Variables De Generacion de terreno : ")]
    public float maxHeight;
    public float minHeight;
    /// <summary>
    /// Starting sample spacing along x for the first octave; each octave multiplies a local copy of
    /// it by lacunarity.
    /// </summary>
    public float frequency;
    /// <summary>
    /// Amplitude is minAmplitude plus continentalness noise times maxAmplitude, so it ranges
    /// roughly from minAmplitude to minAmplitude + maxAmplitude. MakeCavesOnArray also divides by
    /// maxAmplitude.
    /// </summary>
    public float maxAmplitude;
    public float minAmplitude;
    /// <summary>
    /// Divides the cell index before continentalness is sampled. With a value of 100, a hundred
    /// columns span one unit of noise, so amplitude changes slowly across the world.
    /// </summary>
    public float divisionForContinentalness;
    /// <summary>
    /// Compared as j &lt; octaves, so a fractional count rounds up: 3.5 runs four octaves.
    /// </summary>
    public float octaves;
    public float lacunarity;
    /// <summary>
    /// Multiplies the amplitude after each octave; below 1, each later octave contributes less than
    /// the one before.
    /// </summary>
    public float persistence;
    [Header("Generacion de cuevas :")]
    public float caveFrequency;
    /// <summary>
    /// Base cave threshold. A solid cell becomes empty when its cave noise exceeds caveAmplitude
    /// times (1 + continentalness / maxAmplitude).
    /// </summary>
    public float caveAmplitude;
    /// <summary>
    /// Offsets every Perlin sample; CreateTilemap replaces it with a new random value on each call.
    /// </summary>
    public float seed;
    public bool debug;
    /// <summary>
    /// After generation, after loading and after every edit, each material here receives the
    /// current light texture under the _LightTexture property.
    /// </summary>
    public List<Material> lightShaderMaterials ;
    /// <summary>
    /// Ordered light levels. A cell's light value indexes this list for its pixel color, and the
    /// list size limits how many rings a light spreads (never more than four). Brightness
    /// comparisons on the texture use only each color's red channel.
    /// </summary>
    public List<Color> DegradeeColors ; 
    /// <summary>
    /// Per-cell tile ids for the main layer, indexed [x, y], with empty cells above the surface, so
    /// y rises upward; 0 marks an empty cell.
    /// </summary>
    private int[,] tileMapArray = null;
    /// <summary>
    /// Same ids for the background layer. It is built from the same heights but never carved, so it
    /// stays solid where the main layer has caves.
    /// </summary>
    private int[,] backgroundTileMapArray = null;
    /// <summary>
    /// Per-cell light level, used as an index into DegradeeColors; cells no light reached stay at
    /// 0.
    /// </summary>
    private int[,] lightValues= null;
    /// <summary>
    /// Accessors over the three grids. CreateTilemap and LoadTilemap assign LightValues through its
    /// property, which stores into the same field the update methods edit.
    /// </summary>
    public int[,] TileMapArray { get => tileMapArray; set => tileMapArray = value; }
    public int[,] BackgroundTileMapArray { get => backgroundTileMapArray; set => backgroundTileMapArray = value; }
    public int[,] LightValues { get => lightValues; set => lightValues = value; }

    public static float heightSpawn;
    /// <summary>
    /// A single texture created by LoadATexture2DWith and then edited in place by the update
    /// methods, so it must exist before any tile edit.
    /// </summary>
    private Texture2D lightMapTexture;
    private Vector2 playerPos;
    [SerializeField]
    private GameObject player;
    public Vector2Int chunkPos;
    /// <summary>
    /// Chunk size in cells, which LoadChunk uses to turn a chunk coordinate into a cell range.
    /// </summary>
    public int chunkWidth;
    public int chunkHeight;
    /// <summary>
    /// SaveMap fills this from the player's transform just before saving.
    /// </summary>
    public Vector2 PlayerPos { get => playerPos; set => playerPos = value; }

    /// <summary>
    /// genere le noise fractal en hauteur
    /// </summary>
    /// <param name="width"> largeur a generer en larger d'array </param>
    /// <param name="seed"> seed du jeu </param>
    /// <returns></returns>
    int[] FractalNoise(int width, float seed)
    {
        // Per-column starting amplitude, so columns with higher continentalness get taller
        // variation from every octave.
        float[] continentalness = continentalness1D(width, seed);
        int[] fractalNoiseHeight = new int[width];
        // Produces one surface row index per column.
        for (int i = 0; i < width; i++)
        {
            float noise = 0;
            // A local copy, so each column restarts at the base frequency while the field stays
            // unchanged.
            float frequency = this.frequency;
            float amplitude = continentalness[i];

            // Each octave samples the same noise row (y = seed) at a finer x spacing and with a
            // smaller weight. For example, at column 4 with frequency 0.05, lacunarity 2,
            // persistence 0.5 and amplitude 10, three octaves sample x at 0.2, 0.4 and 0.8 with
            // weights 10, 5 and 2.5.
            for (int j = 0; j < octaves; j++)
            {
                float perlinValue = i * frequency;
                // Mathf.PerlinNoise returns roughly 0 to 1, so each octave adds at most about its
                // current amplitude.
                noise += (Mathf.PerlinNoise(perlinValue, seed)) * amplitude;
                frequency *= lacunarity;
                amplitude *= persistence;
            }
            // Rounded first, then clamped. A sum of 12.4 becomes 12, and a sum of 30 with
            // maxHeight 20 becomes 20.
            noise = math.clamp(math.round(noise), minHeight, maxHeight);
            // Turns the clamped noise into a row index by adding height - TerrainHeight; the
            // result is the highest solid row of the column.
            fractalNoiseHeight[i] = System.Convert.ToInt32(noise) + height- TerrainHeight;
        }
        return fractalNoiseHeight;
    }

    /// <summary>
    /// Calcul et renvoie un array des valeurs d'amplitude pour le fractalnoise a une dimension
    /// </summary>
    /// <param name="width"> largeur dont on a besoin en larger du noise a generer </param>
    /// <param name="seed"> Variable passé pour le PerlinNoise a evaluer </param>
    /// <returns> Une array float a hauteur donné </returns>
    float[] continentalness1D(int width, float seed)
    {
        // The raw noise is kept only long enough to compute the amplitude; the method returns the
        // amplitude array, not this one.
        float[] continentalness = new float[width];
        float[] amplitude = new float[width];
        for (int i = 0; i < width; i++)
        {
            // Samples a row offset by 1000 from the row FractalNoise uses, so the amplitude
            // pattern differs from the height noise itself.
            continentalness[i] = Mathf.PerlinNoise(i / divisionForContinentalness, seed + 1000);
            // With minAmplitude 2, maxAmplitude 10 and noise 0.5, the amplitude is 7.
            amplitude[i] = minAmplitude + continentalness[i] * maxAmplitude;
        }
        return amplitude;
    }

    /// <summary>
    /// Calcul et renvoie un array des valeurs d'amplitude pour le fractalnoise a deux dimensions
    /// </summary>
    /// <param name="width"> largeur dont on a besoin en x du noise a generer </param>
    /// <param name="height"> hauteur dont on a besoin en y du noise a generer </param>
    /// <param name="seed"> Variable passé pour le PerlinNoise a evaluer </param>
    /// <returns> Une array float a hauteur donné </returns>
    float[,] continentalness2D(int width,int height, float seed)
    {
        // Same mapping as continentalness1D but over every cell; MakeCavesOnArray uses it to vary
        // the cave threshold by position.
        float[,] continentalness = new float[width,height];
        float[,] amplitude = new float[width,height];
        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                // Unlike the 1D version, the seed is added after dividing, so both axes are
                // shifted by the full seed value.
                continentalness[i,j] = Mathf.PerlinNoise(i/ divisionForContinentalness + seed, j / divisionForContinentalness + seed);
                amplitude[i,j] = minAmplitude + continentalness[i,j] * maxAmplitude;
            }
        }
        return amplitude;
    }

    /// <summary>
    /// Prend l'array des donnés pour le noisefractal et les transforme en donnés sur la tuilemap
    /// </summary>
    /// <param name="fractalNoiseHeight"></param>
    /// <returns></returns>
    int[,] SetTileMapOnArray(int[] fractalNoiseHeight)
    {
        // Allocates a fresh grid from the width and height fields; fractalNoiseHeight needs at
        // least width entries.
        int[,] heightArray = new int[width, height];
        for (int x = 0; x < width; x++)
            for (int y = 0; y < height; y++)
            {
                // The surface row itself is solid. A column with height 72 gets 1 from row 0
                // through 72 and 0 from row 73 upward. A negative height leaves the column empty,
                // and one at or above height - 1 fills it entirely.
                if (y > fractalNoiseHeight[x])
                    heightArray[x, y] = 0;
                else
                    heightArray[x, y] = 1;
            }
        return heightArray;
    }

    /// <summary>
    /// Fait des trous dans le terrain pour inserer des caves par la suite
    /// </summary>
    /// <param name="tileMapArray"> Array des donnés du terrain </param>
    /// <returns></returns>
    int[,] MakeCavesOnArray(int[,] tileMapArray)
    {
        // Sampled with the same seed, so the cave threshold of a cell is repeatable for a given
        // seed.
        float[,] continentalness = continentalness2D(width, height, seed);
        for (int x = 0; x < width; x++)
            for (int y = 0; y < height; y++)
            {
                // Empty cells are skipped, so caves only remove tiles and never add them.
                if (tileMapArray[x, y] != 0)
                {
                    // A cell is emptied when its cave noise exceeds caveAmplitude * (1 + amplitude
                    // / maxAmplitude). For example, with caveAmplitude 0.3 and an amplitude half
                    // of maxAmplitude, the threshold is 0.45: noise 0.5 carves the cell and noise
                    // 0.4 keeps its id. Higher continentalness raises the threshold, so less is
                    // carved.
                    tileMapArray[x, y] = Mathf.PerlinNoise((x + seed) * caveFrequency, (y + seed) * caveFrequency) > (caveAmplitude + ((continentalness[x,y]/maxAmplitude) * caveAmplitude)) ? 0 : tileMapArray[x, y];
                }
            }
        // The input grid is modified in place and the same reference is returned.
        return tileMapArray;
    }
    /// <summary>
    /// Calcul les emplacements des sources de lumieres
    /// </summary>
    /// <param name="tileMapArray"> Array des donnés du terrain </param>
    /// <returns></returns>
    private bool[,] SetLightMapOnArray(int[,] tileMapArray)
    {
        // Marks every empty cell as a light source, including cave holes, and every solid cell as
        // not one.
        bool[,] lightMapArray = new bool[width, height];
        for (int x = 0; x < width; x++)
            for (int y = 0; y < height; y++)
            {
                if (tileMapArray[x, y] == 0)
                {
                    lightMapArray[x, y] = true;
                }
                else
                {
                    lightMapArray[x, y] = false;
                }
            }
        return lightMapArray;
    }

    /// <summary>
    /// Transforme l'array de données en valeurs d'intensitémax et dediscernement
    /// </summary>
    /// <param name="tileMapLightsArray"></param>
    /// <returns></returns>
    private int[,] GetLightValuesFrom(bool[,] tileMapLightsArray)
    {
        // This local grid hides the LightValues property; the caller assigns the result to it.
        // Solid cells that no ring reaches keep 0.
        int[,] LightValues = new int[width, height];
        // The loop below runs n from 0 to count - 2, but only n from 0 to 4 has writing cases, so
        // at most four rings spread around each source.
        int degradeeDivisions = DegradeeColors.Count;
        for (int x = 0; x < width; x++)
            for (int y = 0; y < height; y++)
            {
                // Each light source stamps a diamond of decreasing values around itself. Ring
                // stamps only raise values, so where sources overlap a cell keeps the highest
                // level it was given.
                if (tileMapLightsArray[x, y])
                {
                    // The first assignment is replaced at once: a source cell is set to 5 whatever
                    // the color count, so LoadATexture2DWith needs at least six colors to index
                    // it.
                    LightValues[x, y] = degradeeDivisions;
                    LightValues[x, y] = 5;

                    // The ring index n is also the Manhattan distance from the source.
                    for (int n = 0; n < degradeeDivisions - 1; n++)
                    {
                        // Stops spreading once ring n would reach or pass a grid edge. For x = 2,
                        // rings 0 and 1 run and ring 2 ends the loop; a source in column or row 0
                        // gets no rings and keeps only its 5.
                        if (n >= x || n >= y || n >= width - x || n >= height - y)
                            break;
                        // Case n writes the diamond ring at Manhattan distance n: 4 cells for ring
                        // 1, 8 for ring 2, 12 for ring 3 and 16 for ring 4. Each cell is raised to
                        // count - 1 - n if lower; with 6 colors, rings 1 to 4 give 4, 3, 2 and 1.
                        switch (n)
                        {
                            case 0:
                                // Same value that was already set before the loop.
                                LightValues[x, y] = 5;
                                continue;
                            case 1:
                                // Raise-only write: the cell ends at the larger of its current
                                // value and count - 1 - n.
                                LightValues[x + n, y] = LightValues[x + n, y] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x + n, y];
                                LightValues[x - n, y] = LightValues[x - n, y] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x - n, y];
                                LightValues[x, y + n] = LightValues[x, y + n] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x, y + n];
                                LightValues[x, y - n] = LightValues[x, y - n] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x, y - n];
                                continue;
                            case 2:
                                // The four cells straight out at distance 2 come first.
                                LightValues[x + n, y] = LightValues[x + n, y] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x + n, y];
                                LightValues[x - n, y] = LightValues[x - n, y] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x - n, y];
                                LightValues[x, y + n] = LightValues[x, y + n] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x, y + n];
                                LightValues[x, y - n] = LightValues[x, y - n] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x, y - n];
                                // The four diagonal neighbours (±1, ±1) complete the distance-2
                                // ring.
                                LightValues[x + n - 1, y + n - 1] = LightValues[x + n-1, y + n - 1] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x + n - 1, y + n - 1];
                                LightValues[x - n + 1, y - n + 1] = LightValues[x - n + 1, y - n + 1] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x - n + 1, y - n + 1];
                                LightValues[x - n + 1, y + n - 1] = LightValues[x - n + 1, y + n - 1] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x - n + 1, y + n - 1];
                                LightValues[x + n - 1, y - n + 1] = LightValues[x + n - 1, y - n + 1] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x + n - 1, y - n + 1];
                                continue;
                            case 3:
                                // Straight-out cells at distance 3.
                                LightValues[x + n, y] = LightValues[x + n, y] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x + n, y];
                                LightValues[x - n, y] = LightValues[x - n, y] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x - n, y];
                                LightValues[x, y + n] = LightValues[x, y + n] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x, y + n];
                                LightValues[x, y - n] = LightValues[x, y - n] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x, y - n];
                                // Offsets (±2, ±1) and (±1, ±2) complete the distance-3 ring.
                                LightValues[x + n - 1, y + n - 2] = LightValues[x + n- 1, y + n - 2] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x + n - 1, y + n - 2];
                                LightValues[x + n - 2, y + n - 1] = LightValues[x + n -2, y + n - 1] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x + n - 2, y + n - 1];
                                LightValues[x - n +1, y - n + 2] = LightValues[x-n +1, y - n + 2] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x - n +1, y - n + 2];
                                LightValues[x - n +2, y - n + 1] = LightValues[x -n +2 , y - n + 1] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x - n +2 , y - n+ 1];
                                LightValues[x + n - 1, y - n + 2] = LightValues[x + n -1, y - n +  2] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x + n - 1, y - n + 2];
                                LightValues[x + n - 2, y - n +1] = LightValues[x + n - 2, y - n +1] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x + n - 2 , y - n +1];
                                LightValues[x -n + 1, y + n - 2] = LightValues[x -n + 1, y +n - 2] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x - n + 1 , y + n - 2];
                                LightValues[x - n + 2, y + n - 1] = LightValues[x - n + 2, y + n - 1] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x - n+ 2, y + n - 1];
                                continue;
                            case 4:
                                // Straight-out cells at distance 4.
                                LightValues[x + n, y] = LightValues[x + n, y] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x + n, y];
                                LightValues[x - n, y] = LightValues[x - n, y] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x - n, y];
                                LightValues[x, y + n] = LightValues[x, y + n] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x, y + n];
                                LightValues[x, y - n] = LightValues[x, y - n] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x, y - n];
                                // Offsets (±1, ±3), (±2, ±2) and (±3, ±1) complete the distance-4
                                // ring.
                                LightValues[x + n - 3, y + n - 1] = LightValues[x + n - 3, y + n - 1] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x + n - 3, y + n - 1];
                                LightValues[x + n - 2, y + n - 2] = LightValues[x + n - 2, y + n - 2] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x + n - 2, y + n - 2];
                                LightValues[x + n - 1, y + n - 3] = LightValues[x + n - 1, y + n - 3] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x + n - 1, y + n - 3];
                                LightValues[x - n + 3, y - n + 1] = LightValues[x - n + 3, y - n + 1] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x - n + 3, y - n + 1];
                                LightValues[x - n + 2, y - n + 2] = LightValues[x - n + 2, y - n + 2] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x - n + 2, y - n + 2];
                                LightValues[x - n + 1, y - n + 3] = LightValues[x - n + 1, y - n + 3] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x - n + 1, y - n + 3];
                                LightValues[x + n - 3, y - n + 1] = LightValues[x + n - 3, y - n + 1] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x + n - 3, y - n + 1];
                                LightValues[x + n - 2, y - n + 2] = LightValues[x + n - 2 , y - n + 2] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x + n - 2, y - n + 2];
                                LightValues[x + n - 1, y - n + 3] = LightValues[x + n - 1 , y - n + 3] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x + n - 1, y - n + 3];
                                LightValues[x - n + 3, y + n - 1] = LightValues[x - n + 3 , y + n - 1] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x - n + 3, y + n - 1];
                                LightValues[x - n + 2, y + n - 2] = LightValues[x - n + 2 , y + n - 2] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x - n + 2, y + n - 2];
                                LightValues[x - n + 1, y + n - 3] = LightValues[x - n + 1, y + n - 3] < degradeeDivisions - 1 - n ? degradeeDivisions - 1 - n : LightValues[x - n + 1, y + n - 3];
                                // This break leaves only the switch; the for loop still advances,
                                // and any n of 5 or more reaches the default case.
                                break;
                            // Rings beyond distance 4 are never drawn, however many colors there
                            // are.
                            default:
                                continue;
                        }
                    }
                }
            }
            return LightValues;
    }

    /// <summary>
    /// Cree une texture2d a partir de l'array de donnés
    /// </summary>
    /// <param name="LightValues"></param>
    /// <returns></returns>
    Texture2D LoadATexture2DWith(int[,] LightValues)
    {
        // Creates a new texture with one pixel per cell and stores it in the shared field; the
        // update methods later edit this same object.
        lightMapTexture = new Texture2D(width, height);
        // Point filtering keeps each cell as a hard-edged block of color instead of blending it
        // with its neighbours.
        lightMapTexture.filterMode = FilterMode.Point;
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                // A light value outside 0 to DegradeeColors.Count - 1 makes the list indexer
                // throw.
                lightMapTexture.SetPixel(x, y, DegradeeColors[LightValues[x, y]]);
            }

        }
        // SetPixel only changes the CPU copy; Apply uploads the pixels so the shaders see them.
        lightMapTexture.Apply();
        return lightMapTexture;
    }

    /// <summary>
    /// Mets a jour les valeurs de l'array pour le retirage de filtre lumiere, par exemple en cas d'explosion de bloc source de lumiere
    /// </summary>
    /// <param name="position"> la position de la source a supprimer</param>
    /// <returns></returns>
    Texture2D UpdateLightMapToDelete(Vector2Int position)
    {
        // Treats the removed cell as a new light source. It applies the same raise-only ring
        // stamps as GetLightValuesFrom to lightValues, then UpdateTexture2D repaints the same
        // rings on the texture. It needs lightValues and lightMapTexture from CreateTilemap or
        // LoadTilemap.
        int count = DegradeeColors.Count;
        for (int n = 0; n < count - 1; n++)
        {
            int x = position.x;
            int y = position.y;
            // Same edge rule as generation: a position within n cells of any border stops
            // spreading at ring n.
            if (n >= x || n >= y || n >= width - x || n >= height - y)
                break;
            switch (n)
            {
                case 0:
                    // Unlike generation, the centre is raised to count - 1 rather than set to 5;
                    // with 6 colors both give 5.
                    lightValues[x, y] = lightValues[x, y] < count - 1 - n ? count - 1 - n : lightValues[x, y];
                    continue;
                case 1:

                    // Ring 1 cells are raised to count - 2 if lower.
                    lightValues[x + n, y] = lightValues[x + n, y] < count - 1 - n ? count - 1 - n : lightValues[x + n, y];

                    lightValues[x - n, y] = lightValues[x - n, y] < count - 1 - n ? count - 1 - n : lightValues[x - n, y];

                    lightValues[x, y + n] = lightValues[x, y + n] < count - 1 - n ? count - 1 - n : lightValues[x, y + n];

                    lightValues[x, y - n] = lightValues[x, y - n] < count - 1 - n ? count - 1 - n : lightValues[x, y - n];


                    continue;
                case 2:

                    lightValues[x + n, y] = lightValues[x + n, y] < count - 1 - n ? count - 1 - n : lightValues[x + n, y];

                    lightValues[x - n, y] = lightValues[x - n, y] < count - 1 - n ? count - 1 - n : lightValues[x - n, y];

                    lightValues[x, y + n] = lightValues[x, y + n] < count - 1 - n ? count - 1 - n : lightValues[x, y + n];

                    lightValues[x, y - n] = lightValues[x, y - n] < count - 1 - n ? count - 1 - n : lightValues[x, y - n];

                    // Diagonal neighbours (±1, ±1) of the distance-2 ring.
                    lightValues[x + n - 1, y + n - 1] = lightValues[x + n - 1, y + n - 1] < count - 1 - n ? count - 1 - n : lightValues[x + n - 1, y + n - 1];

                    lightValues[x - n + 1, y - n + 1] = lightValues[x - n + 1, y - n + 1] < count - 1 - n ? count - 1 - n : lightValues[x - n + 1, y - n + 1];

                    lightValues[x - n + 1, y + n - 1] = lightValues[x - n + 1, y + n - 1] < count - 1 - n ? count - 1 - n : lightValues[x - n + 1, y + n - 1];

                    lightValues[x + n - 1, y - n + 1] = lightValues[x + n - 1, y - n + 1] < count - 1 - n ? count - 1 - n : lightValues[x + n - 1, y - n + 1];

                    continue;
                case 3:

                    lightValues[x + n, y] = lightValues[x + n, y] < count - 1 - n ? count - 1 - n : lightValues[x + n, y];
                    lightValues[x - n, y] = lightValues[x - n, y] < count - 1 - n ? count - 1 - n : lightValues[x - n, y];
                    lightValues[x, y + n] = lightValues[x, y + n] < count - 1 - n ? count - 1 - n : lightValues[x, y + n];
                    lightValues[x, y - n] = lightValues[x, y - n] < count - 1 - n ? count - 1 - n : lightValues[x, y - n];
                    // Offsets (±2, ±1) and (±1, ±2) of the distance-3 ring.
                    lightValues[x + n - 1, y + n - 2] = lightValues[x + n - 1, y + n - 2] < count - 1 - n ? count - 1 - n : lightValues[x + n - 1, y + n - 2];
                    lightValues[x + n - 2, y + n - 1] = lightValues[x + n - 2, y + n - 1] < count - 1 - n ? count - 1 - n : lightValues[x + n - 2, y + n - 1];
                    lightValues[x - n + 1, y - n + 2] = lightValues[x - n + 1, y - n + 2] < count - 1 - n ? count - 1 - n : lightValues[x - n + 1, y - n + 2];
                    lightValues[x - n + 2, y - n + 1] = lightValues[x - n + 2, y - n + 1] < count - 1 - n ? count - 1 - n : lightValues[x - n + 2, y - n + 1];
                    lightValues[x + n - 1, y - n + 2] = lightValues[x + n - 1, y - n + 2] < count - 1 - n ? count - 1 - n : lightValues[x + n - 1, y - n + 2];
                    lightValues[x + n - 2, y - n + 1] = lightValues[x + n - 2, y - n + 1] < count - 1 - n ? count - 1 - n : lightValues[x + n - 2, y - n + 1];
                    lightValues[x - n + 1, y + n - 2] = lightValues[x - n + 1, y + n - 2] < count - 1 - n ? count - 1 - n : lightValues[x - n + 1, y + n - 2];
                    lightValues[x - n + 2, y + n - 1] = lightValues[x - n + 2, y + n - 1] < count - 1 - n ? count - 1 - n : lightValues[x - n + 2, y + n - 1];

                    continue;
                case 4:

                    lightValues[x + n, y] = lightValues[x + n, y] < count - 1 - n ? count - 1 - n : lightValues[x + n, y];
                    lightValues[x - n, y] = lightValues[x - n, y] < count - 1 - n ? count - 1 - n : lightValues[x - n, y];
                    lightValues[x, y + n] = lightValues[x, y + n] < count - 1 - n ? count - 1 - n : lightValues[x, y + n];
                    lightValues[x, y - n] = lightValues[x, y - n] < count - 1 - n ? count - 1 - n : lightValues[x, y - n];
                    // Offsets (±1, ±3), (±2, ±2) and (±3, ±1) of the distance-4 ring.
                    lightValues[x + n - 3, y + n - 1] = lightValues[x + n - 3, y + n - 1] < count - 1 - n ? count - 1 - n : lightValues[x + n - 3, y + n - 1];
                    lightValues[x + n - 2, y + n - 2] = lightValues[x + n - 2, y + n - 2] < count - 1 - n ? count - 1 - n : lightValues[x + n - 2, y + n - 2];
                    lightValues[x + n - 1, y + n - 3] = lightValues[x + n - 1, y + n - 3] < count - 1 - n ? count - 1 - n : lightValues[x + n - 1, y + n - 3];
                    lightValues[x - n + 3, y - n + 1] = lightValues[x - n + 3, y - n + 1] < count - 1 - n ? count - 1 - n : lightValues[x - n + 3, y - n + 1];
                    lightValues[x - n + 2, y - n + 2] = lightValues[x - n + 2, y - n + 2] < count - 1 - n ? count - 1 - n : lightValues[x - n + 2, y - n + 2];
                    lightValues[x - n + 1, y - n + 3] = lightValues[x - n + 1, y - n + 3] < count - 1 - n ? count - 1 - n : lightValues[x - n + 1, y - n + 3];
                    lightValues[x + n - 3, y - n + 1] = lightValues[x + n - 3, y - n + 1] < count - 1 - n ? count - 1 - n : lightValues[x + n - 3, y - n + 1];
                    lightValues[x + n - 2, y - n + 2] = lightValues[x + n - 2, y - n + 2] < count - 1 - n ? count - 1 - n : lightValues[x + n - 2, y - n + 2];
                    lightValues[x + n - 1, y - n + 3] = lightValues[x + n- 1, y - n + 3] < count - 1 - n ? count - 1 - n : lightValues[x + n - 1, y - n + 3];
                    lightValues[x - n + 3, y + n - 1] = lightValues[x - n + 3, y + n - 1] < count - 1 - n ? count - 1 - n : lightValues[x - n + 3, y + n - 1];
                    lightValues[x - n + 2, y + n - 2] = lightValues[x - n + 2, y + n - 2] < count - 1 - n ? count - 1 - n : lightValues[x - n + 2, y + n - 2];
                    lightValues[x - n + 1, y + n - 3] = lightValues[x - n + 1, y + n - 3] < count - 1 - n ? count - 1 - n : lightValues[x - n + 1, y + n - 3];

                    // Leaves the switch only; an n of 5 or more falls to default.
                    break;
                default:
                    continue;
            }
        }
        // The texture is repainted by comparing pixel colors, not by reading lightValues, so the
        // grid and the texture are updated by two separate passes over the same rings.
        return UpdateTexture2D(position);
    }

    /// <summary>
    /// Mets a jour les valeurs de l'array pour l'ajout de filtre lumiere, par exemple en cas de pose de bloc
    /// </summary>
    /// <param name="position"> la position du bloc a poser</param>
    /// <returns></returns>
    Texture2D UpdateLightMapToSet(Vector2Int position)
    {
        // Darkens around a newly placed block. In each ring, lightValues are capped at count - 1 -
        // n, and pixels whose red exceeds that ring's color are replaced with it. The texture is
        // then applied once.
        int count = DegradeeColors.Count;
        // SetTile calls this before it places the tile on mainTileMap, so a non-null tile here
        // means the cell was already occupied, and the light is left as it is.
        if (mainTileMap.GetTile(new Vector3Int(position.x, position.y)) != null) {
            return lightMapTexture;
        }
        for (int n = 0; n < count - 1; n++)
        {
            int x = position.x;
            int y = position.y;
            if (n >= x || n >= y || n >= width - x || n >= height - y)
                break;
            switch (n)
            {
                case 0:
                    // The centre light value is set to 5 while its pixel is left unchanged.
                    lightValues[x, y] = 5;
                    continue;
                case 1:

                    // The cap uses >, where the other methods use <: values above count - 1 - n
                    // are lowered to it and lower values are kept. With 6 colors, a ring 1 cell at
                    // 5 drops to 4.
                    lightValues[x+n, y] = lightValues[x+n, y] > count - 1 - n? count - 1 -n : lightValues[x+n, y];
                    // The pixel is compared by its red channel only, in step with the cap on
                    // lightValues.
                    lightMapTexture.SetPixel(x + n, y, lightMapTexture.GetPixel(x + n, y).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x + n, y));

                    lightValues[x-n, y] = lightValues[x-n, y] > count - 1 - n? count - 1 -n : lightValues[x-n, y];
                    lightMapTexture.SetPixel(x - n, y, lightMapTexture.GetPixel(x - n, y).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x - n, y));

                    lightValues[x, y+n] = lightValues[x, y+n] > count - 1 - n? count - 1 -n : lightValues[x, y+n];
                    lightMapTexture.SetPixel(x, y + n, lightMapTexture.GetPixel(x, y + n).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x, y + n));

                    lightValues[x, y-n] = lightValues[x, y-n] > count - 1 - n? count - 1 -n : lightValues[x, y-n];
                    lightMapTexture.SetPixel(x, y - n, lightMapTexture.GetPixel(x, y - n).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x, y - n));


                    continue;
                case 2:

                    // Ring 2 cells are capped at count - 3, both in the grid and on the texture.
                    lightValues[x+n, y] = lightValues[x+n, y] > count - 1 - n? count - 1 -n : lightValues[x+n, y];
                    lightMapTexture.SetPixel(x + n, y, lightMapTexture.GetPixel(x + n, y).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x + n, y));

                    lightValues[x-n, y] = lightValues[x-n, y] > count - 1 - n? count - 1 -n : lightValues[x-n, y];
                    lightMapTexture.SetPixel(x - n, y, lightMapTexture.GetPixel(x - n, y).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x - n, y));

                    lightValues[x, y+n] = lightValues[x, y+n] > count - 1 - n? count - 1 -n : lightValues[x, y+n];
                    lightMapTexture.SetPixel(x, y + n, lightMapTexture.GetPixel(x, y + n).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x, y + n));

                    lightValues[x, y-n] = lightValues[x, y-n] > count - 1 - n? count - 1 -n : lightValues[x, y-n];
                    lightMapTexture.SetPixel(x, y - n, lightMapTexture.GetPixel(x, y - n).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x, y - n));

                    // Diagonal cells (±1, ±1) complete the capped distance-2 ring.
                    lightValues[x+n-1, y+n-1] = lightValues[x+n-1, y+n-1] > count - 1 - n? count - 1 -n : lightValues[x+n-1, y+n-1];
                    lightMapTexture.SetPixel(x + n - 1, y + n - 1, lightMapTexture.GetPixel(x + n - 1, y + n - 1).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x + n - 1, y + n - 1));

                    lightValues[x-n+1, y-n+1] = lightValues[x-n+1, y-n+1] > count - 1 - n? count - 1 -n : lightValues[x-n+1, y-n+1];
                    lightMapTexture.SetPixel(x - n + 1, y - n + 1, lightMapTexture.GetPixel(x - n + 1, y - n + 1).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x - n + 1, y - n + 1));

                    lightValues[x-n+1, y+n-1] = lightValues[x-n+1, y+n-1] > count - 1 - n? count - 1 -n : lightValues[x-n+1, y+n-1];
                    lightMapTexture.SetPixel(x - n + 1, y + n - 1, lightMapTexture.GetPixel(x - n + 1, y + n - 1).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x - n + 1, y + n - 1));

                    lightValues[x+n-1, y-n+1] = lightValues[x+n-1, y-n+1] > count - 1 - n? count - 1 -n : lightValues[x+n-1, y-n+1];
                    lightMapTexture.SetPixel(x + n - 1, y - n + 1, lightMapTexture.GetPixel(x + n - 1, y - n + 1).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x + n - 1, y - n + 1));

                    continue;
                case 3:

                    // Ring 3 cells straight out are capped at count - 4.
                    lightValues[x+n, y] = lightValues[x+n, y] > count - 1 - n? count - 1 -n : lightValues[x+n, y];
                    lightMapTexture.SetPixel(x + n, y,  lightMapTexture.GetPixel(x + n, y).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x + n, y));
                    lightValues[x-n, y] = lightValues[x-n, y] > count - 1 - n? count - 1 -n : lightValues[x-n, y];
                    lightMapTexture.SetPixel(x - n, y,  lightMapTexture.GetPixel(x - n, y).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x - n, y));
                    lightValues[x, y+n] = lightValues[x, y+n] > count - 1 - n? count - 1 -n : lightValues[x, y+n];
                    lightMapTexture.SetPixel(x, y + n,  lightMapTexture.GetPixel(x, y + n).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x, y + n));
                    lightValues[x, y-n] = lightValues[x, y-n] > count - 1 - n? count - 1 -n : lightValues[x, y-n];
                    lightMapTexture.SetPixel(x, y - n,  lightMapTexture.GetPixel(x, y - n).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x, y - n));
                    // Offsets (±1, ±2) and (±2, ±1) complete the capped distance-3 ring.
                    lightValues[x+n-1, y+n-2] = lightValues[x+n-1, y+n-2] > count - 1 - n? count - 1 -n : lightValues[x+n-1, y+n-2];
                    lightMapTexture.SetPixel(x + n - 1, y + n - 2,  lightMapTexture.GetPixel(x + n - 1, y + n - 2).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x + n - 1, y + n - 2));
                    lightValues[x+n-2, y+n-1] = lightValues[x+n-2, y+n-1] > count - 1 - n? count - 1 -n : lightValues[x+n-2, y+n-1];
                    lightMapTexture.SetPixel(x + n - 2, y + n - 1,  lightMapTexture.GetPixel(x + n - 2, y + n - 1).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x + n - 2, y + n - 1));
                    lightValues[x-n+1, y-n+2] = lightValues[x-n+1, y-n+2] > count - 1 - n? count - 1 -n : lightValues[x-n+1, y-n+2];
                    lightMapTexture.SetPixel(x - n + 1, y - n + 2,  lightMapTexture.GetPixel(x - n + 1, y - n + 2).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x - n + 1, y - n + 2));
                    lightValues[x-n+2, y-n+1] = lightValues[x-n+2, y-n+1] > count - 1 - n? count - 1 -n : lightValues[x-n+2, y-n+1];
                    lightMapTexture.SetPixel(x - n + 2, y - n + 1,  lightMapTexture.GetPixel(x - n + 2, y - n + 1).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x - n + 2, y - n + 1));
                    lightValues[x+n-1, y-n+2] = lightValues[x+n-1, y-n+2] > count - 1 - n? count - 1 -n : lightValues[x+n-1, y-n+2];
                    lightMapTexture.SetPixel(x + n - 1, y - n + 2,  lightMapTexture.GetPixel(x + n - 1, y - n + 2).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x + n - 1, y - n + 2));
                    lightValues[x+n-2, y-n+1] = lightValues[x+n-2, y-n+1] > count - 1 - n? count - 1 -n : lightValues[x+n-2, y-n+1];
                    lightMapTexture.SetPixel(x + n - 2, y - n + 1,  lightMapTexture.GetPixel(x + n - 2, y - n + 1).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x + n - 2, y - n + 1));
                    lightValues[x-n+1, y+n-2] = lightValues[x-n+1, y+n-2] > count - 1 - n? count - 1 -n : lightValues[x-n+1, y+n-2];
                    lightMapTexture.SetPixel(x - n + 1, y + n - 2,  lightMapTexture.GetPixel(x - n + 1, y + n - 2).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x - n + 1, y + n - 2));
                    lightValues[x-n+2, y+n-1] = lightValues[x-n+2, y+n-1] > count - 1 - n? count - 1 -n : lightValues[x-n+2, y+n-1];
                    lightMapTexture.SetPixel(x - n + 2, y + n - 1,  lightMapTexture.GetPixel(x - n + 2, y + n - 1).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x - n + 2, y + n - 1));

                    continue;
                case 4:

                    lightValues[x+n, y] = lightValues[x+n, y] > count - 1 - n? count - 1 -n : lightValues[x+n, y];
                    lightMapTexture.SetPixel(x + n, y, lightMapTexture.GetPixel(x + n, y).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x + n, y));
                    lightValues[x-n, y] = lightValues[x-n, y] > count - 1 - n? count - 1 -n : lightValues[x-n, y];
                    lightMapTexture.SetPixel(x - n, y, lightMapTexture.GetPixel(x - n, y).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x - n, y));
                    lightValues[x, y+n] = lightValues[x, y+n] > count - 1 - n? count - 1 -n : lightValues[x, y+n];
                    lightMapTexture.SetPixel(x, y + n, lightMapTexture.GetPixel(x, y + n).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x, y + n));
                    lightValues[x, y-n] = lightValues[x, y-n] > count - 1 - n? count - 1 -n : lightValues[x, y-n];
                    lightMapTexture.SetPixel(x, y - n, lightMapTexture.GetPixel(x, y - n).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x, y - n));
                    // Offsets (±1, ±3), (±2, ±2) and (±3, ±1) complete the capped distance-4 ring.
                    lightValues[x+n-3, y+n-1] = lightValues[x+n-3, y+n-1] > count - 1 - n? count - 1 -n : lightValues[x+n-3, y+n-1];
                    lightMapTexture.SetPixel(x + n - 3, y + n - 1, lightMapTexture.GetPixel(x + n - 3, y + n - 1).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x + n - 3, y + n - 1));
                    lightValues[x+n-2, y+n-2] = lightValues[x+n-2, y+n-2] > count - 1 - n? count - 1 -n : lightValues[x+n-2, y+n-2];
                    lightMapTexture.SetPixel(x + n - 2, y + n - 2, lightMapTexture.GetPixel(x + n - 2, y + n - 2).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x + n - 2, y + n - 2));
                    lightValues[x+n-1, y+n-3] = lightValues[x+n-1, y+n-3] > count - 1 - n? count - 1 -n : lightValues[x+n-1, y+n-3];
                    lightMapTexture.SetPixel(x + n - 1, y + n - 3, lightMapTexture.GetPixel(x + n - 1, y + n - 3).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x + n - 1, y + n - 3));
                    lightValues[x-n+3, y-n+1] = lightValues[x-n+3, y-n+1] > count - 1 - n? count - 1 -n : lightValues[x-n+3, y-n+1];
                    lightMapTexture.SetPixel(x - n + 3, y - n + 1, lightMapTexture.GetPixel(x - n + 3, y - n + 1).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x - n + 3, y - n + 1));
                    lightValues[x-n+2, y-n+2] = lightValues[x-n+2, y-n+2] > count - 1 - n? count - 1 -n : lightValues[x-n+2, y-n+2];
                    lightMapTexture.SetPixel(x - n + 2, y - n + 2, lightMapTexture.GetPixel(x - n + 2, y - n + 2).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x - n + 2, y - n + 2));
                    lightValues[x-n+1, y-n+3] = lightValues[x-n+1, y-n+3] > count - 1 - n? count - 1 -n : lightValues[x-n+1, y-n+3];
                    lightMapTexture.SetPixel(x - n + 1, y - n + 3, lightMapTexture.GetPixel(x - n + 1, y - n + 3).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x - n + 1, y - n + 3));
                    lightValues[x+n-3, y-n+1] = lightValues[x+n-3, y-n+1] > count - 1 - n? count - 1 -n : lightValues[x+n-3, y-n+1];
                    lightMapTexture.SetPixel(x + n - 3, y - n + 1, lightMapTexture.GetPixel(x + n - 3, y - n + 1).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x + n - 3, y - n + 1));
                    lightValues[x+n-2, y-n+2] = lightValues[x+n-2, y-n+2] > count - 1 - n? count - 1 -n : lightValues[x+n-2, y-n+2];
                    lightMapTexture.SetPixel(x + n - 2, y - n + 2, lightMapTexture.GetPixel(x + n - 2, y - n + 2).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x + n - 2, y - n + 2));
                    lightValues[x+n-1, y-n+3] = lightValues[x+n-1, y-n+3] > count - 1 - n? count - 1 -n : lightValues[x+n-1, y-n+3];
                    lightMapTexture.SetPixel(x + n - 1, y - n + 3, lightMapTexture.GetPixel(x + n - 1, y - n + 3).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x + n - 1, y - n + 3));
                    lightValues[x-n+3, y+n-1] = lightValues[x-n+3, y+n-1] > count - 1 - n? count - 1 -n : lightValues[x-n+3, y+n-1];
                    lightMapTexture.SetPixel(x - n + 3, y + n - 1, lightMapTexture.GetPixel(x - n + 3, y + n - 1).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x - n + 3, y + n - 1));
                    lightValues[x-n+2, y+n-2] = lightValues[x-n+2, y+n-2] > count - 1 - n? count - 1 -n : lightValues[x-n+2, y+n-2];
                    lightMapTexture.SetPixel(x - n + 2, y + n - 2, lightMapTexture.GetPixel(x - n + 2, y + n - 2).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x - n + 2, y + n - 2));
                    lightValues[x-n+1, y+n-3] = lightValues[x-n+1, y+n-3] > count - 1 - n? count - 1 -n : lightValues[x-n+1, y+n-3];
                    lightMapTexture.SetPixel(x - n + 1, y + n - 3, lightMapTexture.GetPixel(x - n + 1, y + n - 3).r > DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x - n + 1, y + n - 3));

                    // Exits the switch; an n of 5 or more hits default.
                    break;
                default:
                    continue;
            }
        }
        // A single upload after all rings are written.
        lightMapTexture.Apply();
        return lightMapTexture;
    }

    /// <summary>
    /// Sert pour mettre a jour la texture a l'écran en fonction de nouvelles valeurs de l'array de donnés
    /// </summary>
    /// <param name="position"> Position du block source lumineux a mettre a jour</param>
    Texture2D UpdateTexture2D(Vector2Int position)
    {
        // Brightens texture pixels in the diamond rings around position: a pixel is replaced with
        // DegradeeColors[count - 1 - n] only when its red value is lower than that color's red.
        // For example, with 6 colors, ring 2 pixels with less red than color 3 become color 3.
        int count = DegradeeColors.Count;
        for (int n = 0; n < count - 1; n++)
        {
            int x = position.x;
            int y = position.y;
            // Same edge rule as the light grid methods, so the grid and the texture stop at the
            // same ring.
            if (n >= x || n >= y || n >= width - x || n >= height - y)
                break;
            switch (n)
            {
                case 0:
                    // The centre uses color count - 1, the last entry in the list.
                    lightMapTexture.SetPixel(x, y, lightMapTexture.GetPixel(x, y).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x, y));
                    // Here break leaves the switch and the loop moves on to the next ring.
                    break;
                case 1:
                    // Ring 1 is the four orthogonal neighbours.
                    lightMapTexture.SetPixel(x + n, y, lightMapTexture.GetPixel(x + n, y).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x + n, y));
                    lightMapTexture.SetPixel(x - n, y, lightMapTexture.GetPixel(x - n, y).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x - n, y));
                    lightMapTexture.SetPixel(x, y + n, lightMapTexture.GetPixel(x, y + n).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x, y + n));
                    lightMapTexture.SetPixel(x, y - n, lightMapTexture.GetPixel(x, y - n).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x, y - n));

                    break;
                case 2:

                    // Ring 2 straight-out cells come first, then the four diagonals.
                    lightMapTexture.SetPixel(x + n, y, lightMapTexture.GetPixel(x + n, y).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x + n, y));
                    lightMapTexture.SetPixel(x - n, y, lightMapTexture.GetPixel(x - n, y).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x - n, y));
                    lightMapTexture.SetPixel(x, y + n, lightMapTexture.GetPixel(x, y + n).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x, y + n));
                    lightMapTexture.SetPixel(x, y - n, lightMapTexture.GetPixel(x, y - n).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x, y - n));
                    lightMapTexture.SetPixel(x + n - 1, y + n - 1, lightMapTexture.GetPixel(x + n - 1, y + n - 1).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x + n - 1, y + n - 1));
                    lightMapTexture.SetPixel(x - n + 1, y - n + 1, lightMapTexture.GetPixel(x - n + 1, y - n + 1).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x - n + 1, y - n + 1));
                    lightMapTexture.SetPixel(x - n + 1, y + n - 1, lightMapTexture.GetPixel(x - n + 1, y + n - 1).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x - n + 1, y + n - 1));
                    lightMapTexture.SetPixel(x + n - 1, y - n + 1, lightMapTexture.GetPixel(x + n - 1, y - n + 1).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x + n - 1, y - n + 1));

                    break;
                case 3:

                    // Ring 3 straight-out cells, followed by offsets (±1, ±2) and (±2, ±1).
                    lightMapTexture.SetPixel(x + n, y, lightMapTexture.GetPixel(x + n, y).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x + n, y));
                    lightMapTexture.SetPixel(x - n, y, lightMapTexture.GetPixel(x - n, y).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x - n, y));
                    lightMapTexture.SetPixel(x, y + n, lightMapTexture.GetPixel(x, y + n).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x, y + n));
                    lightMapTexture.SetPixel(x, y - n, lightMapTexture.GetPixel(x, y - n).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x, y - n));
                    lightValues[x, y - n] = lightValues[x, y - n] < count - 1 - n ? count - 1 - n : lightValues[x, y - n];
                    lightMapTexture.SetPixel(x + n - 1, y + n - 2, lightMapTexture.GetPixel(x + n - 1, y + n - 2).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x + n - 1, y + n - 2));
                    lightMapTexture.SetPixel(x + n - 2, y + n - 1, lightMapTexture.GetPixel(x + n - 2, y + n - 1).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x + n - 2, y + n - 1));
                    lightMapTexture.SetPixel(x - n + 1, y - n + 2, lightMapTexture.GetPixel(x - n + 1, y - n + 2).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x - n + 1, y - n + 2));
                    lightMapTexture.SetPixel(x - n + 2, y - n + 1, lightMapTexture.GetPixel(x - n + 2, y - n + 1).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x - n + 2, y - n + 1));
                    lightMapTexture.SetPixel(x + n - 1, y - n + 2, lightMapTexture.GetPixel(x + n - 1, y - n + 2).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x + n - 1, y - n + 2));
                    lightMapTexture.SetPixel(x + n - 2, y - n + 1, lightMapTexture.GetPixel(x + n - 2, y - n + 1).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x + n - 2, y - n + 1));
                    lightMapTexture.SetPixel(x - n + 1, y + n - 2, lightMapTexture.GetPixel(x - n + 1, y + n - 2).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x - n + 1, y + n - 2));
                    lightMapTexture.SetPixel(x - n + 2, y + n - 1, lightMapTexture.GetPixel(x - n + 2, y + n - 1).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x - n + 2, y + n - 1));

                    break;
                case 4:

                    // Ring 4 straight-out cells, followed by offsets (±1, ±3), (±2, ±2) and (±3,
                    // ±1).
                    lightMapTexture.SetPixel(x + n, y, lightMapTexture.GetPixel(x + n, y).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x + n, y));
                    lightMapTexture.SetPixel(x - n, y, lightMapTexture.GetPixel(x - n, y).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x - n, y));
                    lightMapTexture.SetPixel(x, y + n, lightMapTexture.GetPixel(x, y + n).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x, y + n));
                    lightMapTexture.SetPixel(x, y - n, lightMapTexture.GetPixel(x, y - n).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x, y - n));
                    lightMapTexture.SetPixel(x + n - 3, y + n - 1, lightMapTexture.GetPixel(x + n - 3, y + n - 1).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x + n - 3, y + n - 1));
                    lightMapTexture.SetPixel(x + n - 2, y + n - 2, lightMapTexture.GetPixel(x + n - 2, y + n - 2).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x + n - 2, y + n - 2));
                    lightMapTexture.SetPixel(x + n - 1, y + n - 3, lightMapTexture.GetPixel(x + n - 1, y + n - 3).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x + n - 1, y + n - 3));
                    lightMapTexture.SetPixel(x - n + 3, y - n + 1, lightMapTexture.GetPixel(x - n + 3, y - n + 1).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x - n + 3, y - n + 1));
                    lightMapTexture.SetPixel(x - n + 2, y - n + 2, lightMapTexture.GetPixel(x - n + 2, y - n + 2).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x - n + 2, y - n + 2));
                    lightMapTexture.SetPixel(x - n + 1, y - n + 3, lightMapTexture.GetPixel(x - n + 1, y - n + 3).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x - n + 1, y - n + 3));
                    lightMapTexture.SetPixel(x + n - 3, y - n + 1, lightMapTexture.GetPixel(x + n - 3, y - n + 1).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x + n - 3, y - n + 1));
                    lightMapTexture.SetPixel(x + n - 2, y - n + 2, lightMapTexture.GetPixel(x + n - 2, y - n + 2).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x + n - 2, y - n + 2));
                    lightMapTexture.SetPixel(x + n - 1, y - n + 3, lightMapTexture.GetPixel(x + n - 1, y - n + 3).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x + n - 1, y - n + 3));
                    lightMapTexture.SetPixel(x - n + 3, y + n - 1, lightMapTexture.GetPixel(x - n + 3, y + n - 1).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x - n + 3, y + n - 1));
                    lightMapTexture.SetPixel(x - n + 2, y + n - 2, lightMapTexture.GetPixel(x - n + 2, y + n - 2).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x - n + 2, y + n - 2));
                    lightMapTexture.SetPixel(x - n + 1, y + n - 3, lightMapTexture.GetPixel(x - n + 1, y + n - 3).r < DegradeeColors[count - 1 - n].r ? DegradeeColors[count - 1 - n] : lightMapTexture.GetPixel(x - n + 1, y + n - 3));

                    break;
            }
            // Uploads after every ring. When the edge check stops the loop at n = 0, nothing is
            // uploaded here, and DeleteTile's own Apply call still uploads.
            lightMapTexture.Apply();
        }
        return lightMapTexture;

    }

    /// <summary>
    /// Set la tuilemap de la couche principale pour les blocks indestructible en profondeur
    /// </summary>
    /// <param name="tileMapArray"> Array des données a traiter </param>
    /// <returns></returns>
    int[,] SetStoneInTilemap(int[,] tileMapArray)
    {
        // Walks each column from the top row down and counts non-empty cells, whether or not they
        // are contiguous.
        for (int x = 0; x < width; x++)
        {
            int y;
            // Number of top solid cells that get id 1 before the rest of the column becomes id 7.
            int isGround = 3;
            // y runs from height - 1 down to 0.
            for (y = height -1; y >=0 ; y--)
            {
                // For example, a column solid from row 0 to 72 gets id 1 at rows 72, 71 and 70 and
                // id 7 from row 69 down to 0. CreateTilemap runs this before carving caves, while
                // each column's solid cells are still contiguous.
                if (tileMapArray[x, y] != 0)
                {
                    if (isGround > 0)
                    {
                        tileMapArray[x, y] = 1;
                        isGround--;
                    }
                    else
                    {
                        tileMapArray[x, y] = 7;
                    }
                }
            }
        }
        // Changes the grid in place and returns the same reference.
        return tileMapArray;
    }

    /// <summary>
    /// Flags each column independently. The integer Random.Range excludes its upper bound, so the
    /// roll is 0 to 9 and only 9 passes, about a one-in-ten chance.
    /// </summary>
    bool[] SetTreesInArray()
    {
        // One flag per column; CreateTilemap reads it only where its surface check allows a tree.
        bool[] arbres = new bool[width];
        for (int x = 0; x < width; x++)
        {
            if (Random.Range(0, 10) > 8)
            {
                arbres[x] = true;
            }
            else
            {
                arbres[x] = false;
            }
        }
        return arbres;
    }

    /// <summary>
    /// The float Random.Range includes both ends. The result offsets every Perlin sample in the
    /// generation methods.
    /// </summary>
    public float GenerateSeed()
    {
        return Random.Range(.111111f,10000000f);
    }
    public void CreateTilemap()
    {
        // Clears both tilemaps first so no tile from an earlier world remains.
        DeleteTilemap();

        // A new seed on each call, so every call produces a different world.
        seed = GenerateSeed();
        int[] fractalNoiseHeight = FractalNoise(width, seed);
        tileMapArray = SetTileMapOnArray(fractalNoiseHeight);
        // Built as a separate array from the same heights, so the caves carved into the main grid
        // below do not reach the background.
        backgroundTileMapArray = SetTileMapOnArray(fractalNoiseHeight);
        // Stone layering runs before the caves, while columns are still contiguous, so the three
        // id 1 cells are the real top of the terrain.
        tileMapArray = SetStoneInTilemap(tileMapArray);
        backgroundTileMapArray = SetStoneInTilemap(backgroundTileMapArray);
        // Only the main grid gets caves.
        tileMapArray = MakeCavesOnArray(tileMapArray);
        // Light comes from the carved main grid, so cave holes act as light sources just like the
        // open area above the surface.
        bool[,] lightMapArray = SetLightMapOnArray(tileMapArray);
        // Assigned through the property, so UpdateLightMapToDelete and UpdateLightMapToSet later
        // edit this same grid.
        LightValues = GetLightValuesFrom(lightMapArray);
        // Also stores the texture in lightMapTexture for the edit methods.
        Texture2D tempLightMapTexture = LoadATexture2DWith(LightValues);
        bool[] arbres = SetTreesInArray();

        // Every listed material samples the same texture object.
        foreach(var e in lightShaderMaterials)
        {
            e.SetTexture("_LightTexture", tempLightMapTexture);
        }

        // Draws each column in full, then decorates that column's surface before moving to the
        // next.
        for(int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {

                // At this point the grid holds only material and block ids; grass and tree ids are
                // written after this column's pass and drawn directly. Empty cells (id 0) get
                // materialTilesArray[0].
                if (tileMapArray[x, y] >= materialTilesArray.Length)
                {
                    mainTileMap.SetTile(new Vector3Int(x, y), blocksTilesArray[tileMapArray[x, y] - materialTilesArray.Length]);
                    backTileMap.SetTile(new Vector3Int(x, y), blocksTilesArray[backgroundTileMapArray[x, y] - materialTilesArray.Length]);
                }
                else
                {
                    mainTileMap.SetTile(new Vector3Int(x, y), materialTilesArray[tileMapArray[x, y]]);
                    backTileMap.SetTile(new Vector3Int(x, y), materialTilesArray[backgroundTileMapArray[x, y]]);

                }
            }
            // The x bounds reduce to 4 <= x <= width - 3, so x ± 2 stay inside the grid. The row
            // checked is this column's surface row, which cave carving may have emptied in the
            // neighbouring columns.
            if (x > 2 && x < width - 1 && tileMapArray[x + 1, fractalNoiseHeight[x]] != 0 && tileMapArray[x - 1, fractalNoiseHeight[x]] != 0 && x > 3 && x < width - 2)
            {
                // When the outer neighbours are solid too, there is a five-wide solid stretch at
                // this row; a tree is placed only there, and only if the column's flag was rolled.
                if ( tileMapArray[x + 2, fractalNoiseHeight[x]] != 0 && tileMapArray[x - 2, fractalNoiseHeight[x]] != 0)
                {
                    if (arbres[x])
                    {
                        // The integer Random.Range excludes its upper bound, so the index runs
                        // from 0 to treeTile.Length - 2.
                        int pos = Random.Range(0, treeTile.Length - 1);
                        mainTileMap.SetTile(new Vector3Int(x, fractalNoiseHeight[x] + 1), treeTile[pos]);
                        // Tree ids follow the materials, blocks and grass: with 5 materials, 3
                        // blocks and 2 grass tiles, tree index 1 is stored as 11. The cell above
                        // the surface must lie inside the grid.
                        tileMapArray[x, fractalNoiseHeight[x]+1] = pos + materialTilesArray.Length + blocksTilesArray.Length+grassTile.Length;
                    }
                }
                else
                {
                    // Grass is placed whenever the inner neighbours are solid but the outer pair
                    // are not both solid, with no random roll; its index range again stops at
                    // grassTile.Length - 2.
                    int pos = Random.Range(0, grassTile.Length - 1);
                    mainTileMap.SetTile(new Vector3Int(x, fractalNoiseHeight[x] + 1), grassTile[pos]);
                    // Grass ids start after the materials and blocks: with 5 materials and 3
                    // blocks, grass index 0 is stored as 8.
                    tileMapArray[x, fractalNoiseHeight[x] + 1] = pos + materialTilesArray.Length + blocksTilesArray.Length;
                }
            }
        }

    }

    public void LoadTilemap()
    {
        // Rebuilds the world from saved data instead of generating it; light is not recomputed,
        // and the saved light grid is reused.
        DeleteTilemap();
        WorldMapData world = SaveSystem.LoadMap();
        tileMapArray = world.TileMapArray;
        LightValues = world.LightValues;
        // width and height are set before LoadATexture2DWith, which sizes the texture from these
        // fields.
        height = world.Height;
        width = world.Width;
        // Moves the player to the saved position with z at 0.
        player.transform.position = new Vector3(world.PlayerPosX,world.PlayerPosY);
        backgroundTileMapArray = world.BackgroundTileMapArray;
        Texture2D tempLightMapTexture = LoadATexture2DWith(LightValues);


        // Binds the texture rebuilt from the saved light grid to every material.
        foreach (var e in lightShaderMaterials)
        {
            e.SetTexture("_LightTexture", tempLightMapTexture);
        }


        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {

                // Main layer ids are decoded from the highest range down (trees, grass, blocks,
                // then materials), matching the offsets that CreateTilemap and SetTile write.
                if (tileMapArray[x, y] >= materialTilesArray.Length + blocksTilesArray.Length+grassTile.Length)
                {
                    mainTileMap.SetTile(new Vector3Int(x, y), treeTile[tileMapArray[x, y] - (materialTilesArray.Length + blocksTilesArray.Length + grassTile.Length)]);
                }
                else if (tileMapArray[x, y] >= materialTilesArray.Length + blocksTilesArray.Length)
                {
                    mainTileMap.SetTile(new Vector3Int(x, y), grassTile[tileMapArray[x, y] - (materialTilesArray.Length + blocksTilesArray.Length)]);
                }
                else if (tileMapArray[x, y] >= materialTilesArray.Length)
                {
                    mainTileMap.SetTile(new Vector3Int(x, y), blocksTilesArray[tileMapArray[x, y] - materialTilesArray.Length]);
                }
                else
                {
                    mainTileMap.SetTile(new Vector3Int(x, y), materialTilesArray[tileMapArray[x, y]]);
                }
                // The background only ever holds material or block ids, so only two ranges are
                // checked.
                if (backgroundTileMapArray[x, y] >= materialTilesArray.Length)
                {
                    backTileMap.SetTile(new Vector3Int(x, y), blocksTilesArray[backgroundTileMapArray[x, y] - materialTilesArray.Length]);
                }
                else
                {
                    backTileMap.SetTile(new Vector3Int(x, y), materialTilesArray[backgroundTileMapArray[x, y]]);
                }
            }
        }
    }

    public void SaveMap()
    {
        // Refreshes PlayerPos from the transform right before the component is handed to
        // SaveSystem.SaveMap.
        PlayerPos = player.transform.position;
        SaveSystem.SaveMap(this);
    }
    public void DeleteTile(Vector2 mousePos)
    {
        // Divides the world position by the constant .2962963 and floors it to get cell indices:
        // (1.0, 0.5) becomes (3, 1). A position that lands outside the grid, including a negative
        // one, makes the array write throw.
        Vector2Int pos = Vector2Int.FloorToInt(mousePos / .2962963f);
        // Id 0 marks the cell as empty in the grid.
        tileMapArray[pos.x, pos.y] = 0;
        mainTileMap.SetTile(new Vector3Int(pos.x, pos.y), null);
        // The emptied cell now acts as a light source; this call also repaints lightMapTexture.
        Texture2D tempLightMapTexture = UpdateLightMapToDelete(pos);
        // An extra upload, which also covers the case where the edge check stopped UpdateTexture2D
        // before any Apply.
        tempLightMapTexture.Apply();

        // Binds the edited texture to every material again.
        foreach (var e in lightShaderMaterials)
        {
            e.SetTexture("_LightTexture", tempLightMapTexture);
        }

    }
    public void SetTile(int tile, Vector2 mousePos)
    {
        // Same position-to-cell conversion as DeleteTile.
        Vector2Int pos = Vector2Int.FloorToInt(mousePos / .2962963f);
        // The id is stored before the tilemap changes; UpdateLightMapToSet reads the tilemap, not
        // this grid.
        tileMapArray[pos.x, pos.y] = tile;
        // Must run before mainTileMap.SetTile below, because its occupied-cell check sees the
        // tilemap as it was before this placement.
        Texture2D tempLightMapTexture = UpdateLightMapToSet(pos);
        // Same range decoding as LoadTilemap; a negative id, or one past the tree range, makes the
        // array lookup throw.
        if (tile >= materialTilesArray.Length + blocksTilesArray.Length + grassTile.Length)
        {
            mainTileMap.SetTile(new Vector3Int(pos.x, pos.y), treeTile[tile - (materialTilesArray.Length + blocksTilesArray.Length + grassTile.Length)]);
        }
        else if (tile >= materialTilesArray.Length + blocksTilesArray.Length)
        {
            mainTileMap.SetTile(new Vector3Int(pos.x, pos.y), grassTile[tile - (materialTilesArray.Length + blocksTilesArray.Length)]);
        }
        else if (tile >= materialTilesArray.Length)
        {
            mainTileMap.SetTile(new Vector3Int(pos.x, pos.y), blocksTilesArray[tile - materialTilesArray.Length]);
        }
        else
        {
            mainTileMap.SetTile(new Vector3Int(pos.x, pos.y), materialTilesArray[tile]);
        }
        // Uploads again, even when UpdateLightMapToSet returned early.
        tempLightMapTexture.Apply();

        foreach (var e in lightShaderMaterials)
        {
            e.SetTexture("_LightTexture", tempLightMapTexture);
        }

    }

    public void LoadChunk(Vector2Int chunkPosition)
    {
        // Scales the chunk coordinate to a cell range. With 16 by 16 chunks, chunk (2, 1) covers
        // columns 32 to 47 and rows 16 to 31.
        Vector2Int beginPos = new Vector2Int(chunkPosition.x * chunkWidth, chunkPosition.y * chunkHeight);
        for (int x = beginPos.x; x < beginPos.x + chunkWidth; x++)
        {
            for (int y = beginPos.y; y < beginPos.y + chunkHeight; y++)
            {
                // break only leaves the row loop; columns at or past width still iterate but break
                // at once, so nothing past the grid's far edges is drawn. Negative chunk
                // coordinates are not checked here.
                if (x >= width || y >= height)
                    break;
                // Uses the same four-range decoding as LoadTilemap for the main layer, and the
                // two-range decoding for the background.
                if (tileMapArray[x, y] >= materialTilesArray.Length + blocksTilesArray.Length + grassTile.Length)
                {
                    mainTileMap.SetTile(new Vector3Int(x, y), treeTile[tileMapArray[x, y] - (materialTilesArray.Length + blocksTilesArray.Length + grassTile.Length)]);
                }
                else if (tileMapArray[x, y] >= materialTilesArray.Length + blocksTilesArray.Length)
                {
                    mainTileMap.SetTile(new Vector3Int(x, y), grassTile[tileMapArray[x, y] - (materialTilesArray.Length + blocksTilesArray.Length)]);
                }
                else if (tileMapArray[x, y] >= materialTilesArray.Length)
                {
                    mainTileMap.SetTile(new Vector3Int(x, y), blocksTilesArray[tileMapArray[x, y] - materialTilesArray.Length]);
                }
                else
                {
                    mainTileMap.SetTile(new Vector3Int(x, y), materialTilesArray[tileMapArray[x, y]]);
                }
                if (backgroundTileMapArray[x, y] >= materialTilesArray.Length)
                {
                    backTileMap.SetTile(new Vector3Int(x, y), blocksTilesArray[backgroundTileMapArray[x, y] - materialTilesArray.Length]);
                }
                else
                {
                    backTileMap.SetTile(new Vector3Int(x, y), materialTilesArray[backgroundTileMapArray[x, y]]);
                }
            }
        }
    }

    public void DeleteTilemap()
    {
        // Clears only the visible tilemaps; the id and light grids keep their contents until they
        // are replaced.
        mainTileMap.ClearAllTiles();
        backTileMap.ClearAllTiles();
    }
}
