/*
 * Creates `GameManager` components directly and checks the `GameData` XML file in the persistent
 * data path. The first start writes a volume of 1 and unlocked level 1. Each new manager reads the
 * file back, so saved values outlive the instance that wrote them.
 */
using System.IO;
using System.Xml;
using UnityEngine;
using Xunit;

public class SavedDataTests : GameTest
{
    [Fact]
    public void GameDataIsCreatedOnFirstStartAndReadBack()
    {
        var manager = new GameObject("Game").AddComponent<GameManager>();
        string file = UnityHost.PersistentDataPath + "/GameData";
        var xml = new XmlDocument();
        xml.Load(file);
        Assert.Equal("1", ((XmlElement)xml.SelectSingleNode("GameData/Sounds")).GetAttribute("Volume"));
        Assert.Equal("1", ((XmlElement)xml.SelectSingleNode("GameData/GameProgress")).GetAttribute("UnlockedLevel"));
        Assert.Equal(1f, manager.soundsVolume);
        Assert.Equal(1f, manager.unlockedLevel);

        manager.UpdateGameData("GameProgress", "3");
        Assert.Equal(3f, new GameObject("Game").AddComponent<GameManager>().unlockedLevel);
        // A lower progress value after 3 leaves the unlocked level at 3, while the volume written
        // next is read back as 0.5.
        manager.UpdateGameData("GameProgress", "2");
        manager.UpdateGameData("Sounds", "0.5");
        var again = new GameObject("Game").AddComponent<GameManager>();
        Assert.Equal(3f, again.unlockedLevel);
        Assert.Equal(0.5f, again.soundsVolume);
    }
}
