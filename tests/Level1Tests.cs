/*
 * Plays Level 1 through tap and drag commands sent to the game with `Play`, and checks the game's
 * singletons after each step. Before sending, world points are turned into screen pixels through
 * the main camera. `Until` repeats an action, or a half-second wait, until a condition holds. The
 * staged helpers `Begin`, `ShowLightButton`, `ShowBloomButton` and `ToGoblinLeaves` each call the
 * one before. Each fact therefore enters the level afresh and replays every earlier stage before
 * checking its own.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Phase = Level1Controller.GAMEPhase;

// Level 1 (scene 3) played from the level select, through the example's scene and the game's own handlers.
public class Level1Tests : GameTest
{
    /// <summary>
    /// Each of these properties reads the singleton again on every access, so it follows the
    /// instance alive after a scene load; the cast throws `InvalidCastException` if the loaded
    /// level is not a `Level1Controller`.
    /// </summary>
    static Level1Controller Level => (Level1Controller)LevelManager._instance;
    static FairyManager Fairy => FairyManager._instance;
    static GoblinManager Goblin => GoblinManager._instance;
    static Transform Cam => GameSceneManager._instance.mainCameraTr;
    static Transform Find(string path) => Player.Find("Level1/" + path).transform;

    static Vector3 OnScreen(Vector3 world) => Player.OnScreen(Cam.GetComponent<Camera>(), world);

    static void Tap(Vector3 world)
    {
        Vector3 p = OnScreen(world);
        // Invariant culture keeps a dot as the decimal separator on any machine locale, and `0.#`
        // rounds to one decimal, so a point at 640.27, 300 is sent as "tap 640.3 300".
        Play(string.Format(CultureInfo.InvariantCulture, "tap {0:0.#} {1:0.#}", p.x, p.y));
    }

    // A held touch that slides 20 pixels onto the point (the game moves the characters on a slide, "Slide To Move").
    static void Drag(Vector3 screen, float seconds)
    {
        // Format item {1} is used for both y values, so the slide is horizontal: a target of 700,
        // 300 held for 1 second becomes "drag 680 300 700 300 1".
        Play(string.Format(CultureInfo.InvariantCulture, "drag {0:0.#} {1:0.#} {2:0.#} {1:0.#} {3}", screen.x - 20f, screen.y, screen.x, seconds));
    }

    /// <summary>
    /// The condition is tested before the first action, so an already-true condition sends nothing;
    /// each round runs `act`, or waits 0.5 seconds when no action is given, and the assertion fails
    /// on the 300th round and names the phase reached.
    /// </summary>
    static void Until(Func<bool> done, Action act = null)
    {
        for (int i = 0; !done(); i++)
        {
            Assert.True(i < 300, "timed out in " + Level.curPhase);
            if (act != null) act(); else Player.Wait(0.5f);
        }
    }

    /// <summary>
    /// Both tests must pass, so an active button whose collider is still disabled does not count as
    /// shown yet.
    /// </summary>
    static bool Shown(string path) => Find(path).gameObject.activeInHierarchy && Find(path).GetComponent<Collider2D>().enabled;

    /// <summary>
    /// Taps at most one child: the first, in child order, that is active, has its collider enabled
    /// and lies strictly inside 1280 by 720 pixels; when none qualifies it waits half a second, so
    /// a calling `Until` still lets game time run.
    /// </summary>
    static void TapOneOnScreen(string path)
    {
        foreach (Transform t in Find(path))
        {
            Vector3 p = OnScreen(t.position);
            if (t.gameObject.activeSelf && t.GetComponent<Collider2D>().enabled && p.x > 0 && p.x < 1280 && p.y > 0 && p.y < 720) { Tap(t.position); return; }
        }
        Player.Wait(0.5f);
    }

    // The playthrough, each stage from the one before.
    static void Begin()
    {
        EnterLevel(1);
        Play("click Skip/Skip");
        // `Skip` is clicked right away; the loop then waits for `fairy_move`, the first phase that
        // takes input.
        Until(() => Level.curPhase == Phase.fairy_move);
    }

    static void ShowLightButton()
    {
        Begin();
        // The target is recomputed each round from the fairy's current position, so it keeps
        // sliding 8 units ahead of her until the phase changes.
        Until(() => Level.curPhase == Phase.fairy_light, () => Drag(OnScreen(Fairy.transform.position + new Vector3(8f, 0f, 0f)), 1f));
        Until(() => Shown("LightButton"), () => Drag(OnScreen(Find("Map_0/Screen_0/Lights/LightDot").position), 1f));
    }

    static void ShowBloomButton()
    {
        ShowLightButton();
        Tap(Find("LightButton").position);
        Until(() => Level.curPhase == Phase.fairy_bloom);
        Until(() => Shown("BloomButton"), () => Drag(OnScreen(Find("Map_0/Screen_1/Plants/Flowers_0").position), 1f));
        // Ends on the tap, so callers start while the bloom it triggers is still running.
        Tap(Find("BloomButton").position);
    }

    static void ToGoblinLeaves()
    {
        ShowBloomButton();
        Until(() => Level.curPhase == Phase.fairy_run);
        // The height is fixed once, while x follows the fairy each round, so every drag pulls her
        // vertically toward a point 9 units above `Map_1/Lights`.
        float lights = Find("Map_1/Lights").position.y + 9f;
        Until(() => Level.curPhase == Phase.fairy_bridge, () => Drag(OnScreen(new Vector3(Fairy.transform.position.x, lights, 0f)), 2f));
        // This point is already in screen pixels, so it is not converted through `OnScreen`.
        Until(() => Level.curPhase == Phase.fairy_bubble, () => Drag(new Vector3(1200f, 360f, 0f), 2f));
        Until(() => Level.curPhase == Phase.goblin_leaf, () => TapOneOnScreen("Map_2/Bubbles"));
    }

    [Fact]
    public void LevelOneLoadsAndItsFirstPhaseRuns()
    {
        EnterLevel(1);
        Assert.Equal(1, Level.curLevel);
        Assert.Equal(GameManager.GAMEProcess.play, GameManager._instance.curProcess);
        Assert.Equal(new Vector3(-35f, 10f, 0f), Fairy.startPos);
        Assert.False(Fairy.gameObject.activeSelf);
        Assert.Equal("Chapter1Start", SoundsManager._instance.narratorVoice.clip.name);
        Assert.True(SoundsManager._instance.narratorVoice.isPlaying);
        Assert.False(GameSceneManager._instance.maskTr.gameObject.activeSelf);
        Assert.True(Level.canPlay);
        // Checked before any time passes, right after the level loads.
        Assert.Equal(Phase.fairy_level2, Level.nextPhase);
        Until(() => Level.curPhase == Phase.fairy_move);
        Assert.True(Fairy.gameObject.activeSelf && Fairy.canPlay && Fairy.canMove);
    }

    [Fact]
    public void TheFairyMovesToAHeldTapAndFallsOnRelease()
    {
        Begin();
        Vector3 from = Fairy.transform.position;
        Drag(OnScreen(from + new Vector3(6f, 6f, 0f)), 1f);
        Assert.True(Fairy.transform.position.x > from.x + 1.5f && Fairy.transform.position.y > from.y + 1.5f);
        // The held target's y is expected to equal the first entry of `fairyMoveRange`, not the
        // point dragged to.
        Assert.Equal(Fairy.fairyMoveRange[0].y, Fairy.moveTarget.y);
        float y = Fairy.transform.position.y;
        Play("wait 1");
        Assert.True(Fairy.transform.position.y < y - 2f);
    }

    // The run's hint ("Slide Up And Down") gives way only after the fairy has moved 5 units, not for a short hold.
    [Fact]
    public void TheRunHintStaysUntilTheFairyHasMovedFiveUnits()
    {
        ShowBloomButton();
        Until(() => Level.curPhase == Phase.fairy_run);
        // A 0.5-unit drag held for 2 seconds is too short a move to clear the hint.
        Drag(OnScreen(Fairy.transform.position + new Vector3(0f, 0.5f, 0f)), 2f);
        Assert.Equal("Slide Up And Down", Level.guideTr.Find("Text").GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void TheGoblinMovesAndJumps()
    {
        ToGoblinLeaves();
        Vector3 from = Goblin.transform.position;
        Drag(OnScreen(from - new Vector3(10f, 0f, 0f)), 1.5f);
        Assert.True(Goblin.transform.position.x < from.x - 2f);
        Assert.Equal(from.y, Goblin.transform.position.y);
        Tap(Goblin.transform.position + new Vector3(0f, 8f, 0f));
        Assert.True(Goblin.isJumping);
        Play("wait 0.5");
        // Compared to 3 decimal places: after half a second the goblin is 3 units above where it
        // started.
        Assert.Equal(from.y + 3f, Goblin.transform.position.y, 3);
    }

    [Fact]
    public void TheCameraStaysInsideTheBorders()
    {
        Begin();
        Until(() => Level.curPhase == Phase.fairy_light, () => Drag(OnScreen(Fairy.transform.position + new Vector3(-8f, 0f, 0f)), 1f));
        // A hold near the left screen edge for 6 seconds pushes the fairy as far left as she can
        // go.
        Drag(new Vector3(30f, 360f, 0f), 6f);
        Transform borders = Find("Map_0/Borders");
        Assert.True(Fairy.transform.position.x < borders.Find("Left").position.x + 7f);
        // Camera x must sit 10 units right of the left border, to one decimal place, even though
        // the fairy is within 7 units of that border.
        Assert.Equal(borders.Find("Left").position.x + 10f, Cam.position.x, 1);
        Assert.InRange(Cam.position.y, borders.Find("Bottom").position.y + 7f, borders.Find("Top").position.y - 5f);
    }

    [Fact]
    public void ATapOnAUIColliderReachesClickOnButtonAndATapElsewhereMovesThePointEffect()
    {
        ShowLightButton();
        // Both positions are taken before the taps, so later changes can be compared against them.
        Vector3 orb = Find("Map_0/Screen_0/Lights/LightDot").position, effect = GameSceneManager._instance.pointEffectTr.position;
        Tap(Fairy.transform.position + new Vector3(0.5f, 0.5f, 0f));
        Assert.Equal("Fairy", Level.hit.collider.name);
        Assert.NotEqual(effect, GameSceneManager._instance.pointEffectTr.position);
        // The point effect moves to `Level.realPos`, the world point of the last tap.
        Assert.Equal(Level.realPos, GameSceneManager._instance.pointEffectTr.position);
        Tap(Find("LightButton").position);
        Assert.False(Find("LightButton").GetComponent<Collider2D>().enabled);
        Assert.Equal(orb.x, Find("FMagicEffect").position.x);
        Assert.Equal(orb.y, Find("FMagicEffect").position.y);
        Assert.True(Find("FMagicEffect").GetComponent<ParticleSystem>().isPlaying);
    }

    [Fact]
    public void TheLightButtonLightsTheForest()
    {
        ShowLightButton();
        Tap(Find("LightButton").position);
        Until(() => Level.curPhase == Phase.fairy_bloom);
        var config = Level.GetComponent<ColorfulLightsConfig>();
        for (int screen = 0; screen < 2; screen++)
        {
            // Called for each screen just before the `lightColor` array is read and compared with
            // the intensities of that screen's `ColorfulLights` children, in child order.
            config.GetLightsColor(2, screen);
            float[] lit = Find("Map_0/Screen_" + screen + "/ColorfulLights").Cast<Transform>().Select(t => t.GetComponent<Light>().intensity).ToArray();
            Assert.Equal(config.lightColor, lit);
        }
    }

    [Fact]
    public void TheFlowersBloom()
    {
        ShowBloomButton();
        Until(() => Level.nextPhase == Phase.fairy_level4);
        Transform flowers = Find("Map_0/Screen_1/Plants/Flowers_0");
        var bloomed = Find("Map_0").GetComponent<FlowerBloom>().FLOWERMANAGER.Values.Where(f => f.finish_bloom).ToList();
        // Exactly three flower entries are finished, and every one must belong to `Flowers_0`.
        Assert.Equal(3, bloomed.Count);
        Assert.All(bloomed, f => Assert.Equal(flowers, f.go.transform.parent));
        Assert.NotEqual(new Vector2(3f / 8f, 6f / 8f), flowers.GetChild(0).GetComponent<MeshRenderer>().material.GetTextureOffset("_MainTex"));
    }

    [Fact]
    public void LevelClearUnlocksAndSavesTheNextLevelAndReturnsToTheLevelSelect()
    {
        ToGoblinLeaves();
        Until(() => Shown("Goblin/MagicButton"));
        Tap(Find("Goblin/MagicButton").position);
        Until(() => Level.curPhase == Phase.goblin_run);
        Tap(Goblin.transform.position + new Vector3(0f, 8f, 0f));
        Until(() => Level.curPhase == Phase.goblin_bridge);
        Until(() => Level.curPhase == Phase.goblin_firefly, () => Drag(new Vector3(40f, 360f, 0f), 2f));
        // Keeps tapping one on-screen firefly per round until the game records level 2 as
        // unlocked.
        Until(() => GameManager._instance.unlockedLevel == 2, () => TapOneOnScreen("Map_2/Fireflies"));
        Assert.Contains("UnlockedLevel=\"2\"", File.ReadAllText(UnityHost.PersistentDataPath + "/GameData"));
        // `Play` returns the scene state, so after 9 seconds the game is still in scene 3 before
        // it returns to the level select.
        Assert.StartsWith("scene 3 play", Play("wait 9"));
        Assert.StartsWith("scene 2 selectlevel", Play("wait 3", "click UI/Curtain/Left", "wait 3"));
        Assert.True(Get<UnityEngine.UI.Button>("UI/Level/Level_2").interactable);
    }

    // Clearing an earlier level again keeps the levels already unlocked.
    [Fact]
    public void ReplayingAnEarlierLevelKeepsTheProgress()
    {
        // Progress starts at 4, so clearing level 1 directly through `LevelClear` must not lower
        // `unlockedLevel` to 2.
        ReturningPlayer(4);
        EnterLevel(1);
        GameSceneManager._instance.LevelClear();
        Assert.StartsWith("scene 2 selectlevel", Play("wait 12", "click UI/Curtain/Left", "wait 3"));
        Assert.Equal(4f, GameManager._instance.unlockedLevel);
        Assert.True(Get<UnityEngine.UI.Button>("UI/Level/Level_4").interactable);
    }
}
