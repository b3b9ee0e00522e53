// Scene 1, the title screen: HelloScreen and its UI/Text.
using UnityEngine;

static class HelloScene
{
    public static void Build()
    {
        var root = Make.Root("HelloScreen", typeof(HelloScreen));
        var ui = Make.Node(root.transform, "UI", typeof(RectTransform), typeof(Canvas)).transform;
        Make.Text(ui, "Text", 0f);
    }
}
