// What a Unity scene file would hold, made in code: objects, their components and children.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

static class Make
{
    // A scene root. The engine holds Awake back until the scene's builder is done, as on a scene load.
    public static GameObject Root(string name, params Type[] components)
    {
        return Node(null, name, components);
    }

    public static GameObject Node(Transform parent, string name, params Type[] components)
    {
        return Node(parent, name, Vector3.zero, components);
    }

    public static GameObject Node(Transform parent, string name, Vector3 localPosition, params Type[] components)
    {
        var go = new GameObject(name, components.Where(t => t == typeof(RectTransform)).ToArray());
        go.transform.parent = parent;
        go.transform.localPosition = localPosition;
        foreach (var t in components.Where(t => t != typeof(RectTransform))) go.AddComponent(t);
        return go;
    }

    // A UI button as the scenes hold it: Image, Button, a Text child, onClick bound to its handler.
    public static GameObject Button(Transform parent, string name, Action onClick, float alpha = 1f)
    {
        var go = Node(parent, name, typeof(RectTransform), typeof(Image), typeof(Button));
        go.GetComponent<Image>().color = new Color(1f, 1f, 1f, alpha);
        Text(go.transform, "Text", alpha);
        if (onClick != null) go.GetComponent<Button>().onClick.AddListener(() => onClick());
        return go;
    }

    public static GameObject Text(Transform parent, string name, float alpha = 1f)
    {
        var go = Node(parent, name, typeof(RectTransform), typeof(Text));
        go.GetComponent<Text>().color = new Color(1f, 1f, 1f, alpha);
        return go;
    }

    public static GameObject Sprite(Transform parent, string name, Vector3 localPosition, float alpha = 1f)
    {
        var go = Node(parent, name, localPosition, typeof(SpriteRenderer));
        go.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, alpha);
        return go;
    }
}
