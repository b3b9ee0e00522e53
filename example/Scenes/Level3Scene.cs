// Scene 5 (Level3Controller): the goblin starts right of Screen_3 and goes left screen by screen, collecting three falling
// leaves and casting its magic on each. Borders span x = -4..16 around each screen so that the leaves fall at x = 6,
// where the goblin stops, and sweep x = 1..6 while they come down.
using UnityEngine;

static class Level3Scene
{
    public static void Build()
    {
        var root = Make.Root("Level3", typeof(Level3Controller), typeof(ColorfulLightsConfig));
        var level = root.GetComponent<Level3Controller>();
        Transform tr = root.transform;

        var goblin = Characters.Goblin(tr, typeof(GoblinL3Movement), new Vector3(345f, 0f, 0f));
        level.buttonTr = new[] { LevelParts.Button(goblin.transform, "MagicButton", false).transform };
        level.cameraColor = LevelParts.CameraColors();
        LevelParts.Borders(tr, new Vector3(300f, 0f, 0f), -4f, 16f);
        Make.Node(tr, "GMagicEffect", typeof(ParticleSystem));
        Make.Node(tr, "LeaveObjectPool");
        Make.Node(tr, "Cave", new Vector3(345f, 0f, 0f));
        for (int i = 0; i < 4; i++) Make.Node(LevelParts.Screen(tr, i), "Leaves");
    }
}
