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
    }
}
