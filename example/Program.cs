// The host's part, which Unity plays in the game: it builds the scene and runs frames from typed commands.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Main builds the scene once, then maps each typed line to pointer, key or host calls; every input
/// helper runs at least one Host.Frame.
/// </summary>
public static class Example {
    /// <summary>
    /// Builds the scene Unity would load: a 1280x720 Android screen, PlayerPrefs in prefsPath, and the
    /// objects in the scene's order (FGui last, because its Start reads GameManager).
    /// </summary>
    public static GameManager BuildScene(string prefsPath) {
        // Destroys objects from any earlier build and drops the held mouse button and keys, so a
        // repeat call starts from an empty scene.
        Host.Clear();
        Screen.SetResolution(1280, 720, true);
        Application.platform = RuntimePlatform.Android;
        PlayerPrefs.path = prefsPath;
        new GameObject("Main Camera").AddComponent<Camera>();
        Light light = new GameObject("Light").AddComponent<Light>();
        new GameObject("Futile").AddComponent<Futile>();
        new GameObject("ImmersiveModeInitializer").AddComponent<ImmersiveModeInitializer>();
        GameManager game = new GameObject("GameManager").AddComponent<GameManager>();
        game.ColorLight = light;
        new GameObject("FGui").AddComponent<FGui>();
        return game;
    }

    public static void Frames(int count) {
        for (int i = 0; i < count; i++) { Host.Frame(); }
    }

    /// <summary>
    /// Each call is one input sample: it sets the position and held state, then runs exactly one
    /// frame.
    /// </summary>
    public static void Pointer(float x, float y, bool held) {
        Input.mousePosition = new Vector3(x, y, 0f);
        Input.mouseHeld = held;
        Host.Frame();
    }

    public static void Click(float x, float y) {
        Pointer(x, y, true);
        Pointer(x, y, false);
    }

    /// <summary>
    /// Presses, moves over a few frames and releases, then runs until the ball rests (at most 20 s).
    /// </summary>
    public static void Drag(float x1, float y1, float x2, float y2) {
        // Six evenly spaced held samples that include both ends: from (100, 0) to (600, 0) they
        // fall at x = 100, 200, 300, 400, 500 and 600.
        for (int i = 0; i <= 5; i++) { Pointer(x1 + (x2 - x1) * i / 5, y1 + (y2 - y1) * i / 5, true); }
        Pointer(x2, y2, false);
        // Needs GameManager._instance and its ball in place; the velocity test uses Vector3's
        // tolerant ==, so a nearly still ball also ends the loop.
        for (int i = 0; i < 1200 && GameManager._instance._ball.rigidbody.velocity != Vector3.zero; i++) { Host.Frame(); }
    }

    public static void PrintScreen() {
        Console.WriteLine("HUD:");
        // Lists only the stage's direct, visible children; any such child that is not an FLabel
        // must be an FSprite, or the cast below throws.
        foreach (FNode node in Futile.stage.children.Where(n => n.isVisible)) {
            Vector2 p = node.LocalToGlobal(Vector2.zero);
            FLabel label = node as FLabel;
            // With a 1280 by 720 screen, a node at stage (0, 0) prints at (640, 360).
            Console.WriteLine("  {0} \"{1}\" at ({2:F0}, {3:F0}) {4} alpha {5:F2}", node.GetType().Name,
                label != null ? label.text : ((FSprite)node).elementName, p.x + Futile.screen.halfWidth,
                p.y + Futile.screen.halfHeight, node.color, node.alpha);
        }
        Console.WriteLine("SCENE:");
        foreach (GameObject o in Host.Roots()) { Console.WriteLine("  " + o.name + " at " + o.transform.position); }
    }

    static void Main() {
        BuildScene(Path.GetFullPath("golf.prefs"));
        string line;
        while ((line = Console.ReadLine()) != null) {
            string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // n holds only as many numbers as were typed, with 0 for any that fail to parse; a
            // command given too few numbers indexes past n and throws.
            float[] n = a.Skip(1).Select(s => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0f).ToArray();
            switch (a.Length == 0 ? "" : a[0]) {
                case "": break;
                // The cast drops any fraction, so frames 2.9 runs 2 frames.
                case "frames": Frames((int)n[0]); break;
                case "drag": Drag(n[0], n[1], n[2], n[3]); break;
                case "click": Click(n[0], n[1]); break;
                case "key":
                    Input.keysHeld.Add(a[1]);
                    Host.Frame();
                    Input.keysHeld.Clear();
                    break;
                case "pause": Host.Pause(true); break;
                case "resume": Host.Pause(false); break;
                // Returns at once, so the Host.Quit after the loop runs only when input ends.
                case "quit": Host.Quit(); return;
                case "screen": PrintScreen(); break;
                default: Console.WriteLine("commands: frames N, drag X1 Y1 X2 Y2, click X Y, key K, pause, resume, quit, screen"); break;
            }
        }
        Host.Quit();
    }
}
