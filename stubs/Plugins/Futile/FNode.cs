// Stand-in for the Futile 2D framework (plugin): the node tree (nodes, containers, stage, sprites, labels); nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class FNode {
    public float x, y, scale = 1f, alpha = 1f;
    public bool isVisible = true;
    public Color color = Color.white;
    public FContainer container { get; internal set; }

    public void SetPosition(float x, float y) {
        this.x = x;
        this.y = y;
    }

    public void RemoveFromContainer() {
        if (container != null) { container.RemoveChild(this); }
    }

    /// <summary>A local point of this node in the coordinates of the top of its container chain (the stage).</summary>
    public Vector2 LocalToGlobal(Vector2 local) {
        for (FNode node = this; node != null; node = node.container) {
            local = new Vector2(node.x + local.x * node.scale, node.y + local.y * node.scale);
        }
        return local;
    }
}

public class FContainer : FNode {
    public readonly List<FNode> children = new List<FNode>();

    /// <summary>Adds on top, moving the node out of any container it was in.</summary>
    public void AddChild(FNode node) {
        node.RemoveFromContainer();
        children.Add(node);
        node.container = this;
    }

    public void RemoveChild(FNode node) {
        if (children.Remove(node)) { node.container = null; }
    }
}

public class FStage : FContainer {
}

public class FSprite : FNode {
    public string elementName;
    public float anchorX = 0.5f, anchorY = 0.5f;

    public FSprite(string elementName) {
        this.elementName = elementName;
    }

    public Rect textureRect {
        get { const float s = FAtlasManager.elementSize; return new Rect(-anchorX * s, -anchorY * s, s, s); }
    }
    public float width { get { return FAtlasManager.elementSize * scale; } }
    public float height { get { return FAtlasManager.elementSize * scale; } }

    public void SetAnchor(float x, float y) {
        anchorX = x;
        anchorY = y;
    }
}

public class FLabel : FNode {
    public readonly string fontName;
    public string text;
    public float anchorX = 0.5f, anchorY = 0.5f;

    public FLabel(string fontName, string text) {
        this.fontName = fontName;
        this.text = text;
    }

    /// <summary>The text's local rect, unscaled: one fixed-size glyph per character, placed by the anchor.</summary>
    public Rect textRect {
        get {
            float w = (text ?? string.Empty).Length * FAtlasManager.glyphWidth, h = FAtlasManager.glyphHeight;
            return new Rect(-anchorX * w, -anchorY * h, w, h);
        }
    }

    public void SetAnchor(float x, float y) {
        anchorX = x;
        anchorY = y;
    }
}
