/*
 * Holds the game state and the saved settings. Awake publishes the instance and loads the volume
 * and unlocked level from an XML file, creating the file with defaults first if it is absent.
 * Start sets the state to loadinglevel and initialises GameSceneManager and CameraMovement, and
 * Update hands each frame to the GameSceneManager method that curProcess selects. UpdateGameData
 * rewrites one setting using the path InitGameData picked, so InitGameData has to run first.
 */
using UnityEngine;
using System.Xml;
using System.IO;
using System;

public class GameManager : MonoBehaviour
{
    public static GameManager _instance;
    public GAMEProcess curProcess;

    /// <summary>
    /// In gamewin, gamelose and wait, Update calls nothing until curProcess changes.
    /// </summary>
    public enum GAMEProcess{ entergame, selectlevel, loadinglevel, resetlevel, play, gamewin, gamelose, wait }

    public float soundsVolume;
    public float unlockedLevel;
    string gameDataPath;

    private void Awake()
    {
        // Set in Awake, which Unity runs before any Start, so other scripts can reach it from
        // Start; Start below likewise expects GameSceneManager._instance and
        // CameraMovement._instance to be set.
        _instance = this;
        InitGameData();
    }
    // Use this for initialization
    void Start()
    {
        curProcess = GAMEProcess.loadinglevel;
        GameSceneManager._instance.InitData();
        CameraMovement._instance.InitData();
        AudioListener.volume = soundsVolume;

    }

    // Update is called once per frame
    void Update()
    {
        switch (curProcess)
        {
            case GAMEProcess.entergame:
                GameSceneManager._instance.UpdateAScene();
                break;
            case GAMEProcess.selectlevel:
                GameSceneManager._instance.UpdateAScene();
                break;
            case GAMEProcess.loadinglevel:
                GameSceneManager._instance.InitAScene();
                break;
            case GAMEProcess.resetlevel:
                GameSceneManager._instance.ResetAScene();
                break;
            case GAMEProcess.play:
                GameSceneManager._instance.UpdateAScene();
                break;
            case GAMEProcess.gamewin:
                break;
            case GAMEProcess.gamelose:
                break;
            case GAMEProcess.wait:
                break;
            default:
                break;
        }
    }

    public void InitGameData()
    {
        string _dataPath = " ";
        // Desktop editors and players use StreamingAssets, iOS uses Raw, and Android uses the
        // persistent data folder; on any other platform the path stays a single space.
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            _dataPath = Application.dataPath + "/StreamingAssets/GameData.xml";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _dataPath = Application.dataPath + "/Raw/GameData.xml";
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            _dataPath = "jar:file://" + Application.dataPath + "!/assets/GameData.xml";
            WWW www = new WWW(_dataPath);

            // Blocks the main thread until the request finishes.
            while (!www.isDone)
            {
            }
            _dataPath = Application.persistentDataPath + "/GameData";
        }
        gameDataPath = _dataPath;

        XmlDocument xmldoc = new XmlDocument();
        // A missing file is written with Volume 1 and UnlockedLevel 1, so a first run reads those
        // defaults.
        if (!File.Exists(_dataPath))
        {
            XmlElement root = xmldoc.CreateElement("GameData");
            xmldoc.AppendChild(root);
            XmlElement Sounds = xmldoc.CreateElement("Sounds");
            Sounds.SetAttribute("Volume", "1"); //添加属性
            root.AppendChild(Sounds);
            XmlElement GameProgress = xmldoc.CreateElement("GameProgress");
            GameProgress.SetAttribute("UnlockedLevel", "1"); //添加属性
            root.AppendChild(GameProgress);
            xmldoc.Save(_dataPath);
        }
        xmldoc.Load(_dataPath);
        XmlNodeList xmlAttributes = xmldoc.SelectSingleNode("GameData").ChildNodes; //取出所有的子节点
        // The foreach casts each child to XmlElement, which throws on comment or text nodes;
        // Single.Parse and int.Parse throw on non-numeric attribute values.
        foreach (XmlElement xl in xmlAttributes)
        {
            if (xl.Name == "Sounds")   
                soundsVolume = Single.Parse(xl.GetAttribute("Volume"));
            else if (xl.Name == "GameProgress")
                unlockedLevel = int.Parse(xl.GetAttribute("UnlockedLevel"));
            else
                Debug.Log("Unknow Xml Attribute");
        }
    }

    /// <summary>
    /// Loads the file at gameDataPath, changes the element named _dataname and saves it; the
    /// soundsVolume and unlockedLevel fields are left unchanged. An unknown name changes nothing,
    /// but the file is still saved.
    /// </summary>
    public void UpdateGameData(string _dataname, string _value)
    {
        //读取
        XmlDocument xmldoc = new XmlDocument();

        string _dataPath = " ";
        _dataPath = "jar:file://" + Application.dataPath + "!/assets/GameData.xml";
        WWW www = new WWW(_dataPath);

        while (!www.isDone)
        {
        }
        _dataPath = gameDataPath;
        xmldoc.Load(_dataPath);
        XmlNodeList xmlAttributes = xmldoc.SelectSingleNode("GameData").ChildNodes; //取出所有的子节点

        foreach (XmlElement xl in xmlAttributes)
        {
            if (_dataname == xl.Name)
            {
                if (xl.Name == "Sounds")
                {
                    xl.SetAttribute("Volume", _value);
                    break;
                }
                else if (xl.Name == "GameProgress")
                {
                    // Progress only rises: with 3 stored, a value of "2" leaves 3 and "5" stores
                    // 5.
                    if (int.Parse(_value) > int.Parse(xl.GetAttribute("UnlockedLevel")))
                    {
                        xl.SetAttribute("UnlockedLevel", _value);
                    }
                    break;
                }
                else
                {
                    Debug.Log("Unknow Xml Attribute");
                    break;
                }
            }
        }
        xmldoc.Save(_dataPath);
    }
}
