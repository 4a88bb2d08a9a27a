/*
 * Builds the level at Start. It reads the level JSON and spawns each listed item from the pool,
 * giving each one its spawn index and marking it if its id is a mission target. Every bot then
 * gets all the item transforms. After that it spawns the map's tiles from the map JSON and starts
 * play. While playing and counting, Update takes the frame time off timeLeft; at zero it stops
 * play and calls the player hole's EndGame. OnResume adds the bonus seconds and resumes play.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the level and the map, and runs the level's countdown.
/// </summary>
public class GameController : MonoBehaviour
{
    public HoleController holeController;
    public List<HoleController> listBot = new List<HoleController>();

    [SerializeField] string levelName = "Level_1";
    [SerializeField] string mapName = "Map_1";

    public bool isPlaying;
    public bool isCountingTime;
    public int currentScore;

    public float timeLeft = 120f;
    [SerializeField] float bonusTime = 10f;

    void Start()
    {
        LevelData level = JsonUtility.FromJson<LevelData>(Resources.Load<TextAsset>("Levels/" + levelName).text);
        List<Transform> listItem = new List<Transform>();
        foreach (ObjectData obj in level.objects)
        {
            foreach (PostionObject pos in obj.posObject)
            {
                ItemController item = ObjectPoolingManager.Instance.SpawnPooling(obj.name, pos.position).GetComponent<ItemController>();
                // listItem.Count is read before the Add, so items are numbered 0, 1, 2 and onward
                // across all object types.
                item.Init(pos.scale, pos.exp, pos.rotation, listItem.Count);
                item.isMission = level.listIdObjectTarget.Contains(item.m_id);
                listItem.Add(item.transform);
            }
        }
        foreach (HoleController bot in listBot)
        {
            bot.listItemTF.AddRange(listItem);
        }

        MapData map = JsonUtility.FromJson<MapData>(Resources.Load<TextAsset>("Maps/" + mapName).text);
        foreach (TileData tile in map.tiles)
        {
            foreach (PostionTile pos in tile.posObject)
            {
                ObjectPoolingManager.Instance.SpawnPooling(tile.name, pos.position).GetComponent<ItemGridController>().Init(pos.scale, pos.rotation);
            }
        }

        isPlaying = true;
        isCountingTime = true;
    }

    void Update()
    {
        if (!isPlaying || !isCountingTime)
            return;

        timeLeft -= Time.deltaTime;
        // The time is clamped so it never shows negative; for example, 0.01 minus 0.02 gives 0.
        // Clearing isPlaying makes the early return skip later frames, so EndGame runs once.
        if (timeLeft <= 0)
        {
            timeLeft = 0;
            isPlaying = false;
            holeController.EndGame();
        }
    }

    // Gives the level its bonus seconds and sets play going.
    public void OnResume()
    {
        // For example, 0 + 10 gives 10 s. isCountingTime is left as it is, so the countdown
        // resumes only if it is still true.
        timeLeft += bonusTime;
        isPlaying = true;
    }
}
