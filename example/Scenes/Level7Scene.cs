// Scene 9 (Level7Controller): the split screens, Environment_Fairy above (y 0) and Environment_Goblin below (y -100),
// each with its camera, borders, five screens 100 apart and its character; the fairy's lights and plants, the goblin's
// leaves and GoblinLight, and the three buttons of buttonTr.
using UnityEngine;

static class Level7Scene
{
    public static void Build()
    {
        var root = Make.Root("Level7", typeof(Level7Controller), typeof(ColorfulLightsConfig));
        var level = root.GetComponent<Level7Controller>();
        Transform tr = root.transform;
        Make.Sprite(tr, "Mask", Vector3.zero).GetComponent<SpriteRenderer>().material.color = Color.black;

        var fairyEnv = Environment(tr, "Environment_Fairy", 0f, 0f);
        for (int i = 0; i < 5; i++)
        {
            var screen = ScreenAt(fairyEnv, i);
            var lights = Make.Node(screen, "Lights").transform;
            for (int k = 0; k < 2; k++)
            {
                var light = LevelParts.Trigger(lights, "Light_" + k, new Vector3(6f * k - 3f, 1f, 0f), 1f, typeof(ParticleSystem));
                Make.Node(light.transform, "LightDot", typeof(ParticleSystem));
                Make.Node(light.transform, "PointLight", typeof(Light)).GetComponent<Light>().intensity = 0f;
            }
            var plants = Make.Node(screen, "Plants").transform;
            for (int k = 0; k < 2; k++) LevelParts.Trigger(plants, "Plant_" + k, new Vector3(-1f - 6f * k, 1f, 0f), 1f, typeof(SpriteRenderer));
        }
        Characters.Fairy(fairyEnv, typeof(FairyL2Movement), new Vector3(-10f, 0.3f, 0f));

        var goblinEnv = Environment(tr, "Environment_Goblin", -100f, 1f);
        for (int i = 0; i < 5; i++) Make.Node(ScreenAt(goblinEnv, i), "Leaves");
        Make.Node(goblinEnv, "LeaveObjectPool");
        var goblin = Characters.Goblin(goblinEnv, typeof(GoblinL3Movement), new Vector3(-10f, 1f, 0f));
        Make.Node(goblin.transform, "GoblinLight", typeof(Light)).GetComponent<Light>().intensity = 0f;

        level.buttonTr = new[] { Button(tr, "LightButton"), Button(tr, "BloomButton"), Button(tr, "MagicButton") };
        level.buttonTr[2].GetComponent<BoxCollider2D>().enabled = false; // enabled by ActiveButton once it has risen
        level.cameraColor = new Color32[6];
        for (int i = 0; i < 6; i++) level.cameraColor[i] = new Color32((byte)(10 * i), (byte)(15 * i), (byte)(20 + 10 * i), 255);
    }

    // An environment at height y: its camera, Borders (34 wide, ground and top 12 above), Connection, the Cave past Screen_4.
    static Transform Environment(Transform parent, string name, float y, float ground)
    {
        var env = Make.Node(parent, name, new Vector3(0f, y, 0f)).transform;
        Make.Node(env, "Camera", new Vector3(-10f, ground + 7f, -30f), typeof(Camera), typeof(AudioListener));
        var borders = Make.Node(env, "Borders").transform;
        Make.Node(borders, "Left", new Vector3(-20f, ground, 0f));
        Make.Node(borders, "Right", new Vector3(14f, ground, 0f));
        Make.Node(borders, "Bottom", new Vector3(0f, ground, 0f));
        Make.Node(borders, "Top", new Vector3(0f, ground + 12f, 0f));
        Make.Node(env, "Connection");
        Make.Node(env, "Cave", new Vector3(500f, ground, 0f));
        return env;
    }

    // Screen_i, 100 apart: Particles and two ColorfulLights.
    static Transform ScreenAt(Transform env, int i)
    {
        var screen = Make.Node(env, "Screen_" + i, new Vector3(100f * i, 0f, 0f)).transform;
        Make.Node(screen, "Particles", typeof(ParticleSystem));
        var colorful = Make.Node(screen, "ColorfulLights").transform;
        for (int j = 0; j < 2; j++) Make.Node(colorful, "Light_" + j, typeof(Light)).GetComponent<Light>().intensity = 0f;
        return screen;
    }

    // A tapped sprite button ("UI"), 2x2.
    static Transform Button(Transform parent, string name)
    {
        var go = Make.Sprite(parent, name, Vector3.zero);
        go.tag = "UI";
        go.AddComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
        return go.transform;
    }
}
