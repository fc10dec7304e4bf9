// Stand-in of the Unity engine (not Unity's code): physics, animation, audio, rendering, assets and saved
// preferences, with only the members that the game's scripts and the example call.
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

    internal Vector3 min => transform.position + center - size / 2;
    internal Vector3 max => transform.position + center + size / 2;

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

    public Ray(Vector3 origin, Vector3 direction)
    {
        this.origin = origin;
        this.direction = direction.normalized;
    }
}

public struct RaycastHit
{
    public Collider collider;
    public float distance;
}

public static class Physics
{
    // The nearest box on the masked layers that the ray meets within maxDistance.
    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
    {
        hitInfo = new RaycastHit();
        foreach (BoxCollider box in Host.Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
        {
            float near = 0, far = maxDistance;
            for (int i = 0; i < 3; i++)
            {
                float t1 = (box.min[i] - ray.origin[i]) / ray.direction[i], t2 = (box.max[i] - ray.origin[i]) / ray.direction[i];
                near = MathF.Max(near, MathF.Min(t1, t2));
                far = MathF.Min(far, MathF.Max(t1, t2));
            }
            if (near <= far)
            {
                hitInfo = new RaycastHit { collider = box, distance = near };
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

// Keeps its parameters; a clip given for a trigger sends its events to this object when their time has passed.
public class Animator : Behaviour
{
    public Dictionary<string, AnimationEvent[]> clips = new Dictionary<string, AnimationEvent[]>();
    readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
    readonly List<(float time, AnimationEvent animationEvent)> events = new List<(float, AnimationEvent)>();

    public void SetFloat(string name, float value) => parameters[name] = value;
    public void SetBool(string name, bool value) => parameters[name] = value;
    public void SetInteger(string name, int value) => parameters[name] = value;
    public float GetFloat(string name) => Get<float>(name);
    public bool GetBool(string name) => Get<bool>(name);
    public int GetInteger(string name) => Get<int>(name);
    T Get<T>(string name) => parameters.TryGetValue(name, out object value) ? (T)value : default;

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

// Loads from the Resources folder beside the program: a .txt file is a TextAsset; any other file names a
// ScriptableObject type on its first line, then "field: name r g b" for each Material it holds.
public static class Resources
{
    static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

    public static Object Load(string path)
    {
        string file = Directory.GetFiles(Path.GetDirectoryName(Path.Combine(Folder, path)), Path.GetFileName(path) + ".*").FirstOrDefault();
        return file == null ? null : Read(file);
    }

    public static Object[] LoadAll(string path) =>
        Directory.GetFiles(Path.Combine(Folder, path)).OrderBy(f => f, StringComparer.Ordinal).Select(Read).ToArray();

    static Object Read(string file)
    {
        string text = File.ReadAllText(file);
        Object asset = file.EndsWith(".txt") ? new TextAsset { text = text } : Asset(text.Split('\n'));
        asset.name = Path.GetFileNameWithoutExtension(file);
        return asset;
    }

    static Object Asset(string[] lines)
    {
        Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(lines[0].Trim())).First(t => t != null);
        Object asset = (Object)Activator.CreateInstance(type);
        foreach (string[] line in lines.Skip(1).Where(l => l.Contains(':')).Select(l => l.Split(':')))
        {
            string[] words = line[1].Trim().Split(' ');
            float[] rgb = words.Skip(1).Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            type.GetField(line[0].Trim()).SetValue(asset, new Material { name = words[0], color = new Color(rgb[0], rgb[1], rgb[2]) });
        }
        return asset;
    }
}

// Kept in memory for the run.
public static class PlayerPrefs
{
    static readonly Dictionary<string, object> values = new Dictionary<string, object>();

    public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
    public static void SetInt(string key, int value) => values[key] = value;
    public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
    public static void SetString(string key, string value) => values[key] = value;
    public static void DeleteAll() => values.Clear();
}

public class WaitForSeconds
{
    public readonly float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public class SerializeField : Attribute { }
public class HideInInspector : Attribute { }
public class SpaceAttribute : Attribute { }

public class HeaderAttribute : Attribute
{
    public HeaderAttribute(string header) { }
}

public class RequireComponent : Attribute
{
    public RequireComponent(Type requiredComponent) { }
}
