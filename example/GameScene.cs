// Does the engine's part: what the Unity scene and its prefabs would hold, built in code, and the
// engine's contacts after each physics tick. The tests build their scenes with it too.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class GameScene
{
    public HoleController player;
    public HoleController bot;
    public GameController controller;
    public PopupGameplay popup;
    public FloatingJoystick joystick;
    public Camera camera;
    readonly List<GameObject> m_toEnable = new List<GameObject>();
    bool m_holesTouching;

    public GameScene(string levelName = null)
    {
        Engine.NewScene();
        GameObject cameraObject = Make("Main Camera");
        camera = cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<CameraController>();

        GameObject canvas = Make("Canvas");
        popup = canvas.AddComponent<PopupGameplay>();
        canvas.AddComponent<MainCanvas>().popupGameplay = popup;
        Fill(popup);
        // The booster bars' ranges: the boosters' seconds.
        foreach (float seconds in new float[] { 10, 15, 8, 10 })
        {
            Slider bar = Make("ProgressBooster", canvas.transform, false).AddComponent<Slider>();
            bar.maxValue = seconds;
            popup.ListProgressBooster.Add(bar);
        }
        popup.listImgIce.Add(Make("Ice", canvas.transform, false).AddComponent<Image>());
        joystick = Make("FloatingJoystick", canvas.transform).AddComponent<FloatingJoystick>();

        GameObject managers = Make("Managers");
        managers.AddComponent<GameData>();
        managers.AddComponent<AudioSource>();
        managers.AddComponent<SoundManager>();
        managers.AddComponent<VibrationManager>();

        List<GameObject> prefabs = new List<GameObject>();
        foreach (string type in new[] { "", "Coin", "Bomb", "Event", "AddTime" })
        {
            GameObject prefab = Make("Item_" + (type == "" ? "Cube" : type), null, false);
            ItemController item = prefab.AddComponent<ItemController>();
            item.type = type;
            item.m_id = prefab.name;
            item.m_coinBonus = 5;
            prefab.AddComponent<Collider>();
            prefab.AddComponent<Rigidbody>();
            prefabs.Add(prefab);
        }
        prefabs.Add(Make("Tile_Ground", null, false).AddComponent<ItemGridController>().gameObject);
        prefabs.Add(Make("VFX_Bomb", null, false).AddComponent<ParticleSystem>().gameObject);
        Set(managers.AddComponent<ObjectPoolingManager>(), "listPrefab", prefabs);

        player = Hole("Player", false, Vector3.zero);
        bot = Hole("Bot", true, new Vector3(-8, 0, 8));
        controller = managers.AddComponent<GameController>();
        controller.holeController = player;
        controller.listBot.Add(bot);
        if (levelName != null)
            Set(controller, "levelName", levelName);

        // Serialized fields are set: enable the scene, as Unity's loader does.
        foreach (GameObject obj in m_toEnable)
            obj.SetActive(true);
    }

    // One physics tick, then the contacts: an item inside a hole's radius enters it, and two holes
    // touch while closer than their radii added.
    public void Step()
    {
        Engine.Tick();
        ItemController[] items = Object.FindObjectsOfType<ItemController>();
        foreach (HoleController hole in new[] { player, bot })
        {
            foreach (ItemController item in items)
            {
                if (item.gameObject.activeSelf && Vector3.Distance(item.transform.position, hole.transform.position) < hole.transform.localScale.x / 2)
                    hole.gameObject.SendMessage("OnTriggerEnter", item.coll);
            }
        }

        bool touching = Vector3.Distance(player.transform.position, bot.transform.position) < (player.transform.localScale.x + bot.transform.localScale.x) / 2;
        if (touching != m_holesTouching)
        {
            m_holesTouching = touching;
            string message = touching ? "OnCollisionEnter" : "OnCollisionExit";
            player.gameObject.SendMessage(message, new Collision(bot.transform));
            bot.gameObject.SendMessage(message, new Collision(player.transform));
        }
    }

    HoleController Hole(string name, bool isBot, Vector3 position)
    {
        GameObject obj = Make(name);
        obj.transform.position = position;
        obj.AddComponent<Rigidbody>();
        HoleController hole = obj.AddComponent<HoleController>();
        hole.isBot = isBot;
        if (isBot)
            obj.AddComponent<NavMeshAgent>();
        Fill(hole);
        Set(hole, "layerItem", new LayerMask { value = LayerMask.GetMask("Item") });
        return hole;
    }

    // An object left inactive until the scene is enabled, or for good (a prefab, a hidden part).
    GameObject Make(string name, Transform parent = null, bool enable = true)
    {
        GameObject obj = new GameObject(name);
        obj.SetActive(false);
        obj.transform.SetParent(parent);
        if (enable)
            m_toEnable.Add(obj);
        return obj;
    }

    // Gives each serialized object or component field a child object, as the prefab's children.
    void Fill(MonoBehaviour behaviour)
    {
        foreach (FieldInfo field in behaviour.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
        {
            if (field.IsDefined(typeof(SerializeField)) && (field.FieldType == typeof(GameObject) || field.FieldType.IsSubclassOf(typeof(Component))))
            {
                GameObject part = Make(field.Name, behaviour.transform);
                field.SetValue(behaviour, field.FieldType == typeof(GameObject) ? part : field.FieldType == typeof(Transform) ? part.transform : part.AddComponent(field.FieldType));
            }
        }
    }

    // A field, private ones too, as the Inspector sees it.
    public static T Get<T>(object obj, string field)
    {
        return (T)obj.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(obj);
    }

    static void Set(object obj, string field, object value)
    {
        obj.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(obj, value);
    }
}
