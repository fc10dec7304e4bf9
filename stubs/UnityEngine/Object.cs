// Stand-in of the Unity engine (not Unity's code): objects, components, the transform hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    string objectName;
    internal bool destroyed;

    public virtual string name { get => objectName; set => objectName = value; }

    // A destroyed object compares equal to null, as in Unity.
    public static bool operator ==(Object a, Object b) => ReferenceEquals(a?.destroyed == true ? null : a, b?.destroyed == true ? null : b);

    public static bool operator !=(Object a, Object b) => !(a == b);

    /// <summary>
    /// Only a GameObject can be cloned in this stub; Unity's Instantiate also accepts a component
    /// and clones its whole object.
    /// </summary>
    public static T Instantiate<T>(T original, Transform parent = null) where T : Object
    {
        Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
        GameObject copy = Copy(original as GameObject, parent, copies);
        copy.name = original.name + "(Clone)";
        foreach (KeyValuePair<Object, Object> pair in copies.Where(p => p.Key is Component))
            for (Type type = pair.Key.GetType(); type != null; type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                        field.SetValue(pair.Value, Remap(field.GetValue(pair.Key), copies));
        foreach (Component component in copies.Values.OfType<Component>().ToList())
            Host.Add(component);
        return copy as T;
    }

    static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> copies)
    {
        GameObject copy = new GameObject(original.name) { tag = original.tag, layer = original.layer, active = original.active };
        copy.transform.parent = parent;
        copies[original] = copy;
        foreach (Component component in original.components)
            copies[component] = component is Transform ? copy.transform : copy.Attach((Component)Activator.CreateInstance(component.GetType()));
        foreach (Transform child in original.transform.children)
            Copy(child.gameObject, copy.transform, copies);
        return copy;
    }

    // References into the original point at the copy; lists and arrays are copied, not shared.
    static object Remap(object value, Dictionary<Object, Object> copies)
    {
        if (value is Object original)
            return copies.TryGetValue(original, out Object copy) ? copy : original;
        if (!(value is IList list))
            return value;
        IList result = (IList)(value is Array array ? array.Clone() : Activator.CreateInstance(value.GetType()));
        for (int i = 0; i < list.Count; i++)
        {
            if (value is Array)
                result[i] = Remap(list[i], copies);
            else
                result.Add(Remap(list[i], copies));
        }
        return result;
    }

    /// <summary>
    /// This stub destroys the object, its children and its components at once; Unity defers
    /// destruction until the end of the frame.
    /// </summary>
    public static void Destroy(GameObject obj)
    {
        foreach (Transform child in obj.transform.children.ToList())
            Destroy(child.gameObject);
        foreach (Component component in obj.components)
        {
            if (component is Behaviour behaviour && behaviour.enabled)
                Host.Call(component, "OnDisable");
            component.destroyed = true;
        }
        obj.destroyed = true;
        Host.objects.Remove(obj);
    }

    public static T[] FindObjectsOfType<T>() where T : Object => Host.Live<T>().ToArray();

    public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
}

public class GameObject : Object
{
    public string tag = "Untagged";
    public int layer;
    public Transform transform { get; }
    internal readonly List<Component> components = new List<Component>();
    internal bool asset;
    internal bool active = true;

    public GameObject(string name = "GameObject")
    {
        this.name = name;
        transform = (Transform)Attach(new Transform());
        Host.objects.Add(this);
    }

    public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    /// <summary>
    /// This stub only sets the flag; Unity also calls OnEnable or OnDisable on the affected
    /// behaviours.
    /// </summary>
    public void SetActive(bool value) => active = value;

    internal Component Attach(Component component)
    {
        component.gameObject = this;
        components.Add(component);
        return component;
    }

    public T AddComponent<T>() where T : Component, new()
    {
        T component = (T)Attach(new T());
        Host.Add(component);
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T[] GetComponentsInChildren<T>() =>
        components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

    public void SendMessage(string methodName, object value = null)
    {
        foreach (Component component in components.ToList())
            if (component is MonoBehaviour)
                Host.Call(component, methodName, value);
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public string tag => gameObject.tag;
    public override string name { get => gameObject.name; set => gameObject.name = value; }

    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T GetComponentInChildren<T>() => gameObject.GetComponentsInChildren<T>().FirstOrDefault();
    public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
}

public class Behaviour : Component
{
    public bool enabled { get; set; } = true;
}

public class MonoBehaviour : Behaviour
{
    public void StartCoroutine(IEnumerator routine) => Host.Resume(this, routine);
    public void StopCoroutine(IEnumerator routine) => Host.timers.RemoveAll(t => t.routine == routine);
    public void Invoke(string methodName, float time) => Host.timers.Add(new Host.Timer(this, null, methodName, Time.time + time));
    public static void print(object message) => Console.WriteLine(message);
}

// A child follows its parent's position; each rotation is the object's own.
public class Transform : Component
{
    public Vector3 localPosition;
    public Quaternion rotation = Quaternion.identity;
    public Vector3 localScale = Vector3.one;
    internal readonly List<Transform> children = new List<Transform>();
    Transform parentTransform;

    public Transform parent
    {
        get => parentTransform;
        // This stub keeps localPosition, so the world position shifts to follow the new parent;
        // Unity's parent setter keeps the world position.
        set
        {
            parentTransform = value;
            value?.children.Add(this);
        }
    }

    /// <summary>
    /// This stub ignores the parent's localScale; Unity's world position applies it.
    /// </summary>
    public Vector3 position
    {
        get => parent == null ? localPosition : parent.position + localPosition;
        set => localPosition = parent == null ? value : value - parent.position;
    }

    public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
    public Vector3 right => rotation * Vector3.right;
    public void LookAt(Transform target) => forward = target.position - position;
}
