/*
 * Computes a sprite's rectangle in global coordinates from its global position and its size,
 * treating that position as the center unless anchorX is 1.
 */
using UnityEngine;

public static class FSpriteExtension
{
    public static Rect GlobalRect(this FSprite sprite)
    {
        Rect textureRect = sprite.textureRect;
        Vector2 vector = NBUtils.globalPostion(sprite);
        textureRect.x = vector.x - sprite.width / 2f;
        textureRect.y = vector.y - sprite.height / 2f;
        textureRect.width = sprite.width;
        textureRect.height = sprite.height;
        // With anchorX 1 the position marks the right edge: position x 100 and width 40 give x 80,
        // then 60.
        if (sprite.anchorX == 1f)
        {
            textureRect.x -= sprite.width / 2f;
        }
        return textureRect;
    }
}
