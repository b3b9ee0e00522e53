using System;
using UnityEngine;

// Parts the level scenes share.
static class LevelParts
{
    public static Color32[] CameraColors()
    {
        return new[] { new Color32(40, 50, 60, 255), new Color32(50, 40, 60, 255), new Color32(40, 60, 50, 255), new Color32(30, 30, 40, 255) };
    }

    // Borders/Left, Right, Bottom (y 0) and Top (y 12): the scripts move Borders to each screen.
    public static void Borders(Transform root, Vector3 position, float left, float right)
    {
        var borders = Make.Node(root, "Borders", position).transform;
        Make.Node(borders, "Left", new Vector3(left, 0f, 0f));
        Make.Node(borders, "Right", new Vector3(right, 0f, 0f));
        Make.Node(borders, "Bottom", Vector3.zero);
        Make.Node(borders, "Top", new Vector3(0f, 12f, 0f));
    }

    // Screen_i at x = 100 i with its ColorfulLights (as many as ColorfulLightsConfig gives that screen) and Particles.
    public static Transform Screen(Transform root, int i)
    {
        var screen = Make.Node(root, "Screen_" + i, new Vector3(100f * i, 0f, 0f)).transform;
        var lights = Make.Node(screen, "ColorfulLights").transform;
        for (int k = 0; k < 8 + i; k++) Make.Node(lights, "Light_" + k, new Vector3(10f * k - 40f, 10f, 0f), typeof(Light));
        Make.Node(screen, "Particles");
        return screen;
    }

    // A collider a character meets, with the components given.
    public static GameObject Trigger(Transform parent, string name, Vector3 localPosition, float radius, params Type[] components)
    {
        var go = Make.Node(parent, name, localPosition, components);
        var collider = go.AddComponent<CircleCollider2D>();
        collider.isTrigger = true;
        collider.radius = radius;
        return go;
    }

    // A tappable button of a level: a "UI"-tagged sprite with a round collider and its Effect.
    public static GameObject Button(Transform parent, string name, bool effect = true, float radius = 1f)
    {
        var go = Make.Node(parent, name, typeof(SpriteRenderer), typeof(CircleCollider2D));
        go.tag = "UI";
        go.GetComponent<CircleCollider2D>().radius = radius;
        if (effect) Make.Node(go.transform, "Effect", typeof(ParticleSystem));
        return go;
    }
}
