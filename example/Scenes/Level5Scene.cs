// Scene 7, level 5: Level5Controller, ColorfulLightsConfig and FlowerBloom on the root. Screen k spans x = 65 k - 5 ..
// 65 k + 60 (Borders): leaves fall on screen 0, the lights stand on screen 1, the plants on screen 2 (the third one the
// goblin's, beyond where he stops at 165) and the fireflies wander on screen 3. Everything lies low, within the
// fairy's reach (y 0..6.5) and the goblin's.
using System.Linq;
using UnityEngine;

static class Level5Scene
{
    public static void Build()
    {
        var root = Make.Root("Level5", typeof(Level5Controller), typeof(ColorfulLightsConfig), typeof(FlowerBloom));
        var level = root.GetComponent<Level5Controller>();
        Transform tr = root.transform;

        // Made before the characters: a tap on a button wins over a character's collider behind it.
        level.buttonTr = new[] { "LightButton", "BloomButton", "MagicButton" }.Select(n => LevelParts.Button(tr, n).transform).ToArray();
        level.cameraColor = LevelParts.CameraColors();
        LevelParts.Borders(tr, Vector3.zero, -5f, 60f);
        foreach (var name in new[] { "FMagicEffect", "GMagicEffect", "BloomEffect" }) Make.Node(tr, name, typeof(ParticleSystem));
        Make.Node(tr, "LeaveObjectPool");
        var marks = Make.Node(tr, "FlowerMark").transform;
        for (int i = 0; i < 3; i++) Make.Node(marks, "Mark_" + i, typeof(ParticleSystem));

        var screen = Make.Node(tr, "Screen_0").transform;
        Make.Node(screen, "Leaves");
        var lights = Make.Node(screen, "Lights").transform;
        foreach (float x in new[] { 82f, 100f })
            LevelParts.Trigger(lights, "Light", new Vector3(x, 2.5f, 0f), 1.5f).AddComponent<ParticleSystem>();
        var plants = Make.Node(screen, "Plants").transform;
        foreach (float x in new[] { 145f, 158f, 175f })
        {
            var plant = LevelParts.Trigger(plants, "Plant", new Vector3(x, 2.5f, 0f), 1.5f).transform;
            for (int f = 0; f < 3; f++) Make.Node(plant, "Flower_" + f, typeof(MeshRenderer));
        }
        var fireflies = Make.Node(screen, "Fireflies").transform;
        for (int i = 0; i < 3; i++)
        {
            var fly = Make.Node(fireflies, "Firefly", new Vector3(195f + 10f * i, 5f, -1f), typeof(CircleCollider2D));
            fly.tag = "UI";
            fly.GetComponent<CircleCollider2D>().radius = 3f;
            Make.Node(fly.transform, "Glow", typeof(ParticleSystem));
        }
        var particles = Make.Node(screen, "Particles").transform;
        for (int i = 0; i < 2; i++) Make.Node(particles, "Particle_" + i, typeof(ParticleSystem));
        var colorful = Make.Node(screen, "ColorfulLights").transform;
        for (int i = 0; i < 4; i++) Make.Node(colorful, "Light_" + i, new Vector3(20f * i, 10f, 0f), typeof(Light));

        Characters.Fairy(tr, typeof(FairyL2Movement), new Vector3(-20f, 5f, 0f));
        Characters.Goblin(tr, typeof(GoblinL3Movement), new Vector3(10f, 1.5f, 0f));
    }
}
