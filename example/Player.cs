// Unity's part, played by this console program: registers the scenes and assets, loads scene 0,
// runs frames of 1/30 s in simulated time and carries out the typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Player
{
    /// <summary>
    /// Simulated frame length; every wait is a whole number of these frames.
    /// </summary>
    public const float FrameTime = 1f / 30f;

    public static void Boot()
    {
        Assets.Register();
        UnityHost.RegisterScene(0, FirstScene.Build);
        UnityHost.RegisterScene(1, HelloScene.Build);
        UnityHost.RegisterScene(2, ChooseLevelScene.Build);
        UnityHost.RegisterScene(3, Level1Scene.Build);
        UnityHost.RegisterScene(4, Level2Scene.Build);
        UnityHost.RegisterScene(5, Level3Scene.Build);
        UnityHost.RegisterScene(6, Level4Scene.Build);
        UnityHost.RegisterScene(7, Level5Scene.Build);
        UnityHost.RegisterScene(9, Level7Scene.Build);
        SceneManager.LoadScene(0);
        UnityHost.Frame(FrameTime);
    }

    public static void Wait(float seconds)
    {
        // Rounds to whole frames: 0.1 s gives 3 frames, 0.5 s gives 15, and anything under 1/60 s
        // gives none. Stops early once quit has been called.
        for (int i = (int)Math.Round(seconds / FrameTime); i > 0 && !UnityHost.QuitCalled; i--)
            UnityHost.Frame(FrameTime);
    }

    // One typed command; returns the status line, or null for `quit`.
    public static string Run(string line)
    {
        // Runs of spaces count as one separator; a blank line only reports the status.
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return Status();
        try
        {
            switch (w[0])
            {
                case "quit":
                    return null;
                case "wait":
                    Wait(Number(w[1]));
                    break;
                case "click":
                    UnityHost.Click(Find(w[1]));
                    Wait(FrameTime);
                    break;
                case "slide":
                    Slider slider = Find(w[1]).GetComponent<Slider>();
                    // A slider that is hidden, disabled or not interactable keeps its value, as it
                    // would for a player.
                    if (slider.isActiveAndEnabled && slider.interactable) slider.value = Number(w[2]);
                    Wait(FrameTime);
                    break;
                case "look":
                    return Look() + Status();
                case "tap":
                    // tap X Y [S]: press and release at one point; Press holds for at least one
                    // frame.
                    Press(Point(w, 1), Point(w, 1), w.Length > 3 ? Number(w[3]) : 0f);
                    break;
                case "drag":
                    // drag X1 Y1 X2 Y2 [S]: press at X1,Y1, slide to X2,Y2, hold there S seconds, release (the characters follow a moving touch).
                    Press(Point(w, 1), Point(w, 3), w.Length > 5 ? Number(w[5]) : 0f);
                    break;
                case "open":
                    GameSceneManager._instance.OpenANewScreen(int.Parse(w[1]));
                    Wait(FrameTime);
                    break;
                default:
                    return "unknown command: " + w[0];
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
        {
            // A missing argument, an unparsable number or a path Find cannot resolve becomes an
            // error line; any other exception propagates to the caller.
            return "error: " + e.Message;
        }
        return Status();
    }

    // An object by its path from a scene root ("UI/Menu"), or with the root's own name first; the latest scene first.
    public static GameObject Find(string path)
    {
        // Scenes are searched from the last loaded, so an object in a later scene shadows one with
        // the same path in an earlier scene.
        for (int i = SceneManager.sceneCount - 1; i >= 0; i--)
            foreach (GameObject root in SceneManager.GetSceneAt(i).GetRootGameObjects())
            {
                Transform found = root.transform.Find(path);
                // Transform.Find only looks below the root, so "UI/Menu" with UI as a root is
                // retried as "Menu" under that root.
                if (found == null && path.StartsWith(root.name + "/")) found = root.transform.Find(path.Substring(root.name.Length + 1));
                if (found != null) return found.gameObject;
            }
        throw new ArgumentException("no object at " + path);
    }

    // For each active, enabled camera: the colliders a tap could hit now whose point on the z = 0 plane is on the
    // 1280x720 screen through it (the inverse of ScreenPointToRay), a line each with its path and screen point.
    static string Look()
    {
        var lines = new System.Text.StringBuilder();
        var all = Enumerable.Range(0, SceneManager.sceneCount).SelectMany(i => SceneManager.GetSceneAt(i).GetRootGameObjects()).SelectMany(Below).ToList();
        // Only cameras behind the z = 0 plane are used, because OnScreen divides by -z, which must
        // be positive.
        foreach (Camera cam in all.Select(t => t.GetComponent<Camera>()).Where(c => c != null && c.isActiveAndEnabled && c.transform.position.z < 0f))
        {
            lines.AppendLine("camera " + PathOf(cam.transform));
            foreach (Collider2D c in all.Select(t => t.GetComponent<Collider2D>()).Where(c => c != null && c.isActiveAndEnabled))
            {
                Vector3 p = OnScreen(cam, c.transform.position);
                if (p.x >= 0f && p.x < Screen.width && p.y >= 0f && p.y < Screen.height)
                    lines.AppendLine(string.Format(CultureInfo.InvariantCulture, "  {0} {1:0} {2:0}", PathOf(c.transform), p.x, p.y));
            }
        }
        return lines.ToString();
    }

    // Where a world point, taken on the z = 0 plane, is on the screen through the camera.
    public static Vector3 OnScreen(Camera cam, Vector3 world)
    {
        Vector3 at = cam.transform.position;
        // Pixels per world unit at z = 0. For a camera at z = -10 with a 60 degree field of view:
        // 360 / (10 × tan 30°) ≈ 62.4, so a point 1 unit right of the camera lands at x ≈ 702 on a
        // 1280-wide screen.
        float k = Screen.height / 2f / (-at.z * MathF.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad));
        return new Vector3(Screen.width / 2f + (world.x - at.x) * k, Screen.height / 2f + (world.y - at.y) * k, 0f);
    }

    static IEnumerable<Transform> Below(GameObject root)
    {
        // Depth first, each parent before its children, with inactive objects included; callers do
        // the filtering.
        return new[] { root.transform }.Concat(root.transform.Cast<Transform>().SelectMany(t => Below(t.gameObject)));
    }

    static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    public static string Status()
    {
        string s = "scene " + GameSceneManager._instance.loadingSceneID + " " + GameManager._instance.curProcess;
        if (FairyManager._instance != null) s += " fairy " + Where(FairyManager._instance.transform);
        if (GoblinManager._instance != null) s += " goblin " + Where(GoblinManager._instance.transform);
        return s;
    }

    static string Where(Transform tr)
    {
        return string.Format(CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0})", tr.position.x, tr.position.y);
    }

    static void Press(Vector3 from, Vector3 to, float seconds)
    {
        UnityHost.SetMouse(from, true);
        // The touch stays at the press point for one frame before moving, so the press is seen
        // where it began.
        if (from != to)
        {
            Wait(FrameTime);
            UnityHost.SetMouse(to, true);
        }
        // Held for at least one frame, so press and release never fall in the same frame.
        Wait(Math.Max(FrameTime, seconds));
        UnityHost.SetMouse(to, false);
        Wait(FrameTime);
    }

    static Vector3 Point(string[] w, int i)
    {
        return new Vector3(Number(w[i]), Number(w[i + 1]), 0f);
    }

    static float Number(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }
}
