/*
 * Plays levels 2 and 3 through fixed screen-pixel command scripts and waits, instead of computing
 * points from the scene. After each stage the tests check light intensities, phases, saved
 * progress and the level-2 music split. Positions and timings are read straight from the command
 * strings, so they depend on the camera framing and pace of these levels.
 */
using UnityEngine;
using Xunit;

public class Level2And3Tests : GameTest
{
    // Drag from the fairy to the right until it meets the next light or plant, then tap the button that shows over it.
    static readonly string[] LightOne = { "drag 640 157 1000 157 6", "tap 718 309", "wait 5" };
    /// <summary>
    /// The same slide as `LightOne`, but it taps lower and waits 8 seconds instead of 5.
    /// </summary>
    static readonly string[] BloomOne = { "drag 640 157 1000 157 6", "tap 712 396", "wait 8" };

    [Fact]
    public void Level2PlaysFromLoadToLevelClear()
    {
        ReturningPlayer(2);
        EnterLevel(2);
        var level = (Level2Controller)LevelManager._instance;
        Play("wait 8");
        Play(LightOne);
        // One light alone leaves this light off; only after the second light and a 40-second wait
        // is it expected at intensity 8.
        Assert.Equal(0f, Get<Light>("Level2/Screen_0/ColorfulLights/Light_5").intensity);
        Play(LightOne);
        Play("wait 40");
        Assert.Equal(8f, Get<Light>("Level2/Screen_0/ColorfulLights/Light_5").intensity);
        Assert.Equal(8f, Get<Light>("Level2/Screen_1/ColorfulLights/Light_3").intensity);
        Assert.Equal(Level2Controller.GAMEPhase.blooming, level.curPhase);

        Play(BloomOne);
        var flower = Get<MeshRenderer>("Level2/Screen_1/Plants/Plant_0/Flower_2").material;
        Assert.NotEqual(new Vector2(0.375f, 0.75f), flower.GetTextureOffset("_MainTex"));
        Play(BloomOne);
        Play("wait 25");
        Assert.Equal(Level2Controller.GAMEPhase.lighting, level.curPhase);
        // After the blooms, the phase returns to `lighting` and the fairy has reached x 188, to
        // one decimal place.
        Assert.Equal(188f, FairyManager._instance.transform.position.x, 1);

        Play(LightOne);
        Play(LightOne);
        Play("wait 40");
        Play(BloomOne);
        Play(BloomOne);
        Assert.Equal(12f, Get<Light>("Level2/Screen_3/ColorfulLights/Light_8").intensity);
        // Uses `Equal`, not `StartsWith`, so the returned state must be exactly the level select
        // text.
        Assert.Equal("scene 2 selectlevel", Play("wait 30"));
        Assert.Equal(3f, GameManager._instance.unlockedLevel);
    }

    [Fact]
    public void Level2BgmIsSplitAndCrossFades()
    {
        ReturningPlayer(2);
        EnterLevel(2);
        var sounds = SoundsManager._instance;
        // The two clips are compared to 3 decimals: 25.5 and 21.5 seconds.
        Assert.Equal(25.5f, sounds.levelBGM_01.clip.length, 3);
        Assert.Equal(21.5f, sounds.levelBGM_02.clip.length, 3);
        Assert.Equal("BGM_1_1", sounds.levelBGM_01.clip.name);
        Assert.True(sounds.levelBGM.isPlaying);
        Assert.False(sounds.levelBGM_01.isPlaying);

        Play("wait 14");
        Assert.False(sounds.levelBGM.isPlaying);
        Assert.True(sounds.levelBGM_01.isPlaying);
        // After 14 seconds the first part is playing and is held in `preBGM` as the same
        // `AudioSource` object, not a copy.
        Assert.Same(sounds.levelBGM_01, sounds.preBGM);
    }

    [Fact]
    public void Level3PlaysFromLoadToLevelClear()
    {
        ReturningPlayer(3);
        EnterLevel(3);
        var level = (Level3Controller)LevelManager._instance;
        Play("wait 47");
        Assert.Equal(Level3Controller.GAMEPhase.magic, level.curPhase);
        Assert.True(Get<ParticleSystem>("Level3/Goblin/Goblin/CollectEffect").isPlaying);
        // Leaves are counted across the pool and screen 3 together, so 20 must hold wherever each
        // leaf currently sits.
        Assert.Equal(20, Player.Find("Level3/LeaveObjectPool").transform.childCount + Player.Find("Level3/Screen_3/Leaves").transform.childCount);

        // The magic button over the goblin, then a drag to the left: the goblin walks to the next screen.
        Play("tap 647 318", "wait 22");
        // The goblin stops 5 units short of the right end of its move range.
        Assert.Equal(GoblinManager._instance.transform.position.x + 5f, GoblinManager._instance.goblinMoveRange[1].x, 3);
        Assert.Equal(12f, Get<Light>("Level3/Screen_3/ColorfulLights/Light_8").intensity);
        Play("drag 650 157 100 157 12");
        Assert.Equal(Level3Controller.GAMEPhase.collect, level.curPhase);
        Assert.Equal(1, level.curScreen);

        // Each following screen repeats the same sequence: a wait, the magic button tap (its x
        // varies per screen), a wait, and the slide left.
        Play("wait 40", "tap 563 318", "wait 22", "drag 650 157 100 157 12");
        Play("wait 40", "tap 546 318", "wait 22", "drag 650 157 100 157 12");
        Play("wait 40", "tap 546 318");
        Assert.Equal("scene 2 selectlevel", Play("wait 30"));
        Assert.Equal(4f, GameManager._instance.unlockedLevel);
    }
}
