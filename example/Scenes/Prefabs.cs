// The prefabs the levels instantiate (Resources "Prefabs/Light", "Prefabs/Bubble", "Prefabs/Leaf"): a CircleCollider2D each,
// with the ParticleSystem or SpriteRenderer the scripts use. Lights and leaves are met (triggers); bubbles are tapped ("UI").
using System;
using UnityEngine;

static class Prefabs
{
    public static void Register()
    {
        Prefab("Light", 1f, true, typeof(ParticleSystem));
        Prefab("Bubble", 2f, false, typeof(ParticleSystem)).tag = "UI";
        Prefab("Leaf", 1f, true, typeof(SpriteRenderer));
    }

    static GameObject Prefab(string name, float radius, bool trigger, params Type[] components)
    {
        var go = Make.Node(null, name, components);
        var collider = go.AddComponent<CircleCollider2D>();
        collider.radius = radius;
        collider.isTrigger = trigger;
        UnityHost.RegisterAsset("Prefabs/" + name, go);
        return go;
    }
}
