using UnityEngine;

/// <summary>
/// The scene's object of type T.
/// </summary>
public static class Singleton<T> where T : Object
{
    public static T Instance => Object.FindFirstObjectByType<T>();
}
