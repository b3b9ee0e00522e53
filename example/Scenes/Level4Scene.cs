// Scene 6, level 4: Level4Controller on the root, the borders of the nine screens, the hide button, the fairy and the
// goblin, and on the third and sixth screens a PlantGroup to hide in, between its Edge_0 and Edge_1.
using UnityEngine;

static class Level4Scene
{
    public static void Build()
    {
        var root = Make.Root("Level4", typeof(Level4Controller));
        var level = root.GetComponent<Level4Controller>();
        Transform tr = root.transform;
        level.cameraColor = new Color32[] { new Color32(40, 50, 90, 255) };

        // Made before the fairy: a tap on the button wins over the fairy's collider behind it.
        var button = LevelParts.Button(tr, "HideButton");
        button.GetComponent<CircleCollider2D>().enabled = false;
        level.buttonTr = new[] { button.transform };
        LevelParts.Borders(tr, Vector3.zero, -40f, 450f);

        var fairy = Characters.Fairy(tr, typeof(FairyL2Movement), new Vector3(-25f, 0f, 0f));
        Make.Node(fairy.transform.Find("Fairy"), "Object01", typeof(SkinnedMeshRenderer));
        Characters.Goblin(tr, typeof(GoblinL4Movement), new Vector3(5f, 1f, 0f));

        // On the third and sixth screens the goblin waits at 115 and 265: the plants stand 12 before him, tall enough to
        // meet the fairy at any height.
        foreach (float x in new[] { 103f, 253f })
        {
            var spot = Make.Node(tr, "Hide", new Vector3(x, 2f, 0f)).transform;
            Box(spot, "Edge_0", -8f, 1f);
            Box(spot, "PlantGroup", 0f, 4f);
            Box(spot, "Edge_1", 6f, 1f);
            Make.Node(spot, "Effect", typeof(ParticleSystem));
        }
    }

    static void Box(Transform parent, string name, float x, float width)
    {
        var box = Make.Node(parent, name, new Vector3(x, 0f, 0f), typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
        box.size = new Vector2(width, 40f);
        box.isTrigger = true;
    }
}
