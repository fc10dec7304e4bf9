// Stand-in of the Unity engine (not Unity's code): physics, animation, audio, rendering, assets, preferences.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine;

public class Collider : Component
{
    public bool isTrigger;
}

// Axis-aligned: the transform's rotation and scale are not applied.
public class BoxCollider : Collider
{
    public Vector3 center;
    public Vector3 size = Vector3.one;

    internal Vector3 min => transform.position + center - size * 0.5f;
    internal Vector3 max => transform.position + center + size * 0.5f;

    internal bool Overlaps(BoxCollider other)
    {
        for (int i = 0; i < 3; i++)
            if (min[i] > other.max[i] || other.min[i] > max[i])
                return false;
        return true;
    }
}

public class Rigidbody : Component
{
    public bool useGravity = true;
    public bool isKinematic;
}

public struct LayerMask
{
    public int value;
    public static implicit operator int(LayerMask mask) => mask.value;
    public static implicit operator LayerMask(int value) => new LayerMask { value = value };
}

public struct Ray
{
    public Vector3 origin, direction;

    public Ray(Vector3 origin, Vector3 direction) => (this.origin, this.direction) = (origin, direction.normalized);
}

public struct RaycastHit
{
    public Collider collider;
}

public static class Physics
{
    // The nearest box on the masked layers that the ray meets within maxDistance.
    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
    {
        hitInfo = new RaycastHit();
        foreach (BoxCollider box in Host.Live<BoxCollider>().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
        {
            // near starts at 0, so a box that holds the ray's origin is hit at distance 0, whereas
            // Unity ignores colliders a ray starts inside.
            float near = 0, far = maxDistance;
            for (int i = 0; i < 3; i++)
            {
                float t1 = (box.min[i] - ray.origin[i]) / ray.direction[i], t2 = (box.max[i] - ray.origin[i]) / ray.direction[i];
                near = MathF.Max(near, MathF.Min(t1, t2));
                far = MathF.Min(far, MathF.Max(t1, t2));
            }
            if (near <= far)
            {
                hitInfo = new RaycastHit { collider = box };
                maxDistance = near;
            }
        }
        return hitInfo.collider != null;
    }
}

public class AnimationEvent
{
    public float time;
    public string functionName;
    public int intParameter;
}

// Keeps its parameters; a trigger's clip, given by the host, sends its events to this object on time.
public class Animator : Behaviour
{
    public Dictionary<string, AnimationEvent[]> clips = new Dictionary<string, AnimationEvent[]>();
    readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
    readonly List<(float time, AnimationEvent animationEvent)> events = new List<(float, AnimationEvent)>();

    public void SetFloat(string name, float value) => parameters[name] = value;
    public void SetBool(string name, bool value) => parameters[name] = value;
    public void SetInteger(string name, int value) => parameters[name] = value;
    public bool GetBool(string name) => Get<bool>(name);
    public int GetInteger(string name) => Get<int>(name);
    /// <summary>
    /// A parameter never set gives its default silently here, whereas Unity logs a warning that it
    /// does not exist.
    /// </summary>
    T Get<T>(string name) => parameters.GetValueOrDefault(name) is T value ? value : default;

    /// <summary>
    /// The trigger stays true here, whereas Unity resets a trigger once a transition consumes it.
    /// </summary>
    public void SetTrigger(string name)
    {
        parameters[name] = true;
        if (clips.TryGetValue(name, out AnimationEvent[] clip))
            events.AddRange(clip.Select(e => (Time.time + e.time, e)));
    }

    void Update()
    {
        foreach (var due in events.Where(e => e.time <= Time.time).ToList())
        {
            events.Remove(due);
            gameObject.SendMessage(due.animationEvent.functionName, due.animationEvent.intParameter);
        }
    }
}

public class AudioClip : Object
{
}

// Records what it played.
public class AudioSource : Behaviour
{
    public AudioClip clip;
    public List<AudioClip> played = new List<AudioClip>();

    public void Play() => played.Add(clip);
    public void PlayOneShot(AudioClip clip) => played.Add(clip);
}

public class Camera : Behaviour
{
    public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera");
}

public class Material : Object
{
    public Color color;
}

public class SkinnedMeshRenderer : Component
{
    public Material material;
}

public static class Gizmos
{
    public static Color color;
    public static void DrawRay(Vector3 from, Vector3 direction) { }
}

public class TextAsset : Object
{
    public string text;
}

public class ScriptableObject : Object
{
}

// Loads from the Resources folder beside the program: a .txt file is a TextAsset; another file is the
// ScriptableObject it names, "Type materialField r g b", holding a Material named after the file.
public static class Resources
{
    static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

    /// <summary>
    /// A missing folder throws DirectoryNotFoundException here, whereas Unity's Resources.Load
    /// returns null and LoadAll returns an empty array.
    /// </summary>
    public static Object Load(string path) =>
        Directory.GetFiles(Path.Combine(Folder, Path.GetDirectoryName(path)), Path.GetFileName(path) + ".*").Select(Read).FirstOrDefault();

    public static Object[] LoadAll(string path) =>
        Directory.GetFiles(Path.Combine(Folder, path)).OrderBy(f => f, StringComparer.Ordinal).Select(Read).ToArray();

    static Object Read(string file)
    {
        string name = Path.GetFileNameWithoutExtension(file), text = File.ReadAllText(file);
        if (file.EndsWith(".txt"))
            return new TextAsset { name = name, text = text };
        string[] words = text.Split(' ');
        Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(words[0])).First(t => t != null);
        Object asset = (Object)Activator.CreateInstance(type);
        asset.name = name;
        float[] rgb = words.Skip(2).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
        type.GetField(words[1]).SetValue(asset, new Material { name = name, color = new Color(rgb[0], rgb[1], rgb[2]) });
        return asset;
    }
}

// Kept in memory for the run.
public static class PlayerPrefs
{
    static readonly Dictionary<string, object> values = new Dictionary<string, object>();

    public static int GetInt(string key, int defaultValue = 0) => values.GetValueOrDefault(key) is int value ? value : defaultValue;
    public static void SetInt(string key, int value) => values[key] = value;
    public static string GetString(string key, string defaultValue = "") => values.GetValueOrDefault(key) as string ?? defaultValue;
    public static void SetString(string key, string value) => values[key] = value;
    public static void DeleteAll() => values.Clear();
}

public class WaitForSeconds(float seconds)
{
    public readonly float seconds = seconds;
}

public class SerializeField : Attribute { }
public class HideInInspector : Attribute { }
public class SpaceAttribute : Attribute { }
public class HeaderAttribute(string header) : Attribute { }
public class RequireComponent(Type requiredComponent) : Attribute { }
