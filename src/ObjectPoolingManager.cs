using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses spawned objects: each prefab is spawned by its name, and a despawned object waits for the
/// next spawn of that name.
/// </summary>
public class ObjectPoolingManager : MonoBehaviour
{
    public static ObjectPoolingManager Instance;

    [SerializeField] List<GameObject> listPrefab = new List<GameObject>();
    List<GameObject> listSpawned = new List<GameObject>();

    void Awake()
    {
        Instance = this;
    }

    public GameObject SpawnPooling(string name, Vector3 position)
    {
        GameObject obj = listSpawned.Find(x => !x.activeSelf && x.name == name);
        if (obj == null)
        {
            obj = Instantiate(listPrefab.Find(x => x.name == name), transform);
            obj.name = name;
            listSpawned.Add(obj);
        }
        obj.transform.position = position;
        obj.SetActive(true);
        return obj;
    }

    public void DespawnPool(GameObject obj)
    {
        obj.SetActive(false);
    }
}
