// Lola the fairy and Gogmurch the goblin as the level scenes hold them: the movement script, NavMeshAgent2D, Animator,
// Rigidbody2D, a BoxCollider2D and the model child (the goblin's with its CollectEffect).
using System;
using UnityEngine;

static class Characters
{
    public static GameObject Fairy(Transform parent, Type movement, Vector3 position)
    {
        var fairy = Character(parent, "Fairy", movement, position);
        Make.Node(fairy.transform, "Fairy");
        return fairy;
    }

    public static GameObject Goblin(Transform parent, Type movement, Vector3 position)
    {
        var goblin = Character(parent, "Goblin", movement, position);
        Make.Node(Make.Node(goblin.transform, "Goblin").transform, "CollectEffect", typeof(ParticleSystem));
        return goblin;
    }

    static GameObject Character(Transform parent, string name, Type movement, Vector3 position)
    {
        var go = Make.Node(parent, name, position, movement, typeof(NavMeshAgent2D), typeof(Animator), typeof(Rigidbody2D), typeof(BoxCollider2D));
        go.GetComponent<BoxCollider2D>().size = new Vector2(2f, 3f);
        return go;
    }
}
