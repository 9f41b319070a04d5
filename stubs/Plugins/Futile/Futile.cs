// Stand-in for the Futile 2D framework (plugin): set-up, screen, atlases (blank placeholders) and mouse-fed touches.
using System.Collections.Generic;
using UnityEngine;

public class Futile : MonoBehaviour {
    public static Futile instance;
    public static FStage stage;
    public static FScreen screen;
    public static FAtlasManager atlasManager;
    public static FTouchManager touchManager;
    public static string resourceSuffix = string.Empty;
    Vector2 _origin;

    void Awake() {
        instance = this;
    }

    public void Init(FutileParams fparams) {
        screen = new FScreen();
        _origin = fparams.origin;
        // The suffix of the first level covering the screen's longest side, else of the last level.
        float longest = Mathf.Max(screen.pixelWidth, screen.pixelHeight);
        resourceSuffix = string.Empty;
        foreach (var level in fparams.levels) {
            resourceSuffix = level.Value;
            if (level.Key >= longest) { break; }
        }
        stage = new FStage();
        atlasManager = new FAtlasManager();
        touchManager = new FTouchManager();
    }

    void Update() {
        if (touchManager == null) { return; }
        // Screen pixels (origin bottom-left) to stage coordinates (origin at the params' origin).
        Vector2 pos = new Vector2(Input.mousePosition.x - _origin.x * screen.pixelWidth,
            Input.mousePosition.y - _origin.y * screen.pixelHeight);
        if (Input.GetMouseButtonDown(0)) {
            touchManager.HandleTouch(TouchPhase.Began, pos);
        } else if (Input.GetMouseButton(0)) {
            touchManager.HandleTouch(TouchPhase.Moved, pos);
        }
        if (Input.GetMouseButtonUp(0)) {
            touchManager.HandleTouch(TouchPhase.Ended, pos);
        }
    }
}

public class FutileParams {
    public readonly List<KeyValuePair<float, string>> levels = new List<KeyValuePair<float, string>>();
    public bool shouldLerpToNearestResolutionLevel = true;
    public Vector2 origin = new Vector2(0.5f, 0.5f);

    /// <summary>The supported orientations: a window has none, so they are not kept.</summary>
    public FutileParams(bool landscapeLeft, bool landscapeRight, bool portrait, bool portraitUpsideDown) {
    }

    /// <summary>Keeps the screen length and suffix; every scale is 1 here.</summary>
    public void AddResolutionLevel(float maxLength, float displayScale, float resourceScale, string suffix) {
        levels.Add(new KeyValuePair<float, string>(maxLength, suffix));
    }
}

public class FScreen {
    public float pixelWidth { get { return Screen.width; } }
    public float pixelHeight { get { return Screen.height; } }
    public float halfWidth { get { return Screen.width / 2f; } }
    public float halfHeight { get { return Screen.height / 2f; } }
}

/// <summary>
/// No atlas files: every element is a blank elementSize square and every glyph glyphWidth by
/// glyphHeight, so loading reads nothing.
/// </summary>
public class FAtlasManager {
    public const float elementSize = 64f, glyphWidth = 20f, glyphHeight = 32f;

    public void LoadAtlas(string atlasPath) {
    }

    public void LoadFont(string name, string elementName, string configPath, float offsetX, float offsetY) {
    }
}
