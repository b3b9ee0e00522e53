/*
 * Checks the title screen, the level select and its two modes, the menu, and the option window.
 * Each test sends commands through `Play` and reads UI objects by path. Most tests start with
 * "wait 17", a fixed wait expected to reach the level select. The last test calls `Player.Run`
 * directly to read the error text of bad commands.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void TitleFadesInThenTheLevelSelectOpensItsCurtain()
    {
        // Console output is redirected so that the loading message can be searched; the `finally`
        // puts the original writer back even if `Play` throws.
        var output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try { Play("wait 6"); }
        finally { Console.SetOut(console); }
        Assert.Contains("Start Loading Scene 1", output.ToString());
        // After 6 seconds the title's alpha is expected partway through its fade, strictly between
        // 0.1 and 0.9.
        Assert.InRange(Get<SpriteRenderer>("BG/Title_0").color.a, 0.1f, 0.9f);

        // The extra 11 seconds bring the total to 17, the wait the other tests use to reach the
        // level select.
        Assert.Equal("scene 2 selectlevel", Play("wait 11"));
        Assert.Equal(-53f, Player.Find("UI/Curtain/Left").transform.position.x, 3);
        Assert.True(Get<Button>("UI/Curtain/Left").interactable);
        Assert.True(Get<AudioSource>("Sounds/DefaultBGM").isPlaying);
    }

    [Fact]
    public void GameModeUnlocksButtonsByProgressShowsTheSummaryAndPlays()
    {
        Play("wait 17", "click UI/Curtain/Left", "wait 3");
        Assert.Equal(1f, Get<Image>("UI/ChooseMode").color.a);
        Assert.True(Get<Button>("UI/Level/Level_1").interactable);
        Assert.False(Get<Button>("UI/Level/Level_2").interactable);

        Play("click UI/Level/Level_1", "wait 1");
        Assert.StartsWith("THE WORLD", Get<Text>("UI/StoryBoard/Story/Text").text);
        // After being chosen, the Level_1 button is no longer interactable.
        Assert.False(Get<Button>("UI/Level/Level_1").interactable);
        Assert.StartsWith("scene 3", Play("click UI/Play"));
    }

    [Fact]
    public void StoryModeShowsAChapterScrollsItAndSwitchesModes()
    {
        Play("wait 17", "click UI/Curtain/Right", "wait 3", "click UI/Story/Chapter_2", "wait 1");
        // A `StoryText` built directly supplies the expected chapter-2 text and scroll length to
        // compare with what the UI shows.
        var chapter = new StoryText();
        chapter.Ch2();
        Assert.Equal(chapter.text, Get<Text>("UI/StoryBoard/Story/Text").text);
        Assert.Equal(chapter.endPosY, Get<Slider>("UI/Slider/Slider").maxValue);

        Play("slide UI/Slider/Slider 300");
        // The slider value maps one to one to the story's local y: 300 moves it to 300.
        Assert.Equal(300f, Player.Find("UI/StoryBoard/Story").transform.localPosition.y);

        Play("click UI/ChooseMode", "wait 3");
        Assert.True(Player.Find("UI/Level").activeSelf);
        Assert.False(Player.Find("UI/Story").activeSelf);
        Assert.Equal("Story Mode", Get<Text>("UI/ChooseMode/Text").text);
    }

    [Fact]
    public void MenuShowsAndHidesItsButtonsAndExitQuits()
    {
        Play("wait 17", "click UI/Curtain/Left", "wait 3", "click UI/Menu", "wait 1");
        Assert.True(Player.Find("UI/Exit").activeSelf);
        Assert.True(Player.Find("UI/Setting").activeSelf);
        Assert.False(Player.Find("UI/Back").activeSelf);

        Play("click UI/Menu", "wait 1");
        Assert.False(Player.Find("UI/Exit").activeSelf);

        Play("click UI/Menu", "wait 1", "click UI/Exit");
        Assert.True(UnityHost.QuitCalled);
    }

    [Fact]
    public void MenuInALevelShowsBackToTheLevelSelect()
    {
        EnterLevel(1);
        Play("click UI/Menu", "wait 1");
        Assert.True(Player.Find("UI/Back").activeSelf);
        Assert.False(Player.Find("UI/Exit").activeSelf);
        Assert.Equal("scene 2 selectlevel", Play("click UI/Back", "wait 2"));
    }

    [Fact]
    public void OptionWindowPausesShowsItsPagesSavesTheVolumeAndCloses()
    {
        Play("wait 17", "click UI/Curtain/Left", "wait 3", "click UI/Menu", "wait 1", "click UI/Setting", "wait 2");
        // While the window is open, the time scale is 0 and the BGM mixer's low-pass cutoff is
        // 500; closing the window restores 1 and 22000.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(0f, Player.Find("OptionWindow").transform.position.y, 3);
        var mixer = (UnityEngine.Audio.AudioMixer)Resources.Load("Sounds/SFX/BGM");
        Assert.True(mixer.GetFloat("_cutofflowpass", out float cutoff) && cutoff == 500f);

        Play("click OptionWindow/Policy", "wait 1");
        Assert.True(Player.Find("OptionWindow/BGBox/Mask/Policy").activeSelf);
        Assert.False(Player.Find("OptionWindow/BGBox/Mask/Setting").activeSelf);
        Assert.Equal(47000f, Get<Slider>("OptionWindow/BGBox/Slider").maxValue);
        Play("slide OptionWindow/BGBox/Slider 1000");
        Assert.Equal(1000f, Player.Find("OptionWindow/BGBox/Mask/Policy/Text").transform.localPosition.y);
        Play("click OptionWindow/Agreement", "wait 1");
        Assert.Equal(42300f, Get<Slider>("OptionWindow/BGBox/Slider").maxValue);

        // A page shown again while it still fades out stays shown.
        Play("click OptionWindow/Setting", "click OptionWindow/Agreement", "wait 1");
        Assert.True(Player.Find("OptionWindow/BGBox/Mask/Agreement").activeSelf);
        Play("click OptionWindow/Setting", "wait 1", "slide OptionWindow/BGBox/Mask/Setting/Volume 0.5");
        Assert.Equal(0.5f, AudioListener.volume);
        // The slider change is written to the saved file as well as to `AudioListener.volume`.
        Assert.Contains("Volume=\"0.5\"", File.ReadAllText(UnityHost.PersistentDataPath + "/GameData"));

        Play("click OptionWindow/Back", "wait 2");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(200f, Player.Find("OptionWindow").transform.position.y, 3);
        Assert.True(mixer.GetFloat("_cutofflowpass", out cutoff) && cutoff == 22000f);
    }

    [Fact]
    public void ACommandWithoutItsArgumentOrWithNoSuchObjectIsReported()
    {
        Play("wait 1");
        // A missing argument, an unknown object path and an unreadable number each give back text
        // starting with "error: ".
        Assert.StartsWith("error: ", Player.Run("wait"));
        Assert.StartsWith("error: no object at UI/Nothing", Player.Run("click UI/Nothing"));
        Assert.StartsWith("error: ", Player.Run("wait soon"));
    }
}
