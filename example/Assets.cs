// The player's assets, as blank placeholders: every sound the scripts load is a silent clip, the mixer and the prefabs.
using UnityEngine;

static class Assets
{
    /// <summary>
    /// Samples per second for every silent clip; with ClipSeconds at 60, each clip holds (int)(60 ×
    /// 8000) = 480000 mono samples.
    /// </summary>
    public const int Frequency = 8000;
    public const float ClipSeconds = 60f;

    static readonly string[] Sounds =
    {
        "BGM_0", "BGM_1", "BGM_2", "BGM_3", "Nature_0_0", "Nature_0_1", "Notice", "SFX/ActionSFX_0", "SFX/ActionSFX_1",
        "Level1/Chapter1Start", "Level1/Chapter1End",
        "Level2/Chapter2Start", "Level2/Chapter2End", "Level2/FairyVoice_0_0", "Level2/FairyVoice_0_1", "Level2/FairyVoice_1_0", "Level2/FairyVoice_1_1",
        "Level3/Chapter3Start", "Level3/Chapter3End", "Level3/3_0_0", "Level3/3_1_0", "Level3/3_1_1", "Level3/GoblinVoice_0_0", "Level3/GoblinVoice_1_0",
        "Level4/Chapter4Start", "Level4/Chapter4End", "Level4/4_0_0", "Level4/4_1_0",
        "Level4/FairyVoice_0_0", "Level4/FairyVoice_0_1", "Level4/GoblinVoice_0_0", "Level4/GoblinVoice_0_1",
        "Level5/Chapter5Start", "Level5/Chapter5End",
    };

    public static void Register()
    {
        // The fixed list comes first, then the numbered series: Level1/1_0_0 to 1_19_0,
        // Level2/2_0_0 to 2_4_0 and Level5/5_0_0 to 5_7_0, 33 more paths in all.
        foreach (var name in Sounds) Sound(name);
        for (int i = 0; i < 20; i++) Sound("Level1/1_" + i + "_0");
        for (int i = 0; i < 5; i++) Sound("Level2/2_" + i + "_0");
        for (int i = 0; i < 8; i++) Sound("Level5/5_" + i + "_0");
        UnityHost.RegisterAsset("Sounds/SFX/BGM", new UnityEngine.Audio.AudioMixer());
        Prefabs.Register();
    }

    public static AudioClip Silent(string name)
    {
        return AudioClip.Create(name, (int)(ClipSeconds * Frequency), 1, Frequency, false);
    }

    static void Sound(string path)
    {
        // The clip takes the last path segment as its name, so "SFX/ActionSFX_0" gives
        // "ActionSFX_0"; with no slash, LastIndexOf gives -1 and Substring(0) keeps the whole
        // path, as for "BGM_0".
        UnityHost.RegisterAsset("Sounds/" + path, Silent(path.Substring(path.LastIndexOf('/') + 1)));
    }
}
