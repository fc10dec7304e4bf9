// Stand-in of the Unity engine (not Unity's code): the player loop. Host is its own API for the program that
// plays the scenes: register a scene by build index, mark a prefab, run the frames, count script errors.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public static class Host
{
    public static int errors;
    public static int scene = -1;
    internal static int sceneToLoad = -1;
    static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
    internal static readonly List<GameObject> objects = new List<GameObject>();
    internal static readonly List<Timer> timers = new List<Timer>();
    static readonly List<MonoBehaviour> toStart = new List<MonoBehaviour>();
    static List<Component> toWake;
    static HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();
    static int frame;

    internal record Timer(MonoBehaviour owner, IEnumerator routine, string method, float due);

    public static void AddScene(int buildIndex, Action build) => scenes[buildIndex] = build;

    // A prefab is an asset: it gets no Awake, no frames and no triggers; Instantiate copies it into the scene.
    public static GameObject Prefab(GameObject prefab)
    {
        prefab.asset = true;
        objects.Remove(prefab);
        foreach (Transform child in prefab.transform.children)
            Prefab(child.gameObject);
        return prefab;
    }

    public static void Run(float seconds)
    {
        for (int steps = (int)Math.Round(seconds / Time.fixedDeltaTime); steps > 0; steps--)
            Step();
    }

    static void Step()
    {
        Time.time = ++frame * Time.fixedDeltaTime;
        while (toStart.Count > 0)
        {
            List<MonoBehaviour> starting = toStart.ToList();
            toStart.Clear();
            starting.ForEach(b => Call(b, "Start"));
        }
        Each("FixedUpdate");
        Triggers();
        Each("Update");
        foreach (Timer timer in timers.Where(t => t.due <= Time.time + 0.001f).ToList())
        {
            timers.Remove(timer);
            if (timer.owner == null)
                continue;
            if (timer.routine != null)
                Resume(timer.owner, timer.routine);
            else
                Call(timer.owner, timer.method);
        }
        if (sceneToLoad >= 0)
            Load();
    }

    static void Load()
    {
        foreach (GameObject root in objects.Where(o => o.transform.parent == null).ToList())
            Object.Destroy(root);
        scene = sceneToLoad;
        sceneToLoad = -1;
        toWake = new List<Component>();
        scenes[scene]();
        List<Component> waking = toWake;
        toWake = null;
        waking.ForEach(Wake);
    }

    // While a scene is put together its components wait; afterwards a new component wakes at once.
    internal static void Add(Component component)
    {
        if (toWake != null)
            toWake.Add(component);
        else
            Wake(component);
    }

    static void Wake(Component component)
    {
        if (component.gameObject.asset)
            return;
        Call(component, "Awake");
        if (component is Behaviour behaviour && behaviour.enabled)
            Call(component, "OnEnable");
        if (component is MonoBehaviour script)
            toStart.Add(script);
    }

    static void Each(string method)
    {
        foreach (Behaviour behaviour in Live<Behaviour>())
            if (behaviour.enabled)
                Call(behaviour, method);
    }

    internal static List<T> Live<T>() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToList();

    // OnTriggerEnter goes to both objects when two colliders, one of them a trigger, begin to overlap.
    static void Triggers()
    {
        List<BoxCollider> colliders = Live<BoxCollider>();
        HashSet<(BoxCollider, BoxCollider)> now = new HashSet<(BoxCollider, BoxCollider)>();
        for (int i = 0; i < colliders.Count; i++)
            for (int j = i + 1; j < colliders.Count; j++)
            {
                BoxCollider a = colliders[i], b = colliders[j];
                if ((a.isTrigger || b.isTrigger) && a.Overlaps(b) && now.Add((a, b)) && !touching.Contains((a, b)))
                {
                    a.gameObject.SendMessage("OnTriggerEnter", b);
                    b.gameObject.SendMessage("OnTriggerEnter", a);
                }
            }
        touching = now;
    }

    internal static void Resume(MonoBehaviour owner, IEnumerator routine)
    {
        try
        {
            if (routine.MoveNext())
                timers.Add(new Timer(owner, routine, null, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0.01f)));
        }
        catch (Exception e)
        {
            Log(e);
        }
    }

    // Calls a script's message by name, as Unity does; an exception is logged and counted, and the frame goes on.
    internal static void Call(Component component, string method, object value = null)
    {
        if (component.destroyed)
            return;
        MethodInfo info = component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        try
        {
            info?.Invoke(component, info.GetParameters().Length == 0 ? null : new[] { value });
        }
        catch (TargetInvocationException e)
        {
            Log(e.InnerException);
        }
    }

    static void Log(Exception e)
    {
        errors++;
        Console.WriteLine(e);
    }
}
