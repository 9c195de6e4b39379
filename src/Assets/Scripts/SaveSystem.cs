using System.IO;
using Newtonsoft.Json;
using UnityEngine;

public static class SaveSystem
{
    private static string SavePath => Path.Combine(Application.persistentDataPath, "world.json");

    /// <summary>
    /// Ecrit le monde de la tuilemap dans un fichier
    /// </summary>
    /// <param name="map"> la tuilemap a sauvegarder </param>
    public static void SaveMap(ProceduralTiles map)
    {
        WorldMapData world = new WorldMapData
        {
            TileMapArray = map.TileMapArray,
            BackgroundTileMapArray = map.BackgroundTileMapArray,
            LightValues = map.LightValues,
            Width = map.width,
            Height = map.height,
            PlayerPosX = map.PlayerPos.x,
            PlayerPosY = map.PlayerPos.y
        };
        File.WriteAllText(SavePath, JsonConvert.SerializeObject(world));
    }

    /// <summary>
    /// Relit le monde sauvegarde
    /// </summary>
    /// <returns> les donnees du monde </returns>
    public static WorldMapData LoadMap()
    {
        return JsonConvert.DeserializeObject<WorldMapData>(File.ReadAllText(SavePath));
    }
}
