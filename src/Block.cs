using System;

public static class Block
{
    public static string GetBlock(this string str, string key, int num = -2147483648)
    {
        // Opening and closing tags are identical, so the text between the first two matches is the
        // block. Fewer than two matches gives null. Key "a" with num 2 makes tag "[a2]".
        string[] array = str.Split(new string[] { "[" + key + ((num != -2147483648) ? num.ToString() : string.Empty) + "]" }, StringSplitOptions.None);
        string result;
        if (array.Length >= 3)
        {
            result = array[1];
        }
        else
        {
            result = null;
        }
        return result;
    }

    public static bool HasBlock(this string str, string key, int num = -2147483648)
    {
        return str.GetBlock(key, num) != null;
    }

    /// <summary>
    /// Start and End build the same tag.
    /// </summary>
    public static string Start(string key, int num = -2147483648)
    {
        return "[" + key + ((num != -2147483648) ? num.ToString() : string.Empty) + "]";
    }
    
    public static string End(string key, int num = -2147483648)
    {
        return "[" + key + ((num != -2147483648) ? num.ToString() : string.Empty) + "]";
    }

    /// <summary>
    /// int.MinValue means no number suffix.
    /// </summary>
    public static string Val(string key, object value, int num = -2147483648)
    {
        return string.Concat(new string[]
        {
            "[",
            key,
            (num != -2147483648) ? num.ToString() : string.Empty,
            "]",
            value.ToString(),
            "[",
            key,
            (num != -2147483648) ? num.ToString() : string.Empty,
            "]"
        });
    }
}
