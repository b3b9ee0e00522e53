// Scene 2, the level select: ChooseLevel with its fairy, the level and story buttons, the story board, the curtain.
using UnityEngine;
using UnityEngine.UI;

static class ChooseLevelScene
{
    public static void Build()
    {
        var root = Make.Root("ChooseLevel", typeof(ChooseLevel));
        var choose = root.GetComponent<ChooseLevel>();
        Transform tr = root.transform;

        var fairy = Make.Node(tr, "Fairy", new Vector3(-128f, 30f, 0f));
        Make.Node(fairy.transform, "Fairy");
        // The fairy and its model child exist from the start but stay inactive until something
        // turns them on.
        fairy.SetActive(false);

        var ui = Make.Node(tr, "UI", typeof(RectTransform), typeof(Canvas)).transform;
        var level = Make.Node(ui, "Level", typeof(RectTransform)).transform;
        for (int i = 0; i < 5; i++)
        {
            // Copied on each pass because the for loop's i is one variable shared by every lambda;
            // Level_1 to Level_5 open scenes 3 to 7 and stack at y 20, 10, 0, -10 and -20.
            int scene = i + 3;
            Make.Button(level, "Level_" + (i + 1), () => choose.ShowContent(scene)).transform.position = new Vector3(-120f, 20f - 10f * i, 0f);
        }
        var story = Make.Node(ui, "Story", typeof(RectTransform)).transform;
        for (int i = 0; i < 10; i++)
        {
            // The same capture rule applies here: Chapter_1 to Chapter_10 pass chapters 3 to 12
            // and sit 5 apart, from y 25 down to -20.
            int chapter = i + 3;
            Make.Button(story, "Chapter_" + (i + 1), () => choose.ShowStory(chapter)).transform.position = new Vector3(-120f, 25f - 5f * i, 0f);
        }
        var board = Make.Node(ui, "StoryBoard", typeof(RectTransform)).transform;
        Make.Text(Make.Node(board, "Story", typeof(RectTransform)).transform, "Text", 0f);
        var slider = Make.Node(ui, "Slider", typeof(RectTransform), typeof(CanvasGroup)).transform;
        // The new value is dropped; the listener only tells ChooseLevel that the slider moved.
        Make.Node(slider, "Slider", typeof(RectTransform), typeof(Slider)).GetComponent<Slider>()
            .onValueChanged.AddListener(v => choose.SlideOnScreen());
        // Alpha 0 makes the button's Image and its Text child fully transparent, while the button
        // still takes clicks.
        Make.Button(ui, "Play", choose.PlayGame, 0f);
        Make.Node(ui, "BGBox", typeof(RectTransform), typeof(Image));
        Make.Button(ui, "ChooseMode", choose.StartSwitchMode, 0f).SetActive(false);

        var curtain = Make.Node(ui, "Curtain", typeof(RectTransform)).transform;
        Make.Sprite(curtain, "Goblin", new Vector3(-240f, 0f, 0f));
        Make.Sprite(curtain, "Fairy", new Vector3(240f, 0f, 0f));
        // The position is set after Button returns, since Button places every node at its parent's
        // origin.
        Make.Button(curtain, "Left", choose.ModeToGame, 0f).transform.localPosition = new Vector3(-200f, 0f, 0f);
        Make.Button(curtain, "Right", choose.ModeToStory, 0f).transform.localPosition = new Vector3(200f, 0f, 0f);
        // The curtain, with its two sprites and both mode buttons, stays hidden until it is
        // activated.
        curtain.gameObject.SetActive(false);
    }
}
