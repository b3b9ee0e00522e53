// Scene 3 (Level1Controller): three maps the fairy then the goblin cross (Map_0 the forest and its flowers, Map_1 the
// running forest, Map_2 the bridge), the fairy, the goblin, the buttons of buttonTr, the guide, the Skip button and the effects.
using UnityEngine;
using UnityEngine.UI;

static class Level1Scene
{
    public static void Build()
    {
        var root = Make.Root("Level1", typeof(Level1Controller), typeof(ColorfulLightsConfig));
        var level = root.GetComponent<Level1Controller>();
        Transform tr = root.transform;
        level.cameraColor = new Color32[] { new Color32(20, 25, 40, 255), new Color32(40, 50, 80, 255), new Color32(30, 30, 50, 255),
            new Color32(30, 30, 50, 255), new Color32(10, 15, 30, 255) };

        var map0 = Map(tr, 0, 8, 9, 10, 11);
        map0.gameObject.AddComponent<FlowerBloom>();
        // The orb the fairy flies to, and the flower groups she meets above the flower screen's ground (borders moved to y 7).
        LevelParts.Trigger(Make.Node(map0.Find("Screen_0"), "Lights").transform, "LightDot", new Vector3(25f, 8f, 0f), 1.5f, typeof(ParticleSystem)).SetActive(false);
        var plants = Make.Node(map0.Find("Screen_1"), "Plants").transform;
        for (int i = 0; i < 3; i++)
        {
            var flowers = LevelParts.Trigger(plants, "Flowers_" + i, new Vector3(12f + 4f * i, 12f, 0f), 1.5f).transform;
            for (int j = 0; j < 3; j++) Make.Node(flowers, "Flower_" + j, new Vector3(j - 1f, 0f, 0f), typeof(MeshRenderer));
        }
        Pools(map0, "Leaves", "LeaveObjectPool");

        var map1 = Map(tr, 1, 29);
        Make.Node(map1.Find("Screen_0"), "Forest_0", new Vector3(-7.7f, 0f, 0f));
        Make.Node(map1.Find("Screen_0"), "Forest_1", new Vector3(592.3f, 0f, 0f));
        Pools(map1, "Lights", "LightsObjectPool");
        Make.Node(map1, "Leaves", new Vector3(0f, -4f, 0f)); // the leaves blown across pass at the height of the goblin's jump

        var map2 = Map(tr, 2, 61);
        var moon = Make.Node(map2, "Moon").transform;
        Make.Node(moon, "Light_0", typeof(Light));
        Make.Node(moon, "Light_1", typeof(Light));
        moon.gameObject.SetActive(false);
        Pools(map2, "Bubbles", "BubblesObjectPool");
        // Fireflies fly in 50 to the right, above the bridge where the goblin stops (x 210), in front of it for taps (z -1).
        var fireflies = Make.Node(map2, "Fireflies", new Vector3(0f, 5f, 0f)).transform;
        for (int i = 0; i < 3; i++)
        {
            var firefly = Make.Node(fireflies, "Firefly", new Vector3(140f + 10f * i, 0f, -1f), typeof(CircleCollider2D));
            firefly.tag = "UI";
            firefly.GetComponent<CircleCollider2D>().radius = 2f;
            Make.Node(firefly.transform, "Glow", typeof(ParticleSystem));
        }

        Transform light = LevelParts.Button(tr, "LightButton", radius: 1.5f).transform, bloom = LevelParts.Button(tr, "BloomButton", radius: 1.5f).transform;
        Characters.Fairy(tr, typeof(FairyL2Movement), new Vector3(-35f, 10f, 0f));
        var goblin = Characters.Goblin(tr, typeof(GoblinL3Movement), new Vector3(345f, 0f, 0f));
        level.buttonTr = new[] { light, bloom, LevelParts.Button(goblin.transform, "MagicButton", radius: 1.5f).transform };

        var guide = Make.Node(tr, "Guide").transform;
        Make.Text(guide, "Text", 0f);
        Make.Node(guide, "BGBox", typeof(Image)).GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
        Make.Node(guide, "Effect", typeof(ParticleSystem));
        foreach (var name in new[] { "FMagicEffect", "GMagicEffect", "BloomEffect" }) Make.Node(tr, name, typeof(ParticleSystem));
        var mark = Make.Node(tr, "FlowerMark");
        Make.Node(mark.transform, "Mark", typeof(ParticleSystem));
        mark.SetActive(false);
        var skip = Make.Node(tr, "Skip", typeof(RectTransform), typeof(Canvas), typeof(CanvasGroup));
        skip.GetComponent<CanvasGroup>().alpha = 0f;
        Make.Button(skip.transform, "Skip", level.Skip);
    }

    // Map_N at y = -100 N: its borders (the ground at the map's y), and Screen_i (100 apart) with ColorfulLights of lights[i] lights and Particles.
    static Transform Map(Transform parent, int n, params int[] lights)
    {
        var map = Make.Node(parent, "Map_" + n, new Vector3(0f, -100f * n, 0f)).transform;
        for (int i = 0; i < lights.Length; i++)
        {
            var screen = Make.Node(map, "Screen_" + i, new Vector3(100f * i, 0f, 0f)).transform;
            var colorful = Make.Node(screen, "ColorfulLights").transform;
            for (int j = 0; j < lights[i]; j++) Make.Node(colorful, "Light_" + j, typeof(Light));
            var particles = Make.Node(screen, "Particles").transform;
            for (int j = 0; j < 2; j++) Make.Node(particles, "Particle_" + j, typeof(ParticleSystem));
        }
        var borders = Make.Node(map, "Borders").transform;
        Make.Node(borders, "Left", new Vector3(-30f, 0f, 0f));
        Make.Node(borders, "Right", new Vector3(30f, 0f, 0f));
        Make.Node(borders, "Bottom", new Vector3(0f, 0f, 0f));
        Make.Node(borders, "Top", new Vector3(0f, 25f, 0f));
        return map;
    }

    static void Pools(Transform map, string objects, string pool)
    {
        Make.Node(map, objects);
        Make.Node(map, pool);
    }
}
