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
        this.a = 1f;
    }

    public HSLColor(UnityEngine.Color c)
    {
        HSLColor hSLColor = HSLColor.FromRGBA(c);
        this.h = hSLColor.h;
        this.s = hSLColor.s;
        this.l = hSLColor.l;
        this.a = hSLColor.a;
    }

    /// <summary>
    /// Returns h in degrees, 0 up to but not including 360, with s and l in 0..1 for channels in
    /// 0..1. Greys (min equals max) get h and s of zero.
    /// </summary>
    public static HSLColor FromRGBA(UnityEngine.Color c)
    {
        float num = c.a;
        float num2 = UnityEngine.Mathf.Min(UnityEngine.Mathf.Min(c.r, c.g), c.b);
        float num3 = UnityEngine.Mathf.Max(UnityEngine.Mathf.Max(c.r, c.g), c.b);
        float num4 = (num2 + num3) / 2f;
        float h;
        float s;
        if (num2 == num3)
        {
            s = (h = 0f);
        }
        else
        {
            float num5 = num3 - num2;
            // Below half lightness the spread is divided by max+min, otherwise by 2-(max+min).
            // Pure red (1,0,0) has l 0.5, giving 1/(2-1) = 1.
            s = ((double)num4 >= 0.5) ? (num5 / (2f - (num3 + num2))) : (num5 / (num3 + num2));
            h = 0f;
            if (c.r == num3)
            {
                h = (c.g - c.b) / num5;
            }
            else if (c.g == num3)
            {
                h = 2f + (c.b - c.r) / num5;
            }
            else if (c.b == num3)
            {
                h = 4f + (c.r - c.g) / num5;
            }
            // Repeat wraps negative sector values: magenta (1,0,1) gives (0-1)/1 = -1, so -60,
            // stored as 300.
            h = UnityEngine.Mathf.Repeat(h * 60f, 360f);
        }
        return new HSLColor(h, s, num4, num);
    }

    public UnityEngine.Color ToRGBA()
    {
        float a = this.a;
        // num is the top of the channel range and n below is the bottom, mirrored around l.
        float num = (double)this.l <= 0.5 ? ((1f + this.s) * this.l) : (this.l + this.s - this.l * this.s);
        float n = 2f * this.l - num;
        float r;
        float g;
        float b;
        if (this.s == 0f)
        {
            g = (r = (b = this.l));
        }
        else
        {
            // Red samples the hue 120 degrees ahead and blue 120 behind, so the shifted hue may
            // leave 0..360.
            r = HSLColor.Value(n, num, this.h + 120f);
            g = HSLColor.Value(n, num, this.h);
            b = HSLColor.Value(n, num, this.h - 120f);
        }
        return new UnityEngine.Color(r, g, b, a);
    }

    private static float Value(float n1, float n2, float hue)
    {
        // Wrapping first lets h+120 and h-120 land back in 0..360. The result then ramps, holds,
        // ramps down and holds across the four bands.
        hue = UnityEngine.Mathf.Repeat(hue, 360f);
        float result;
        if (hue < 60f)
        {
            result = n1 + (n2 - n1) * hue / 60f;
        }
        else if (hue < 180f)
        {
            result = n2;
        }
        else if (hue < 240f)
        {
            result = n1 + (n2 - n1) * (240f - hue) / 60f;
        }
        else
        {
            result = n1;
        }
        return result;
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
