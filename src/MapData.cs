using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A map layout: tile prefabs and their placements. Like LevelData, but with no exp or targets.
/// </summary>
[System.Serializable]
public class MapData
{
    public string nameMap;

    public List<TileData> tiles = new List<TileData>();
}

[System.Serializable]
public class TileData
{
    public string name;  // Prefab Name
    public List<PostionTile> posObject = new List<PostionTile>();  // Position list for each object
}

[System.Serializable]
public class PostionTile
{
    public Vector3 position; // Position
    public Vector3 scale;    // Scale
    /// <summary>
    /// Euler angles in degrees.
    /// </summary>
    public Vector3 rotation; // Rotation
}
