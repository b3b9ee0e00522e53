using System;
using System.Globalization;
using System.Xml;
using UnityEngine;
using Xunit;
using Phase = Level5Controller.GAMEPhase;

public class Level4And5Tests : GameTest
{
    /// <summary>
    /// Both drags start at x 640, the screen centre Tap also uses; Right pulls toward x 1200 and
    /// Left toward x 100.
    /// </summary>
    const string Right = "drag 640 200 1200 200 3", Left = "drag 640 200 100 200 3";

    // Runs the commands again and again until done (at most 200 rounds).
    static void Until(Func<bool> done, params string[] commands)
    {
        // done is checked before each round, so nothing is played if it already holds; the assert
        // fails on the 201st round.
        for (int i = 0; !done(); i++)
        {
            Assert.True(i < 200, "never came");
            Play(commands);
        }
    }

    // A tap on what stands at a world point, through the main camera as the scripts see it.
    static void Tap(Transform target)
    {
        Camera cam = Camera.main;
        Vector3 d = target.position - cam.transform.position;
        // Pixels per world unit on the z 0 plane. Half the screen height (360 px) spans distance *
        // tan(fov / 2), with fieldOfView vertical in degrees. Camera at z -10 with fov 60 gives
        // 360 / (10 * 0.577), about 62.4 px per unit. The target's own z is ignored.
        float k = 360f / (-cam.transform.position.z * MathF.Tan(cam.fieldOfView * MathF.PI / 360f));
        // Invariant culture keeps a '.' decimal point in the command text whatever the machine's
        // locale.
        Play(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", 640 + d.x * k, 360 + d.y * k));
    }

    [Fact]
    public void Level4GoblinLeadsNineScreensTheFairyHidesTwiceAndTheLevelClears()
    {
        ReturningPlayer(4);
        EnterLevel(4);
        var level = (Level4Controller)LevelManager._instance;
        Transform button = level.buttonTr[0];
        for (int i = 1; i <= 2; i++)
        {
            Until(() => button.gameObject.activeSelf, Right);
            // Looked up only once the button shows, right before its state is checked.
            var edge = level.touchTr.parent.Find("Edge_1").GetComponent<BoxCollider2D>();
            Play("wait 3");
            // The button comes every third screen: screen 3, then screen 6.
            Assert.Equal(3 * i, level.curScreen);
            Assert.Equal(Level4Controller.GAMEPHASE.hide, level.curPhase);
            // The edge collider stays solid until the button is tapped.
            Assert.False(edge.isTrigger);
            Tap(button);
            Assert.True(edge.isTrigger);
            Play("wait 5");
            // The button must be hidden again before the next round, so the next Until waits for
            // its next showing and not this one.
            Assert.False(button.gameObject.activeSelf);
        }
        // The clear is detected by the unlocked level reaching 5.
        Until(() => GameManager._instance.unlockedLevel == 5, Right);
        Assert.Equal(9, level.curScreen);
        Assert.InRange(FairyManager._instance.transform.position.x, 400f, 415f);
        Assert.StartsWith("scene 2 selectlevel", Play("wait 12"));
    }

    [Fact]
    public void Level5LeavesLightsFlowersAndFirefliesThenThankYouAndNoSixthLevel()
    {
        ReturningPlayer(5);
        EnterLevel(5);
        var level = (Level5Controller)LevelManager._instance;
        AudioClip voice = SoundsManager._instance.storyVoiceClips[0];
        Assert.Equal("3_0_0_goblinvoice", voice.name);
        // Clip length compared to 3 decimal places.
        Assert.Equal(55f, voice.length, 3);

        // The goblin gathers three leaves, then the fairy catches one: sweeps left and right.
        Until(() => level.curPhase == Phase.goblin_magic, Right, Left);
        Tap(level.buttonTr[2]);
        Play("wait 12");
        Assert.Equal(100f, Get<Light>("Level5/Screen_0/ColorfulLights/Light_0").intensity);

        // Two lights on screen 1, then two plants to bloom on screen 2: the fairy flies right into each, its button is tapped.
        for (int b = 0; b < 2; b++)
        {
            // b and i are read by the lambdas while Until runs, inside the same round of the loop.
            Until(() => level.curPhase == (b == 0 ? Phase.fairy_light : Phase.fairy_bloom), Right);
            for (int i = 0; i < 2; i++)
            {
                Until(() => level.buttonTr[b].gameObject.activeSelf, Right);
                Play("wait 1");
                Tap(level.buttonTr[b]);
                // Waits for the button to hide so the next Until does not catch this same showing.
                Until(() => !level.buttonTr[b].gameObject.activeSelf, "wait 1");
            }
        }
        Assert.True(Get<ParticleSystem>("Level5/Screen_0/Lights/Light").isStopped);

        // The goblin walks to 165 and puts them to sleep, then is led to the third plant.
        Until(() => level.curPhase == Phase.goblin_bloom, "wait 1");
        Until(() => level.buttonTr[1].gameObject.activeSelf, Right);
        Play("wait 1");
        float fairyY = FairyManager._instance.transform.position.y;
        Tap(level.buttonTr[1]);
        Play("wait 3");
        // Exact float equality: the tap must not move the fairy vertically at all.
        Assert.Equal(fairyY, FairyManager._instance.transform.position.y);

        // On screen 3 each firefly wanders by one tween at a time (never faster than 4 units a second), is tapped,
        // then they run with the fairy and the level clears.
        Transform flies = Player.Find("Level5/Screen_0/Fireflies").transform;
        // An enabled collider marks the fireflies as tappable.
        Until(() => flies.GetChild(0).GetComponent<Collider2D>().enabled, Right);
        for (int frame = 0; frame < 300; frame++)
        {
            float[] x = new float[flies.childCount];
            for (int i = 0; i < x.Length; i++) x[i] = flies.GetChild(i).position.x;
            Player.Wait(Player.FrameTime);
            // Positions are read before the frame and compared after it; a firefly driven by two
            // tweens at once would overshoot 0.14 units in a frame.
            for (int i = 0; i < x.Length; i++) Assert.InRange(flies.GetChild(i).position.x - x[i], -0.14f, 0.14f);
        }
        foreach (Transform fly in flies)
            if (fly.GetComponent<Collider2D>().enabled) Tap(fly);
        Play("wait 12");
        Assert.Equal(Phase.fairy_run, level.curPhase);
        foreach (Transform fly in flies)
            Assert.InRange(fly.position.x, FairyManager._instance.transform.position.x - 6f, FairyManager._instance.transform.position.x);

        Assert.StartsWith("scene 2 selectlevel", Play("wait 12"));
        Assert.True(Player.Find("Game/Loading/ThankYou").activeSelf);
        // Still 5 after the last level clears.
        Assert.Equal(5f, GameManager._instance.unlockedLevel);
        var data = new XmlDocument();
        data.Load(UnityHost.PersistentDataPath + "/GameData");
        // The same progress is written to the saved file.
        Assert.Equal("5", ((XmlElement)data.SelectSingleNode("GameData/GameProgress")).GetAttribute("UnlockedLevel"));
    }
}
