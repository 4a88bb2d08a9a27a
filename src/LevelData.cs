using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A level layout: each prefab name with every placed instance of it.
/// </summary>
[System.Serializable]
public class LevelData
{
    public string levelName;  // Level Name
    /// <summary>
    /// Object ids the level counts as targets.
    /// </summary>
    public List<string> listIdObjectTarget = new List<string>();
    public List<ObjectData> objects = new List<ObjectData>();  // Object Lists
}

[System.Serializable]
public class ObjectData
{
    public string name;  // Prefab Name
    public List<PostionObject> posObject = new List<PostionObject>();  // Position list for each object
}

[System.Serializable]
public class PostionObject
{
    public Vector3 position; //  Position
    public Vector3 scale; // Scale
    public Vector3 rotation; // Rotation
    /// <summary>
    /// Experience given when this instance is swallowed.
    /// </summary>
    public int exp; // Exp
}
