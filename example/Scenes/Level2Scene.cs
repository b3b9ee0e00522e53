// Scene 4 (Level2Controller): the fairy lights the Lights of screens 0 and 2, blooms the Plants of screens 1 and 3,
// then flies to the cave. Screen i spans x = 100 i +- 50 (Borders), the fairy flies at y 0..6.5 and every light and plant
// reaches that whole height, so flying along a screen meets them.
using UnityEngine;

static class Level2Scene
{
    public static void Build()
    {
        var root = Make.Root("Level2", typeof(Level2Controller), typeof(ColorfulLightsConfig), typeof(FlowerBloom));
        var level = root.GetComponent<Level2Controller>();
        Transform tr = root.transform;

        // Made before the fairy: a tap on a button wins over the fairy's collider behind it.
        level.buttonTr = new[] { LevelParts.Button(tr, "LightButton").transform, LevelParts.Button(tr, "BloomButton").transform };
        level.cameraColor = LevelParts.CameraColors();
        Characters.Fairy(tr, typeof(FairyL2Movement), new Vector3(-15f, 5f, 0f));
        LevelParts.Borders(tr, Vector3.zero, -50f, 50f);
        Make.Node(tr, "FMagicEffect", typeof(ParticleSystem));
        Make.Node(tr, "BloomEffect", typeof(ParticleSystem));
        Make.Node(tr, "Cave", new Vector3(340f, 0f, 0f));
        var marks = Make.Node(tr, "FlowerMark").transform;
        for (int i = 0; i < 4; i++)
        {
            Transform screen = LevelParts.Screen(tr, i);
            var items = Make.Node(screen, i % 2 == 0 ? "Lights" : "Plants").transform;
            for (int k = 0; k < 2; k++)
            {
                var item = LevelParts.Trigger(items, (i % 2 == 0 ? "Light_" : "Plant_") + k, new Vector3(5f + 15f * k, 3.25f, 0f), 2.5f);
                if (i % 2 == 0) item.AddComponent<ParticleSystem>();
                else for (int f = 0; f < 3; f++) Make.Node(item.transform, "Flower_" + f, typeof(MeshRenderer));
            }
        }
        for (int k = 0; k < 2; k++) Make.Node(marks, "Mark_" + k, typeof(ParticleSystem));
        root.SetActive(true);
    }
}

// Parts the scenes of levels 2 and 3 share.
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

    public static GameObject Trigger(Transform parent, string name, Vector3 localPosition, float radius)
    {
        var go = Make.Node(parent, name, localPosition, typeof(CircleCollider2D));
        var collider = go.GetComponent<CircleCollider2D>();
        collider.isTrigger = true;
        collider.radius = radius;
        return go;
    }

    // A tappable button of a level: a "UI"-tagged sprite with a collider of radius 1 and its Effect.
    public static GameObject Button(Transform parent, string name, bool effect = true)
    {
        var go = Make.Node(parent, name, typeof(SpriteRenderer), typeof(CircleCollider2D));
        go.tag = "UI";
        go.GetComponent<CircleCollider2D>().radius = 1f;
        if (effect) Make.Node(go.transform, "Effect", typeof(ParticleSystem));
        return go;
    }
}
