/// <summary>
/// Color stored as hue, saturation, lightness and alpha, with hue in degrees and the other fields
/// on the same scale as Unity Color channels. FromRGBA and ToRGBA convert in each direction. The
/// Color constructor and both implicit operators route through them, so a Color can be assigned to
/// an HSLColor and back directly.
/// </summary>
public struct HSLColor
{
    public float h;
    
    public float s;
    
    public float l;
    
    public float a;

    public HSLColor(float h, float s, float l, float a)
    {
        this.h = h;
        this.s = s;
        this.l = l;
        this.a = a;
    }

    public HSLColor(float h, float s, float l)
    {
        this.h = h;
        this.s = s;
        this.l = l;
        // Alpha defaults to fully opaque.
        this.a = 1f;
    }

    public HSLColor(UnityEngine.Color c)
    {
        HSLColor hsl = HSLColor.FromRGBA(c);
        this.h = hsl.h;
        this.s = hsl.s;
        this.l = hsl.l;
        this.a = hsl.a;
    }

    public static HSLColor FromRGBA(UnityEngine.Color c)
    {
        float min = UnityEngine.Mathf.Min(UnityEngine.Mathf.Min(c.r, c.g), c.b);
        float max = UnityEngine.Mathf.Max(UnityEngine.Mathf.Max(c.r, c.g), c.b);
        float l = (min + max) / 2f;
        float h;
        float s;
        // Equal channels mean a gray with no hue or saturation; this branch also avoids dividing
        // by a zero delta.
        if (min == max)
        {
            s = h = 0f;
        }
        else
        {
            float delta = max - min;
            // Saturation divides the channel spread by min+max, or by 2 minus that sum once
            // lightness reaches one half.
            s = (l >= 0.5f) ? (delta / (2f - (max + min))) : (delta / (max + min));
            h = 0f;
            // Hue is measured in sixths around the strongest channel: red near 0, green near 2,
            // blue near 4.
            if (c.r == max)
            {
                h = (c.g - c.b) / delta;
            }
            else if (c.g == max)
            {
                h = 2f + (c.b - c.r) / delta;
            }
            else if (c.b == max)
            {
                h = 4f + (c.r - c.g) / delta;
            }
            // Converts to degrees and wraps negative values, so (1, 0, 0.5) gives -0.5, then -30,
            // then 330.
            h = UnityEngine.Mathf.Repeat(h * 60f, 360f);
        }
        return new HSLColor(h, s, l, c.a);
    }

    public UnityEngine.Color ToRGBA()
    {
        // The channel range runs from bottom to top, mirrored around l.
        float top = this.l <= 0.5f ? ((1f + this.s) * this.l) : (this.l + this.s - this.l * this.s);
        float bottom = 2f * this.l - top;
        float r;
        float g;
        float b;
        if (this.s == 0f)
        {
            r = g = b = this.l;
        }
        else
        {
            // Red and blue read the same curve shifted 120 degrees each way; h 0, s 1, l 0.5 gives
            // top 1 and bottom 0, and red at hue 120 takes top, so the result is pure red.
            r = HSLColor.Value(bottom, top, this.h + 120f);
            g = HSLColor.Value(bottom, top, this.h);
            b = HSLColor.Value(bottom, top, this.h - 120f);
        }
        return new UnityEngine.Color(r, g, b, this.a);
    }

    /// <summary>
    /// Piecewise curve over a wrapped hue: it rises from n1 to n2 below 60, holds n2 up to 180,
    /// falls back to n1 by 240, and stays at n1 after that.
    /// </summary>
    private static float Value(float n1, float n2, float hue)
    {
        hue = UnityEngine.Mathf.Repeat(hue, 360f);
        if (hue < 60f)
        {
            return n1 + (n2 - n1) * hue / 60f;
        }
        else if (hue < 180f)
        {
            return n2;
        }
        else if (hue < 240f)
        {
            return n1 + (n2 - n1) * (240f - hue) / 60f;
        }
        else
        {
            return n1;
        }
    }

    public static implicit operator HSLColor(UnityEngine.Color src)
    {
        return HSLColor.FromRGBA(src);
    }

    public static implicit operator UnityEngine.Color(HSLColor src)
    {
        return src.ToRGBA();
    }
}
