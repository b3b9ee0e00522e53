using UnityEngine;
using Xunit;

public class Level7Tests : GameTest
{
    // Level 7 from `open 9`: the fairy (in control) lights two lights and blooms two plants through her buttons while the
    // goblin's AI collects five leaves (GoblinLight 2^5) and presses its magic button; then both cross to the next screen.
    [Fact]
    public void FairyAndGoblinPhasesAdvanceToTheNextScreen()
    {
        Play("wait 17", "click UI/Curtain/Left", "wait 3", "open 9", "wait 17");
        var level = (Level7Controller)LevelManager._instance;
        Transform fairy = FairyManager._instance.transform, goblin = GoblinManager._instance.transform;
        Assert.Equal(7, level.curLevel);
        Assert.Equal(1, level.curScreen);
        // Each of the two cameras follows its own character, within half a unit.
        Assert.InRange(level.cameraTr[0].position.x - fairy.position.x, -0.5f, 0.5f);
        Assert.InRange(level.cameraTr[1].position.x - goblin.position.x, -0.5f, 0.5f);

        // Created before the leaves are gathered so every frame's intensity is seen; the final
        // value alone would miss a peak that later falls.
        var peak = new GameObject("Peak").AddComponent<Peak>();
        peak.light = Get<Light>("Level7/Environment_Goblin/Goblin/GoblinLight");
        var light = Get<Light>("Level7/Environment_Fairy/Screen_0/Lights/Light_0/PointLight");
        Play("drag 640 200 1000 200 3", "tap 698 201", "wait 4.5");
        Assert.Equal(2f, light.intensity, 2);
        var plant = Get<SpriteRenderer>("Level7/Environment_Fairy/Screen_0/Plants/Plant_0").material;
        Play("drag 640 200 1000 200 2", "wait 1", "tap 698 201", "wait 9", "drag 640 200 280 200 2", "wait 1", "tap 582 201", "wait 4.5");
        // 165 / 255 is about 0.647, compared to 2 decimal places.
        Assert.Equal(165f / 255f, plant.color.g, 2);
        Play("drag 640 200 280 200 2", "wait 1", "tap 582 201");

        // At most 150 one-second waits, stopping as soon as the screen changes.
        for (int i = 0; i < 150 && level.curScreen == 1; i++) Play("wait 1");
        // 2^5 = 32 for five leaves, compared to 0 decimal places.
        Assert.Equal(32f, peak.max, 0);
        // A leaf back in the pool keeps no tween that its next fall would resume.
        foreach (Transform leaf in Player.Find("Level7/Environment_Goblin/LeaveObjectPool").transform)
            Assert.False(DG.Tweening.DOTween.IsTweening(leaf));
        Assert.Equal(2, level.curScreen);
        Assert.Equal(45f, level.cameraTr[1].GetComponent<Camera>().fieldOfView, 1);
        Assert.True(Player.Find("Level7/Environment_Goblin/Screen_1").activeSelf);
        Assert.False(Player.Find("Level7/Environment_Fairy/Screen_0").activeSelf);
        Assert.InRange(fairy.position.x, 88f, 95f);
        Assert.InRange(goblin.position.x, 88f, 95f);
    }

    // Level 7 points the black mask at its own Mask and hides the main camera; the level select and a level after it
    // must take back the UICamera's Mask and the main camera.
    [Fact]
    public void MenuBackFromLevel7ReachesTheLevelSelectAndLevel1()
    {
        Play("wait 17", "click UI/Curtain/Left", "wait 3", "open 9", "wait 17", "click UI/Menu", "wait 1");
        Assert.Equal("scene 2 selectlevel", Play("click UI/Back", "wait 20"));
        Assert.StartsWith("scene 3 play", Play("wait 20", "click UI/Curtain/Left", "wait 3", "click UI/Level/Level_1", "wait 1", "click UI/Play", "wait 13"));
    }

    // The goblin's light at its brightest, read each frame.
    class Peak : MonoBehaviour
    {
        public Light light;
        public float max;
        /// <summary>
        /// max starts at 0, so only non-negative intensities raise it.
        /// </summary>
        void Update() { max = Mathf.Max(max, light.intensity); }
    }
}
