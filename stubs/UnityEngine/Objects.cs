// Stands in for the game engine's objects: scene objects, components, behaviours and the frames that
// run them, in memory; nothing is drawn or played.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public string name;

    /// <summary>
    /// Copies the object with its components and children under parent, points references that
    /// lead inside the original at the copy, then wakes the copy's behaviours.
    /// </summary>
    public static GameObject Instantiate(GameObject original, Transform parent)
    {
        var copies = new Dictionary<Object, Object>();
        original.CopyTo(parent, copies);
        foreach (Component copy in copies.Values.OfType<Component>())
        {
            foreach (FieldInfo field in copy.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (field.GetValue(copy) is Object target && copies.TryGetValue(target, out Object inside))
                {
                    field.SetValue(copy, inside);
                }
            }
        }
        foreach (MonoBehaviour behaviour in copies.Values.OfType<MonoBehaviour>().ToList())
        {
            behaviour.Wake();
        }
        return (GameObject)copies[original];
    }

    public static void Destroy(Object obj)
    {
        // Takes effect at once and accepts only GameObjects, since the cast throws for a
        // component; Unity also destroys components and finishes destruction after the current
        // Update loop.
        Engine.Forget((GameObject)obj);
        ((GameObject)obj).transform.parent = null;
    }

    internal Object Clone() => (Object)MemberwiseClone();
}

public class GameObject : Object
{
    internal readonly List<Component> components = new List<Component>();

    public GameObject(string name)
    {
        this.name = name;
        AddComponent<Transform>();
    }

    public bool activeSelf { get; private set; } = true;
    public bool activeInHierarchy => activeSelf && (transform.parent?.gameObject.activeInHierarchy ?? true);
    public Transform transform => (Transform)components[0];

    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T { gameObject = this };
        components.Add(component);
        (component as MonoBehaviour)?.Wake();
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public void SetActive(bool value) => activeSelf = value;

    internal void CopyTo(Transform parent, Dictionary<Object, Object> copies)
    {
        var copy = new GameObject(name) { activeSelf = activeSelf };
        copies[this] = copy;
        copy.transform.parent = parent;
        copy.transform.localPosition = transform.localPosition;
        copy.transform.localScale = transform.localScale;
        copy.transform.eulerAngles = transform.eulerAngles;
        copies[transform] = copy.transform;
        foreach (Component component in components.Skip(1))
        {
            // MemberwiseClone copies every field, private ones included, and shares any reference
            // that Instantiate does not remap; Unity copies serialized fields only.
            var clone = (Component)component.Clone();
            clone.gameObject = copy;
            copy.components.Add(clone);
            copies[component] = clone;
        }
        foreach (Transform child in transform.children)
        {
            child.gameObject.CopyTo(copy.transform, copies);
        }
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

// position is the parent's position plus localPosition; scale and rotation move nothing.
public class Transform : Component
{
    internal readonly List<Transform> children = new List<Transform>();
    Transform parentTransform;
    public Vector3 localPosition;
    public Vector3 localScale = new Vector3(1, 1, 1);
    public Vector3 eulerAngles;

    public Transform parent
    {
        get => parentTransform;
        set
        {
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
        }
    }

    public Vector3 position
    {
        get => parent == null ? localPosition : parent.position + localPosition;
        set => localPosition = parent == null ? value : value - parent.position;
    }

    public int childCount => children.Count;

    public Transform GetChild(int index) => children[index];
}

public class MonoBehaviour : Component
{
    internal bool started;

    public void StartCoroutine(IEnumerator routine)
    {
        // Each later step runs once per frame, whatever the routine yields; Unity waits on what is
        // yielded, such as WaitForSeconds.
        if (routine.MoveNext())
        {
            Engine.routines.Add((this, routine));
        }
    }

    internal void Wake()
    {
        Engine.behaviours.Add(this);
        Call("Awake");
    }

    // The most derived method of that name runs, a base class's private one included.
    internal void Call(string method)
    {
        for (Type type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
        {
            MethodInfo found = type.GetMethod(method, Engine.Members);
            if (found != null)
            {
                found.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
                return;
            }
        }
    }
}

// Each frame runs Start before a behaviour's first Update, then Update, then a step of each
// coroutine begun before the frame, only while their object is active in the hierarchy.
public static class Engine
{
    internal const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
    internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> routines = new List<(MonoBehaviour, IEnumerator)>();
    static bool clicked;

    public static void Frame(float deltaTime)
    {
        Time.deltaTime = deltaTime;
        Input.buttonDown = clicked;
        clicked = false;
        var steps = routines.ToArray();
        foreach (MonoBehaviour behaviour in behaviours.ToArray().Where(Live))
        {
            if (!behaviour.started)
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            behaviour.Call("Update");
        }
        foreach (var step in steps)
        {
            if (Live(step.owner) && !step.routine.MoveNext())
            {
                routines.Remove(step);
            }
        }
        Input.buttonDown = false;
    }

    public static void Click(Vector3 screenPosition)
    {
        Input.mousePosition = screenPosition;
        clicked = true;
    }

    internal static void Forget(GameObject gameObject)
    {
        behaviours.RemoveAll(b => b.gameObject == gameObject);
        routines.RemoveAll(r => r.owner.gameObject == gameObject);
        foreach (Transform child in gameObject.transform.children)
        {
            Forget(child.gameObject);
        }
    }

    static bool Live(MonoBehaviour behaviour) => behaviours.Contains(behaviour) && behaviour.gameObject.activeInHierarchy;
}

public static class Input
{
    internal static bool buttonDown;

    public static Vector3 mousePosition { get; internal set; }

    /// <summary>
    /// The button number is ignored, so every button reads as the one click; Unity reports each
    /// button separately.
    /// </summary>
    public static bool GetMouseButtonDown(int button) => buttonDown;
}

public static class Time
{
    public static float deltaTime { get; internal set; }
}
