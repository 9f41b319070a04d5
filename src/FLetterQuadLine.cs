/*
 * Holds one line of letters: its bounding rectangle, letter count and quads.
 */
using UnityEngine;

public struct FLetterQuadLine
{
    public Rect bounds;

    public int letterCount;

    public FLetterQuad[] quads;
}
