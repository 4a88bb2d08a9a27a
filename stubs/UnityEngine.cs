// Stand-in for the Unity engine (UnityEngine): the scene's objects and components, the player loop,
// math, physics on a flat scene, assets and the services that the game calls. Called members only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using N = System.Numerics;

namespace UnityEngine;

public class Object
{
    public string name;

    /// <summary>
    /// Any non-null reference counts as true here, unlike Unity, where a destroyed object also
    /// tests false.
    /// </summary>
    public static implicit operator bool(Object obj) => obj is not null;

    /// <summary>
    /// Only each object's own activeSelf is checked here, unlike Unity, which also skips objects
    /// under an inactive parent.
    /// </summary>
    public static T[] FindObjectsOfType<T>() => Engine.objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<T>()).ToArray();

    public static T FindFirstObjectByType<T>() => FindObjectsOfType<T>().FirstOrDefault();

    // Clones the object with its components and their field values, keeping its local place.
    public static GameObject Instantiate(GameObject original, Transform parent)
    {
        // Components are copied shallowly, so lists and references stay shared with the original
        // and children are not cloned. Unity instead copies serialized fields, remaps internal
        // references and clones the hierarchy.
        GameObject copy = new GameObject(original.name) { layer = original.layer, activeSelf = false };
        copy.components.Clear();
        foreach (Component component in original.components)
        {
            copy.Attach((Component)component.MemberwiseClone());
        }
        copy.transform.parent = parent;
        copy.SetActive(original.activeSelf);
        return copy;
    }
}

public class GameObject : Object
{
    internal readonly List<Component> components = new List<Component>();
    public int layer;

    public GameObject() : this("GameObject") { }

    public GameObject(string name)
    {
        this.name = name;
        Engine.objects.Add(this);
        Attach(new Transform());
    }

    public bool activeSelf { get; internal set; } = true;
    public GameObject gameObject => this;
    public Transform transform => (Transform)components[0];

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type) => Attach((Component)Activator.CreateInstance(type));

    internal Component Attach(Component component)
    {
        component.gameObject = this;
        components.Add(component);
        if (activeSelf)
            (component as Behaviour)?.Enable();
        return component;
    }

    public void SetActive(bool value)
    {
        if (value && !activeSelf)
        {
            activeSelf = true;
            foreach (Behaviour behaviour in components.OfType<Behaviour>().ToList())
            {
                behaviour.Enable();
            }
        }
        // Deactivating an object calls no OnDisable here, unlike Unity.
        activeSelf = value;
    }

    // Calls that method, private ones too, on each behaviour of the object.
    public void SendMessage(string method, object value)
    {
        // A message that no behaviour handles is silently ignored here, whereas Unity's default
        // SendMessage logs an error when there is no receiver.
        foreach (Behaviour behaviour in components.OfType<Behaviour>().ToList())
        {
            behaviour.Call(method, value);
        }
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Behaviour : Component
{
    bool m_awoken;
    internal bool started;

    internal void Enable()
    {
        if (!m_awoken)
            Call("Awake");
        m_awoken = true;
        Call("OnEnable");
    }

    internal void Call(string method, params object[] args)
    {
        GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
    }
}

public class MonoBehaviour : Behaviour { }

// A child's position follows its parent's.
public class Transform : Component
{
    public Transform parent;
    public Vector3 localPosition;
    public Vector3 localScale = Vector3.one;
    public Quaternion rotation = Quaternion.identity;

    public Vector3 position
    {
        // Only the parent's position is added; its rotation and scale are ignored, unlike Unity's
        // transform hierarchy.
        get { return parent ? parent.position + localPosition : localPosition; }
        set { localPosition = parent ? value - parent.position : value; }
    }

    public void SetParent(Transform newParent)
    {
        Vector3 world = position;
        parent = newParent;
        position = world;
    }

    /// <summary>
    /// Matches a direct child by its exact name only; Unity's Find also accepts a slash-separated
    /// path.
    /// </summary>
    public Transform Find(string childName) => Engine.objects.FirstOrDefault(o => o.name == childName && o.transform.parent == this)?.transform;
}

// The scene and the player loop, which the host drives one physics tick at a time.
public static class Engine
{
    internal static readonly List<GameObject> objects = new List<GameObject>();

    // Drops every object and tween, as loading a scene does.
    public static void NewScene()
    {
        objects.Clear();
        DG.Tweening.Tween.running.Clear();
    }

    // Start once for each new active behaviour, then FixedUpdate and Update on the started ones,
    // then the tweens.
    public static void Tick()
    {
        foreach (string method in new[] { "Start", "FixedUpdate", "Update" })
        {
            foreach (Behaviour behaviour in Object.FindObjectsOfType<Behaviour>())
            {
                if (behaviour.gameObject.activeSelf && behaviour.started == (method != "Start"))
                {
                    behaviour.started = true;
                    behaviour.Call(method);
                }
            }
        }
        DG.Tweening.Tween.UpdateAll(Time.deltaTime);
    }
}

public static class Time
{
    /// <summary>
    /// Fixed at 0.02 here, so Update runs once per physics tick; in Unity deltaTime is the measured
    /// frame time.
    /// </summary>
    public static float deltaTime = 0.02f;
    public static float fixedDeltaTime = 0.02f;
}

public static class Mathf
{
    public const float Infinity = float.PositiveInfinity;
}

public static class Application
{
    // Set by the host: the saves' folder.
    public static string persistentDataPath;
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

public class HeaderAttribute(string header) : Attribute { }

public class SerializeField : Attribute { }

public class TextAsset : Object
{
    public string text;
}

public class AudioClip : Object { }

// Assets in the Resources folder beside the program, named without their extension. A GameObject
// or an AudioClip is a blank placeholder named after its file.
public static class Resources
{
    public static T Load<T>(string path) where T : Object, new()
    {
        string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
        string file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
        T asset = file == null ? null : new T { name = Path.GetFileName(path) };
        if (asset is TextAsset textAsset)
            textAsset.text = File.ReadAllText(file);
        return asset;
    }
}

public static class JsonUtility
{
    static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, IgnoreReadOnlyProperties = true };

    public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);

    public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
}

public class ParticleSystem : Component
{
    public bool isPlaying;

    public void Clear() { }

    public void Play() => isPlaying = true;
}

public class Animator : Component { }

public class Camera : Component
{
    public float orthographicSize;
}

// The speaker: a clip played once is logged by its name.
public class AudioSource : Component
{
    public void PlayOneShot(AudioClip clip) => Debug.Log("Sound: " + clip.name);
}

public class Rigidbody : Component
{
    public bool freezeRotation;

    public void MovePosition(Vector3 position) => transform.position = position;
}

public class Collider : Component
{
    public bool enabled = true;
}

public class Collision(Transform transform)
{
    public Transform transform = transform;
}

public static class Physics
{
    // The enabled colliders on the mask's layers whose position lies within radius.
    public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
    {
        // Only the collider's position is tested against the radius, unlike Unity, which tests the
        // collider's shape.
        return Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0 && Vector3.Distance(c.transform.position, position) <= radius).ToArray();
    }
}

public struct LayerMask
{
    // The project's layers, by number.
    static readonly string[] layers = { "Default", "Item" };

    public int value;

    public static implicit operator int(LayerMask mask) => mask.value;

    public static int NameToLayer(string layerName) => Array.IndexOf(layers, layerName);

    public static int GetMask(params string[] layerNames) => layerNames.Sum(n => 1 << NameToLayer(n));
}

public struct Vector2(float x, float y)
{
    public float x = x, y = y;
}

public struct Vector3(float x, float y, float z)
{
    public float x = x, y = y, z = z;

    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 one => new Vector3(1, 1, 1);
    public static Vector3 up => new Vector3(0, 1, 0);

    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
    public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

    public void Normalize() => this = normalized;

    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
    // Equal when closer than 1e-5.
    public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

    public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";

    // A critically damped spring toward target, over one Time.deltaTime.
    public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 velocity, float smoothTime)
    {
        float omega = 2f / smoothTime;
        float x = omega * Time.deltaTime;
        float decay = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
        Vector3 change = current - target;
        Vector3 temp = (velocity + change * omega) * Time.deltaTime;
        velocity = (velocity - temp * omega) * decay;
        // Unity's SmoothDamp also clamps the result so it does not overshoot the target; this one
        // can pass it.
        return target + (change + temp) * decay;
    }
}

public struct Quaternion(N.Quaternion q)
{
    N.Quaternion q = q;
    const float Deg2Rad = MathF.PI / 180f;

    public static Quaternion identity => new Quaternion(N.Quaternion.Identity);

    // Degrees about z, then x, then y.
    public static Quaternion Euler(Vector3 e) => new Quaternion(N.Quaternion.CreateFromYawPitchRoll(e.y * Deg2Rad, e.x * Deg2Rad, e.z * Deg2Rad));

    // Turns +z to forward. Numerics' world matrix turns -z to its forward.
    public static Quaternion LookRotation(Vector3 f, Vector3 up)
    {
        return new Quaternion(N.Quaternion.CreateFromRotationMatrix(N.Matrix4x4.CreateWorld(default, new N.Vector3(-f.x, -f.y, -f.z), new N.Vector3(up.x, up.y, up.z))));
    }

    public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
    {
        float angle = 2f * MathF.Acos(Math.Min(1f, Math.Abs(N.Quaternion.Dot(from.q, to.q)))) / Deg2Rad;
        return angle <= maxDegreesDelta ? to : new Quaternion(N.Quaternion.Slerp(from.q, to.q, maxDegreesDelta / angle));
    }
}

public struct Color
{
    public float a;
}
