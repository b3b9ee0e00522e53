// Scene 0, the game's first scene: the main camera, the root with GameManager, GameSceneManager and SoundsManager
// and the children they look up, and the EventSystem.
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

static class FirstScene
{
    public static void Build()
    {
        // Tagged MainCamera so Camera.main finds it; it sits 30 units back along z, in front of
        // the scene at z 0.
        var camera = Make.Root("Main Camera", typeof(Camera), typeof(AudioListener), typeof(CameraMovement));
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0f, 0f, -30f);

        var root = Make.Root("Game", typeof(GameManager), typeof(GameSceneManager), typeof(SoundsManager));
        var game = root.GetComponent<GameSceneManager>();
        Transform tr = root.transform;

        var ui = Make.Node(tr, "UI", typeof(RectTransform), typeof(Canvas)).transform;
        var menu = Make.Button(ui, "Menu", game.ShowMenu, 0f);
        // ColorBlock is a struct, so this copy is edited and must be assigned back, or the button
        // keeps its old colours.
        ColorBlock colors = menu.GetComponent<Button>().colors;
        colors.normalColor = Color.white;
        colors.highlightedColor = new Color(0.8f, 0.8f, 0.8f, 1f);
        menu.GetComponent<Button>().colors = colors;
        // Exit, Back and Setting start hidden; Back reopens scene 2, the level select.
        Make.Button(ui, "Exit", game.CloseGame, 0f).SetActive(false);
        Make.Button(ui, "Back", () => game.OpenANewScreen(2), 0f).SetActive(false);
        Make.Button(ui, "Setting", game.OpenOptionWindow, 0f).SetActive(false);
        // Menu is hidden only after its colours are set.
        menu.SetActive(false);

        // The option window waits 200 units above the origin.
        var option = Make.Node(tr, "OptionWindow", new Vector3(0f, 200f, 0f)).transform;
        Make.Button(option, "Setting", game.ShowSetting);
        Make.Button(option, "Policy", game.ShowPolicy);
        Make.Button(option, "Agreement", game.ShowAgreement);
        Make.Button(option, "Back", game.CloseOptionWindow);
        var box = Make.Node(option, "BGBox").transform;
        var mask = Make.Node(box, "Mask").transform;
        var setting = Make.Node(mask, "Setting", typeof(CanvasGroup)).transform;
        var volume = Make.Node(setting, "Volume", typeof(RectTransform), typeof(Slider)).GetComponent<Slider>();
        // Set before the listener is attached, so this starting value does not reach ChangeVolume.
        volume.value = 1f;
        volume.onValueChanged.AddListener(v => game.ChangeVolume());
        // The Policy and Agreement pages both start transparent and inactive, each with its own
        // Text.
        foreach (var page in new[] { "Policy", "Agreement" })
        {
            var pageGo = Make.Node(mask, page, typeof(CanvasGroup));
            pageGo.GetComponent<CanvasGroup>().alpha = 0f;
            Make.Text(pageGo.transform, "Text");
            pageGo.SetActive(false);
        }
        var slider = Make.Node(box, "Slider", typeof(RectTransform), typeof(Slider)).GetComponent<Slider>();
        slider.onValueChanged.AddListener(v => game.MoveSlider());

        Make.Node(tr, "Directional Light", typeof(Light));
        var uiCamera = Make.Node(tr, "UICamera", typeof(Camera)).transform;
        // The mask sprite sits at the UI camera's position with a black material colour.
        Make.Sprite(uiCamera, "Mask", Vector3.zero).GetComponent<SpriteRenderer>().material.color = Color.black;
        Make.Node(tr, "PointEffect", typeof(ParticleSystem));

        var bg = Make.Node(tr, "BG").transform;
        // The background and both title sprites start invisible at alpha 0.
        Make.Sprite(bg, "BG", Vector3.zero, 0f);
        Make.Sprite(bg, "Title_0", Vector3.zero, 0f);
        Make.Sprite(bg, "Title_1", Vector3.zero, 0f);

        var loading = Make.Node(tr, "Loading").transform;
        Make.Node(loading, "Effect", typeof(ParticleSystem));
        Make.Text(loading, "Text", 0f);
        Make.Text(loading, "ThankYou", 0f).SetActive(false);
        // Loading is inactive as a whole and ThankYou is inactive inside it, so activating Loading
        // still leaves ThankYou hidden.
        loading.gameObject.SetActive(false);

        Make.Node(tr, "DefaultListener");
        var sounds = Make.Node(tr, "Sounds").transform;
        // One AudioSource per channel, each found by name under Sounds.
        foreach (var name in new[] { "DefaultBGM", "BGM", "BGM_01", "BGM_02", "ActionSFX", "SystemSFX", "Narrator", "StoryVoice", "ActionVoice", "NatureSound" })
            Make.Node(sounds, name, typeof(AudioSource));
        // Saved in the scene: the level music and the narrator's first clip.
        sounds.Find("BGM").GetComponent<AudioSource>().clip = Resources.Load("Sounds/BGM_1") as AudioClip;
        // Resources.Load returns the silent clips that Assets.Register puts under "Sounds/"; the
        // as cast yields null when the loaded object is not an AudioClip.
        sounds.Find("Narrator").GetComponent<AudioSource>().clip = Resources.Load("Sounds/Level1/Chapter1Start") as AudioClip;

        // This is its own root, outside Game, so the UI buttons receive input.
        Make.Root("EventSystem", typeof(EventSystem));
    }
}
