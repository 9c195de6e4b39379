/// <summary>
/// Donnees du monde gardees dans la sauvegarde
/// </summary>
public class WorldMapData
{
    public int[,] TileMapArray;
    public int[,] BackgroundTileMapArray;
    public int[,] LightValues;
    public int Width;
    public int Height;
    public float PlayerPosX;
    public float PlayerPosY;
}
